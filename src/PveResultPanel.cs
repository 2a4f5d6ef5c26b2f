/*
 * Result screen for a single-player level. Init binds the title texts, three condition texts,
 * three star objects and five menu buttons by child path. SetResult writes a completed or failed
 * line, stores the level's star count and lights that many stars. Dispose clears the button
 * listeners and drops every reference, so nothing here can run after it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

[System.Serializable]
public class PveResultPanel : BasePanel
{
    /// <summary>
    /// 标题
    /// </summary>
    [SerializeField]
    private Text m_TitleTxt;
    /// <summary>
    /// 简介文字
    /// </summary>
    [SerializeField]
    private Text m_DescTxt;

    /// <summary>
    /// 菜单列表
    /// </summary>
    [SerializeField]
    private List<GameObject> m_MenuList = new List<GameObject>();
    /// <summary>
    /// 完成条件列表
    /// </summary>
    [SerializeField]
    private List<Text> m_ConditionList = new List<Text>();
    /// <summary>
    /// 得分星星列表
    /// </summary>
    [SerializeField]
    private List<GameObject> m_StarList = new List<GameObject>();

    public PveResultPanel(GameObject obj) : base(obj)
    {

    }

    public override void Init()
    {
        base.Init();

        m_TitleTxt = MyGetComponent<Text>("Title/Title");
        m_DescTxt = MyGetComponent<Text>("Title/Result");

        // The condition and star rows are named 1 to 3 under their parents.
        for (int i=0;i<3;i++)
        {
            m_ConditionList.Add(MyGetComponent<Text>(string.Format("InformationOnPoints/{0}/Text", i + 1)));
            m_StarList.Add(MyFindChild(string.Format("TotalScore/Stars/{0}/Active", i + 1)));
        }

        for (int i=0;i<5;i++)
        {
            m_MenuList.Add(MyFindChild(string.Format("Menu/{0}", i + 1)));
            // The third button is grayed and unfocusable and gets no click handler.
            if (i == 2)
            {
                UIListener.Get(m_MenuList[i]).isFocus = false;
                UIListener.Get(m_MenuList[i]).IsGray = true;
            }
            else
            {
                // The loop index is passed in, so each handler keeps its own button's index.
                SetBtnClick(m_MenuList[i], i);
            }
        }
    }
    public override void Dispose()
    {
        base.Dispose();

        m_TitleTxt = null;
        m_DescTxt = null;

        foreach (GameObject item in m_MenuList)
        {
            // Listeners are cleared before the list is discarded.
            UIListener.Clear(item);
        }

        m_MenuList.Clear();
        m_MenuList = null;

        m_ConditionList.Clear();
        m_ConditionList = null;

        m_StarList.Clear();
        m_StarList = null;
    }

    private void SetBtnClick(GameObject btn, int index)
    {
        // Handlers are added with +=, so calling this twice for one button runs its action twice
        // per click.
        UIListener.Get(btn).onClick += (go) =>
        {
            switch (index)
            {
                case 0://下一关卡
                    CommonData.LoadNextMap();
                    break;
                case 1://重开一次
                    CommonData.ReloadCurrentMap();
                    break;
                case 2://解锁技能
                 
                    break;
                case 3://返回准备界面
                    CommonData.FPSBackMainMenu();
                    break;
                case 4://退出游戏
                    Application.Quit();
                    break;
                default:
                    break;
            }
        };
    }

    public void SetResult(bool victory)
    {
        if (CommonData.CurDBMap != null)
        {
            // The map's name fills the slot, for example "LEVEL 3 COMPLETED".
            m_DescTxt.text = string.Format(victory ? "LEVEL {0} COMPLETED" : "LEVEL {0} FAILED", CommonData.CurDBMap.name);

            // The map's level field sets the star count on a win; a loss stores and shows zero.
            int starMax = CommonData.CurDBMap.level;

            int starCount = 0;

            if (CommonData.CurDBMap != null)
            {
                CommonData.SetLevelStar(CommonData.CurDBMap.id, victory ? starMax : starCount);
            }

            for (int i = 0; i < m_StarList.Count; i++)
            {
                // With a level of 2 on a win, stars 1 and 2 light and star 3 stays off; levels
                // above 3 light all three.
                m_StarList[i].SetActive(i < (victory ? starMax : starCount));
            }
        }
        else
        {
            // With no current map, every star is turned off and the text is left unchanged.
            for (int i = 0; i < m_StarList.Count; i++)
            {
                m_StarList[i].SetActive(false);
            }
        }
    }
}
