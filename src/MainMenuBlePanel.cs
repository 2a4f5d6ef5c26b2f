/*
 * Shows the nearby Bluetooth devices that SDKManager reports and lets the user pick one to connect
 * to. Init finds the UI nodes, sets OnBleList as the device-list callback, adds a connection-state
 * handler and starts a repeating timer that animates the loading text. Open asks the native side
 * for the list. Each list callback rebuilds the rows from the hidden template, and clicking a free
 * row sends BleSelect and closes the panel. Close stops the scan and clears the rows, and Dispose
 * removes the timer and both callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MainMenuBlePanel : BasePanel
{
    [SerializeField]
    private GameObject m_TempBleNode = null;

    [SerializeField]
    private Image m_MaskImg = null;
    [SerializeField]
    private Text m_AlertTxt = null;
    [SerializeField]
    private Toggle m_AutoConnectTog = null;
    [SerializeField]
    private GameObject m_BleState = null;

    [SerializeField]
    private List<GameObject> m_BleList = new List<GameObject>();

    /// <summary>
    /// Handle returned by TimeManager.Add. Dispose needs it to stop the loading animation.
    /// </summary>
    private int m_TimeId;
    private System.Action<bool> m_OnState;

    public MainMenuBlePanel(GameObject obj) : base(obj) { }

    public override void Init()
    {
        base.Init();
        m_TempBleNode = MyFindChild("Grid/Item");
        m_AlertTxt = MyGetComponent<Text>("Alert");
        m_MaskImg = MyGetComponent<Image>("Mask");
        m_AutoConnectTog = MyGetComponent<Toggle>("Ble");
        m_BleState = MyFindChild("State");

        UIListener.Get(m_MaskImg).onClick += (go) =>
        {
            Close();
        };
        UIListener.Get(m_AutoConnectTog).onClick += (go) =>
        {
            // The toggle state is saved in CommonData and copied to SDKManager, so the choice
            // persists and takes effect at once.
            CommonData.IsAutoConnectBle = m_AutoConnectTog.isOn;
            SDKManager.isAutoConnect = CommonData.IsAutoConnectBle;
        };

        SDKManager.Instance.Init();
        // Assigned with = rather than +=, so it replaces any earlier list handler. Dispose sets it
        // back to null.
        SDKManager.Instance.onBleList = OnBleList;
        // Subscribed with += and removed with -= in Dispose, so the mode panel's handler stays.
        m_OnState = (connected)=> {
            m_BleState.SetActive(connected);
        };
        SDKManager.Instance.onState += m_OnState;
        // Syncs the indicator with the current connection now instead of waiting for the next
        // onState call.
        m_BleState.SetActive(SDKManager.isConnected);
        m_AutoConnectTog.isOn = CommonData.IsAutoConnectBle;
        SDKManager.isAutoConnect = CommonData.IsAutoConnectBle;
        // Auto-selection is requested only when auto-connect is on and no device is connected yet.
        if(SDKManager.isAutoConnect && !SDKManager.isConnected)
        {
            SDKManager.Instance.SendNativeMessage("BleAutoSelect", "talbelio");
        }

        // times and val are captured by the timer closure, so they keep their values from one tick
        // to the next.
        int times = 0;
        string val = string.Empty;
        m_TimeId = TimeManager.Add(0.5f, -1, () => {
            if (m_AlertTxt != null)
            {
                times++;
                // Cycles times through 0..6. Tick 1 shows "Loading." and tick 6 shows
                // "Loading......". Tick 7 gives 7 % 7 = 0, so the text is "Loading" with no dots.
                times = times % 7;
                val = "Loading";
                for (int i = 0; i < times; i++)
                {
                    val += ".";
                }
                m_AlertTxt.text = val;
            }           
        });
    }

    /// <summary>
    /// Expects ';'-separated records of name,addr,state,self, and a record with fewer than four
    /// fields throws on indexing. Only names containing "talbelio" get a row. For example,
    /// "talbelio-1,addr1,0,false" adds a row named talbelio-1 that shows addr1 and is marked free.
    /// </summary>
    private void OnBleList(string content)
    {
        // Clearing first means each callback replaces the shown rows instead of appending to them.
        ClearBleList();

        string[] list = content.Split(';');
        foreach (var item in list)
        {
            string[] data = item.Split(',');
            string name = data[0];
            string addr = data[1];
            string state = data[2];
            string self = data[3];
            if (name == "talbelio" || name.Contains("talbelio"))
            {
                // Parenting the clone to the template's parent places it in the same grid.
                GameObject node = Object.Instantiate(m_TempBleNode, m_TempBleNode.transform.parent);
                node.name = name;
                node.SetActive(true);
                Text txt = node.GetComponentInChildren<Text>();
                txt.text = addr;
                m_BleList.Add(node);
                SetBleClick(node, state, addr, self);
            }
        }
    }

    /// <summary>
    /// Of the child nodes "1", "2" and "3", exactly one is shown: "1" when self is "true", "2" for
    /// state "0" or "10", and "3" otherwise. The click handler checks only state, so a row marked
    /// self with state "0" still sends BleSelect.
    /// </summary>
    private void SetBleClick(GameObject go,string state,string address,string self)
    {
        GameObject selfNode = go.FindChild("1");
        GameObject freeNode = go.FindChild("2");
        GameObject busyNode = go.FindChild("3");
        selfNode.SetActive(false);
        freeNode.SetActive(false);
        busyNode.SetActive(false);
        if (self == "true")
        {
            selfNode.SetActive(true);
        }
        else if(state == "0" || state == "10")
        {
            freeNode.SetActive(true);
        }
        else
        {
            busyNode.SetActive(true);
        }

        UIListener.Get(go).onClick += (o) => {
            if (state == "0" || state== "10")
            {
                SDKManager.Instance.SendNativeMessage("BleSelect", address);
                Close();
            }
        };
    }

    public void Open()
    {
        // Shows the panel and removes rows left from an earlier session. New rows arrive later
        // through OnBleList.
        SDKManager.Instance.SendNativeMessage("BleList");
        gameObject.SetActive(true);
        ClearBleList();
    }

    private void Close()
    {
        // Stops the scan so the native side no longer searches after the panel is hidden.
        SDKManager.Instance.SendNativeMessage("StopLeScan");
        gameObject.SetActive(false);
        ClearBleList();
    }

    private void ClearBleList()
    {
        // Object.Destroy only takes effect at the end of the frame. The list is cleared at once,
        // so new rows never mix with old ones in m_BleList.
        for (int i = m_BleList.Count - 1; i >= 0; i--)
        {
            Object.Destroy(m_BleList[i]);
        }
        m_BleList.Clear();
    }

    /// <summary>
    /// Removes only this panel's onState handler, but onBleList is cleared completely.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        TimeManager.Remove(m_TimeId);
        SDKManager.Instance.onBleList = null;
        SDKManager.Instance.onState -= m_OnState;
        m_TempBleNode = null;
        foreach (var node in m_BleList)
        {
            UIListener.Clear(node);
        }
        UIListener.Clear(m_MaskImg);
        m_MaskImg = null;
        m_AlertTxt = null;
        UIListener.Clear(m_AutoConnectTog);
    }
}
