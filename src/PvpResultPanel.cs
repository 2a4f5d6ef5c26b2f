/*
 * Result screen for a team match. SetResult lights all three stars on a win and none on a loss. It
 * then fills up to ten member rows with the red team (team 1) first and the blue team (team 2)
 * after it. Each row gets a position number, name, kills and deaths, and a score of 100 per kill.
 * Init must run first so the star, menu and member rows exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NetMessage.PVP.Types;

[System.Serializable]
public class PvpResultPanel : BasePanel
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

    [SerializeField]
    private List<GameObject> m_MemberList = new List<GameObject>();

    public PvpResultPanel(GameObject obj) : base(obj)
    {

    }

    public override void Init()
    {
        base.Init();

        m_TitleTxt = MyGetComponent<Text>("Title/Title");
        m_DescTxt = MyGetComponent<Text>("Title/Result");

        for (int i = 0; i < 3; i++)
        {
            m_ConditionList.Add(MyGetComponent<Text>(string.Format("InformationOnPoints/{0}/Text", i + 1)));
            m_StarList.Add(MyFindChild(string.Format("TotalScore/Stars/{0}/Active", i + 1)));
        }

        for (int i = 0; i < 5; i++)
        {
            m_MenuList.Add(MyFindChild(string.Format("Menu/{0}", i + 1)));
            SetBtnClick(m_MenuList[i], i);
        }

        // Ten rows named Member/1 to Member/10; players past the tenth are not listed.
        for (int i = 0; i < 10; i++)
        {
            m_MemberList.Add(MyFindChild(string.Format("Member/{0}", i + 1)));
        }
    }

    private void SetBtnClick(GameObject btn, int index)
    {
        UIListener.Get(btn).onClick += (go) =>
        {
            switch (index)
            {
                case 0://下一关卡
                    break;
                case 1://重开一次
                    break;
                case 2://解锁技能
                    break;
                case 3://返回准备界面
                    CommonData.FPSBackMainMenu();
                    break;
                case 4://退出游戏
                    break;
                default:
                    break;
            }
        };
    }

    public void SetResult(bool victory)
    {
        // Unlike the level result, the win star count is fixed at three.
        int starMax = 3;
        int starCount = 0;

        for (int i = 0; i < m_StarList.Count; i++)
        {
            m_StarList[i].SetActive(i < (victory ? starMax : starCount));
        }

        // 获取自己的id
        int playerId = SingletonMonoBehaviour<PVPManager>.Instance.mainPlayerTid;

        // 显示名单
        List<PlayerData> redTeamMembers = SingletonMonoBehaviour<PVPManager>.Instance.GetTeamDataById(1);
        // Each team's list is read once, and its count sets where the blue rows begin.
        List<PlayerData> blueTeamMembers = SingletonMonoBehaviour<PVPManager>.Instance.GetTeamDataById(2);

        int redCount = redTeamMembers.Count;
        int blueCount = blueTeamMembers.Count;

        for (int i = 0; i < m_MemberList.Count; i++)
        {
            PlayerData playerData = null;
            GameObject onePlayer = m_MemberList[i];
            // Each row's four fields are looked up by child name on every call.
            Text id = onePlayer.GetComponent<Text>("ID");
            Text name = onePlayer.GetComponent<Text>("Name");
            Text count = onePlayer.GetComponent<Text>("Count");
            Text score = onePlayer.GetComponent<Text>("Score");

            // With 4 red and 3 blue players, rows 0–3 show red players, rows 4–6 show blue players
            // 0–2, and rows 7–9 stay empty.
            if (i < redCount)
            {
                playerData = redTeamMembers[i];
            }
            else if (i < (redCount + blueCount))
            {
                playerData = blueTeamMembers[i - redCount];
            }

            if (playerData != null)
            {
                // The first column is the row position starting at 1, not the player's id.
                id.text = string.Format("{0}", i + 1);
                name.text = playerData.UserData.Name;
                count.text = string.Format("{0}/{1}", playerData.KillCount, playerData.DeathCount);
                // The score is kills times 100, so 7 kills shows 700.
                score.text = string.Format("{0}", playerData.KillCount * 100);
            }
            else
            {
                // Rows without a player are blanked so text from a previous result does not
                // linger.
                id.text = string.Empty;
                name.text = string.Empty;
                count.text = string.Empty;
                score.text = string.Empty;
            }
        }
    }
}
