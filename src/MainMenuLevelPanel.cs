/*
 * Lists the maps of one type from the DBMap table in a scroll list and shows details for the
 * selected map. Init sets up the scroll panel from the hidden template and instantiates two sprite
 * lists, one for row icons and one for large images. SetMode filters the maps by type, adds up
 * their stars, resets the scroll and selects the first map. RefreshItemNode fills each row.
 * m_CurId and m_CurIndex track the selection, which drives the highlight and the Play button; Play
 * closes both windows before CommonData.LoadMap.
 */
using DB;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MainMenuLevelPanel : BasePanel
{
    [SerializeField]
    private Text m_MissionTxt = null;
    [SerializeField]
    private Text m_DescTxt = null;
    [SerializeField]
    private Image m_Img = null;
    [SerializeField]
    private Button m_PlayBtn = null;
    [SerializeField]
    private Button m_BackBtn = null;
    [SerializeField]
    private Text m_StarTxt = null;
    [SerializeField]
    private CustomScrollPanel m_CustomScrollPanel = null;
    [SerializeField]
    private GameObject m_TempNode = null;
    [SerializeField]
    private CustomAssetList m_LvlIconList = null;
    [SerializeField]
    private CustomAssetList m_LvlImgList = null;
    /// <summary>
    /// Maps of the current type in table order. Scroll row i always shows m_DataList[i].
    /// </summary>
    [SerializeField]
    private List<DBMap> m_DataList = new List<DBMap>();

    /// <summary>
    /// Id of the selected map. StartHandler uses it to find the map to load.
    /// </summary>
    private int m_CurId;
    /// <summary>
    /// Scroll index of the selected row. SetNavigate uses it to remove the old highlight.
    /// </summary>
    private int m_CurIndex;

    public MainMenuLevelPanel(GameObject obj):base(obj) { }

    public override void Init()
    {
        base.Init();
        m_MissionTxt = MyGetComponent<Text>("DescriptionOfTheMission/Mission");
        m_DescTxt = MyGetComponent<Text>("DescriptionOfTheMission/Desc");
        m_Img = MyGetComponent<Image>("DescriptionOfTheMission/Icon/Mask/Image");
        m_PlayBtn = MyGetComponent<Button>("BackOrSelect/Start");
        m_BackBtn = MyGetComponent<Button>("BackOrSelect/Back");
        m_StarTxt = MyGetComponent<Text>("RatingStars/Star/Text");
        m_CustomScrollPanel = MyAddComponent<CustomScrollPanel>("Scroll");
        m_TempNode = MyFindChild("Scroll/Content/Toggle");
        GameObject levelIconObj = FrameworkManager<ResourceManager>.Instance.Instantiate("Prefabs/AssetList/Level.prefab");
        levelIconObj.transform.SetParent(transform,false);
        m_LvlIconList = levelIconObj.GetComponent<CustomAssetList>();
        GameObject levelImgObj = FrameworkManager<ResourceManager>.Instance.Instantiate("Prefabs/AssetList/Level2.prefab");
        levelImgObj.transform.SetParent(transform, false);
        m_LvlImgList = levelImgObj.GetComponent<CustomAssetList>();
        UIListener.Get(m_PlayBtn).onClick += (go) =>
        {
            StartHandler();
        };
        UIListener.Get(m_BackBtn).onClick += (go) =>
        {
            EventManager.TriggerEvent("MainMenu.Back");
        };
        // Reads the template size before hiding it, and the scroll panel uses that size for each
        // row. Hiding the template means only the clones are visible.
        Vector2 size = m_TempNode.GetComponent<RectTransform>().sizeDelta;
        m_TempNode.SetActive(false);
        // The callback reads m_DataList when it runs, so after SetMode refills the list the rows
        // show the new maps.
        m_CustomScrollPanel.Init(size,m_TempNode, (i, x, y, o) =>
        {
            RefreshItemNode(i, x, y, o, m_DataList[i]);
        });
    }

    /// <summary>
    /// Finds the map by id rather than by index. If no map matches, nothing happens.
    /// </summary>
    private void StartHandler()
    {
        DBMap dbMap = null;
        foreach (var data in m_DataList)
        {
            if (m_CurId == data.id)
            {
                dbMap = data;
                break;
            }
        }
        if (dbMap != null)
        {
            // Both windows close before the map loads.
            FrameworkManager<WindowManager>.Instance.Close<BoxWindow>();
            FrameworkManager<WindowManager>.Instance.Close<MainMenuWindow>();
            CommonData.LoadMap(dbMap);
        }
    }

    /// <summary>
    /// Sets every part of the row on each call: name, icon, highlight, stars, lock state and click
    /// handler. This way the node shows only the current item.
    /// </summary>
    private void RefreshItemNode(int index, int x, int y, GameObject node, DBMap data)
    {
        //名称
        Text name = node.GetComponent<Text>("Name");
        name.text = data.name;
        //ICON
        Image icon = node.GetComponent<Image>("Mask/Image");
        // Matches the icon by sprite name. If no sprite matches, the image keeps its previous
        // sprite.
        foreach (var item in m_LvlIconList.spriteList)
        {
            if (item.name == data.icon)
            {
                icon.sprite = item;
                break;
            }
        }
        //设置Switch On
        GameObject go = node.FindChild("Border/Active");
        go.SetActive(m_CurId == data.id);
        node.SetActive(true);
        //星级
        int star = CommonData.GetLevelStar(data.id);
        // There are five star slots. A slot is shown when i < data.level and filled only for open
        // maps when i < star. For example, level 3 with 2 stars shows slots 1-3 and fills 1-2.
        for (int i = 0; i < 5; i++)
        {
            GameObject slot = node.FindChild(string.Format("Star/{0}",i+1));
            slot.SetActive(i<data.level);

            Image filled = node.GetComponent<Image>(string.Format("Star/{0}/Active", i + 1));
            if (data.open == 1)
            {
                filled.gameObject.SetActive(i < star);
            }
            else
            {
                filled.gameObject.SetActive(false);
            }
        }
        GameObject locked = node.FindChild("Mask/Unlock");
        locked.SetActive(data.open != 1);
        UIListener.Get(node).IsGray = data.open != 1;
        // Assigned with = so refreshing the same node replaces the handler instead of stacking
        // another one.
        UIListener.Get(node).onClick = (o) =>
        {
            // Details update even for a locked map, but only an open map becomes the current
            // selection.
            SetImg(data);
            if (data.open == 1)
            {
                SetNavigate(index, data.id);
            }
            else
            {
                BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_unlock"));
            }
        };
    }

    private void SetImg(DBMap data)
    {
        // The level label comes from a key built from the number; level 2 looks up
        // "common_level2". The title is shown as "level-mission".
        string level = CommonData.GetText(string.Format("common_level{0}", data.level));
        string mission = CommonData.GetText(data.mission);
        m_MissionTxt.text = string.Format("{0}-{1}", level, mission);
        m_DescTxt.text = CommonData.GetText(data.description);
        foreach (var item in m_LvlImgList.spriteList)
        {
            if (item.name == data.image)
            {
                m_Img.sprite = item;
                break;
            }
        }
    }

    /// <summary>
    /// The star total counts all maps of the type, locked or not. If no map has that type,
    /// m_DataList[0] throws ArgumentOutOfRangeException.
    /// </summary>
    public void SetMode(int type)
    {
        var list = DBManager.GetDataList<DBMap>();
        m_DataList.Clear();
        int star = 0;
        foreach (var item in list)
        {
            if (item.type == type)
            {
                m_DataList.Add(item);
                star += CommonData.GetLevelStar(item.id);
            }
        }
        m_StarTxt.text = string.Format("{0}", star);
        m_CustomScrollPanel.Reset(m_DataList.Count, 1);

        //默认第一关
        SetNavigate(0, m_DataList[0].id);
        SetImg(m_DataList[0]);
    }

    private void SetNavigate(int index, int id)
    {
        // Removes the highlight from the previous row. GetNode can return null, and those calls
        // are skipped. A row built later gets its highlight from the m_CurId check in
        // RefreshItemNode.
        var lvlNode = m_CustomScrollPanel.GetNode(m_CurIndex);
        if (lvlNode != null)
        {
            GameObject goOld = lvlNode.FindChild("Border/Active");
            goOld.SetActive(false);
        }
        m_CurIndex = index;
        m_CurId = id;
        lvlNode = m_CustomScrollPanel.GetNode(m_CurIndex);
        if (lvlNode != null)
        {
            GameObject goActive = lvlNode.FindChild("Border/Active");
            goActive.SetActive(true);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        m_MissionTxt = null;
        m_DescTxt = null;
        m_Img = null;
        UIListener.Clear(m_PlayBtn);
        m_PlayBtn = null;
        UIListener.Clear(m_BackBtn);
        m_BackBtn = null;
        // Clears the listeners under the scroll panel before disposing it.
        UIListener.ClearAll(m_CustomScrollPanel);
        m_CustomScrollPanel.Dispose();
        m_CustomScrollPanel = null;
        m_TempNode = null;
        m_LvlIconList.Dispose();
        m_LvlIconList = null;
        m_LvlImgList.Dispose();
        m_LvlImgList = null;
        m_DataList.Clear();
        m_DataList = null;
        m_CurId = 0;
        m_CurIndex = 0;   
    }

}
