/*
 * Main menu hub. Init creates the rename, settings, Bluetooth and key child panels, builds the
 * mode buttons from the "mainmenu_modelist" config, wires six menu buttons and shows the version,
 * player name and Bluetooth state. A mode click sets CommonData.mapType and modeType, then raises
 * MainMenu.Mode or MainMenu.Team. OnEnter and OnExit subscribe RefreshName to MainMenu.Rename,
 * which the rename panel raises. Dispose disposes the child panels and clears the button
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MainMenuModePanel : BasePanel
{
    [SerializeField]
    private List<Button> m_ModeList = new List<Button>();
    [SerializeField]
    private List<Button> m_BtnList = new List<Button>();
    [SerializeField]
    private List<Image> m_ImgList = new List<Image>();
    [SerializeField]
    private Button m_NameBtn = null;
    [SerializeField]
    private Text m_NameTxt = null;
    [SerializeField]
    private Text m_VersionTxt = null;
    [SerializeField]
    private GameObject m_BleState= null;
    private Action<bool> m_OnState;

    /// <summary>
    /// The child panels are created in Init and disposed together with this panel.
    /// </summary>
    public MainMenuRenamePanel renamePanel;
    public MainMenuSettingsPanel settingsPanel;
    public MainMenuBlePanel blePanel;
    public MainMenuCDKeyPanel cdkPanel;
    

    public MainMenuModePanel(GameObject go) : base(go) { }

    public override void Init()
    {
        base.Init();
        renamePanel = new MainMenuRenamePanel(MyFindChild("RenamePanel"));
        settingsPanel = new MainMenuSettingsPanel(MyFindChild("SettingsPanel"));
        blePanel = new MainMenuBlePanel(MyFindChild("BlePanel"));
        cdkPanel = new MainMenuCDKeyPanel(MyFindChild("CDKeyPanel"));
        m_NameBtn = MyGetComponent<Button>("Info/Name");
        m_NameTxt = MyGetComponent<Text>("Info/Name/Text");
        m_BleState = MyFindChild("Menu/Button/State");

        // Config format is "id,type,open,mode" records joined by ';'; a record with fewer than
        // four fields throws.
        string modeVal = CommonData.GetParam("mainmenu_modelist");
        string[] modeData = modeVal.Split(';');

        List<string> idList = new List<string>();
        List<string> typeList = new List<string>();
        List<string> openList = new List<string>();
        List<string> modeList = new List<string>();
        foreach (var item in modeData)
        {
            var data = item.Split(',');
            idList.Add(data[0]);
            typeList.Add(data[1]);
            openList.Add(data[2]);
            modeList.Add(data[3]);
        }

        // Makes one button per config record, using 1-based paths: record 0 maps to Mode/1. Every
        // list holds one entry per record, so the bounds check passes whenever parsing succeeded.
        for (int i = 0; i < modeData.Length; i++)
        {
            //模式选择
            m_ModeList.Add(MyGetComponent<Button>(string.Format("ScrollView/Viewport/Content/Mode/{0}", i + 1)));
            if (i<typeList.Count && i < openList.Count && i<modeList.Count)
            {
                // A mode counts as open only when its open field is exactly "1".
                SetModeClick(m_ModeList[i].gameObject, typeList[i],openList[i] == "1",modeList[i]);
            }
        }
        // Wires Menu/Button/1 to Menu/Button/6, but SetBtnClick gives actions only to indices 0-3.
        for (int i = 0; i < 6; i++)
        {
            //按钮
            m_BtnList.Add(MyGetComponent<Button>(string.Format("Menu/Button/{0}", i + 1)));
            SetBtnClick(m_BtnList[i].gameObject, i);
        }
        m_VersionTxt = MyGetComponent<Text>("Menu/Version");
        //图片
        Image roomcell = MyGetComponent<Image>("VRMode/Icon/Mask/Image");
        m_ImgList.Add(roomcell);
        Image arScan = MyGetComponent<Image>("ARMode/Icon/Mask/Image");
        m_ImgList.Add(arScan);

        m_VersionTxt.text = BundleManager.GetAppConfig().info.appVersion;

        // Assigned with = so this is the button's only handler.
        UIListener.Get(m_NameBtn).onClick = (go) => {
            renamePanel.Open();
        };

        // Added with += and removed with -= in Dispose, so the Bluetooth panel's handler stays.
        m_OnState = (connected) => {
            m_BleState.SetActive(connected);
        };
        SDKManager.Instance.onState += m_OnState;
        // Shows the current connection at once instead of waiting for the next state change.
        m_BleState.SetActive(SDKManager.isConnected);
        RefreshName();
    }

    /// <summary>
    /// Listens for renames only between OnEnter and OnExit. RefreshName in Init covers the first
    /// display.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        EventManager.AddEventListener("MainMenu.Rename", RefreshName);
    }

    public override void OnExit()
    {
        base.OnExit();
        EventManager.RemoveEventListener("MainMenu.Rename", RefreshName);
    }

    private void RefreshName()
    {
        m_NameTxt.text = CommonData.GetPlayerName();
    }

    //选择模式
    private void SetModeClick(GameObject go,string type,bool open,string mode)
    {
        // A locked mode is greyed, and clicking it shows the unlock tip.
        UIListener.Get(go).IsGray = !open;
        UIListener.Get(go).onClick = (o) => {
            if (open)
            {
                // int.Parse throws if type is not numeric, and Enum.Parse throws if mode is not a
                // ModeType name.
                int mapType = int.Parse(type);
                CommonData.mapType = mapType;
                CommonData.modeType = (CommonData.ModeType)Enum.Parse(typeof(CommonData.ModeType), mode);
                // Offline sends the map type with MainMenu.Mode. Every other mode goes to
                // MainMenu.Team without it.
                if (CommonData.modeType == CommonData.ModeType.Offline)
                {
                    EventManager.TriggerEvent("MainMenu.Mode", mapType);
                }
                else
                {
                    EventManager.TriggerEvent("MainMenu.Team");
                }
            }
            else
            {
                BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_unlock"));
            }
        };
    }

    //按钮设置
    private void SetBtnClick(GameObject go,int index)
    {
        // Index 0 quits, 1 opens settings, 2 opens Bluetooth and 3 opens the key panel. Indices 4
        // and 5 match no case and do nothing.
        UIListener.Get(go).onClick = (o) =>
        {
            switch (index)
            {
                case 0:
                    // Unity ignores Application.Quit inside the editor.
                    Application.Quit();
                    break;
                case 1:
                   settingsPanel.Open();
                    break;
                case 2:
                    blePanel.Open();
                    break;
                case 3:
                   cdkPanel.Open();
                    break;
            }
        };
        // Only button index 3 is greyed.
        UIListener.Get(go).IsGray = index == 3;
    }

    public override void Dispose()
    {
        base.Dispose();
        // Removes only this panel's handler. The Bluetooth panel removes its own handler in
        // blePanel.Dispose below.
        SDKManager.Instance.onState -= m_OnState;
        renamePanel.Dispose();
        renamePanel = null;
        settingsPanel.Dispose();
        settingsPanel = null;
        blePanel.Dispose();
        blePanel = null;
        cdkPanel.Dispose();
        cdkPanel = null;
        UIListener.Clear(m_NameBtn);
        m_NameBtn = null;
        m_NameTxt = null;
        foreach (var item in m_ModeList)
        {
            UIListener.Clear(item);
        }
        m_ModeList.Clear();
        m_ModeList = null;
        foreach (var item in m_BtnList)
        {
            UIListener.Clear(item);
        }
        m_BtnList.Clear();
        m_BtnList = null;
        m_VersionTxt = null;
        // The images had no listeners attached, so the list is only dropped.
        m_ImgList = null;
    }

}
