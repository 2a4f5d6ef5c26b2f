/*
 * Runs the multiplayer lobby panel, switching between a search view for creating or joining a room
 * by IP and a room view showing teams, map, round count and start. Creating opens a server on this
 * device's address at port 9001 and connects a client to it; joining connects a client to the
 * typed address. Once connected, ClientOnConnect sends a join request. Server replies arrive
 * through EventManager listeners that OnEnter registers and OnExit removes, so they reach the
 * panel only between those calls. Open rebuilds the map list and sets the level that Start sends.
 */
using System;
using System.Collections.Generic;
using DB;
using static NetMessage.Team.Types;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MainMenuTeamPanel : BasePanel
{
    /// <summary>
    ///     搜索界面
    /// </summary>
    [SerializeField] private GameObject m_SearchNode;

    /// <summary>
    ///     房间界面
    /// </summary>
    [SerializeField] private GameObject m_RoomNode;

    [SerializeField] private Button m_CreateBtn;

    [SerializeField] private Button m_JoinBtn;

    [SerializeField] private InputField m_IPInp;

    [SerializeField] private Button m_BackBtn;

    [SerializeField] private Text m_AlertTxt;

    [SerializeField] private Text m_IPTxt;

    [SerializeField] private Button m_QuitBtn;

    [SerializeField] private Button m_StartBtn;
    [SerializeField] private Button m_Team1Btn;
    [SerializeField] private Button m_Team2Btn;
    [SerializeField] private Dropdown m_MapDropdown;
    [SerializeField] private Dropdown m_RoundDropdown;


    [SerializeField] private List<Text> m_Team1List = new List<Text>();

    [SerializeField] private List<Text> m_Team2List = new List<Text>();

    /// <summary>
    /// Level id taken from the selected map's xml field and sent with StartGameRequest; empty until
    /// Open sets it.
    /// </summary>
    private string m_LevelId;

    /// <summary>
    /// Round count parsed from the selected entry of the round parameter list.
    /// </summary>
    private int m_RoundTotal;

    public MainMenuTeamPanel(GameObject go) : base(go)
    {
    }

    public override void Init()
    {
        base.Init();

        m_SearchNode = MyFindChild("Search");
        m_RoomNode = MyFindChild("Room");
        m_CreateBtn = this.MyGetComponent<Button>("Search/Create");
        m_JoinBtn = this.MyGetComponent<Button>("Search/Join/Button");
        m_IPInp = this.MyGetComponent<InputField>("Search/Join/InputField");
        m_BackBtn = this.MyGetComponent<Button>("Search/BackOrSelect/Back");
        m_AlertTxt = this.MyGetComponent<Text>("Search/Alert");

        // Local address from NetManager, used as the server address when creating and as the
        // address the host's own client connects to.
        CommonData.ip = NetManager.Instance.GetIPAdress();
        m_IPInp.text = CommonData.RoomIP;
        UIListener.Get(m_CreateBtn).onClick += (go) =>
        {
            // Opens the server first, then a client to the same address and port, so the host
            // joins its own room as a client; netType marks this device as host, which
            // OnTeamStateResponse uses to pick connections to close and controls to show.
            NetManager.Instance.OpenNet(NetManager.NetType.Server, CommonData.ip, 9001);
            CommonData.netType = CommonData.NetType.Server;
            NetManager.Instance.OpenNet(NetManager.NetType.Client, CommonData.ip, 9001);
            // Callbacks are assigned with =, replacing any earlier ones; OnExit sets them back to
            // null.
            NetManager.Instance.clientOnConnect = ClientOnConnect;
            NetManager.Instance.clientOnDisConnect = ClientOnDisConnect;
            SetAlert("LOADING......");
        };
        UIListener.Get(m_JoinBtn).onClick += (go) =>
        {
            var ip = m_IPInp.text;
            if (string.IsNullOrEmpty(ip) == false && ip.Split('.').Length == 4)
            {
                // Saved so Init pre-fills the input with the last joined address.
                CommonData.RoomIP = ip;
                NetManager.Instance.OpenNet(NetManager.NetType.Client, m_IPInp.text, 9001);
                NetManager.Instance.clientOnConnect = ClientOnConnect;
                NetManager.Instance.clientOnDisConnect = ClientOnDisConnect;
                CommonData.netType = CommonData.NetType.Client;
                SetAlert("LOADING......");
            }
        };
        UIListener.Get(m_BackBtn).onClick += (go) =>
        {
            SetAlert(string.Empty);
            // Closes only the client connection, then raises "MainMenu.Back" for whatever listens
            // to leave this panel.
            NetManager.Instance.CloseNet(NetManager.NetType.Client);
            EventManager.TriggerEvent("MainMenu.Back");
        };

        #region 房间

        m_IPTxt = this.MyGetComponent<Text>("Room/Detail/IP");
        m_MapDropdown = this.MyGetComponent<Dropdown>("Room/Detail/Dropdown");
        m_RoundDropdown = this.MyGetComponent<Dropdown>("Room/Detail/Dropdown2");
        m_QuitBtn = this.MyGetComponent<Button>("Room/QuitOrStart/Quit");
        m_StartBtn = this.MyGetComponent<Button>("Room/QuitOrStart/Start");
        m_Team1Btn = this.MyGetComponent<Button>("Room/Team1");
        m_Team2Btn = this.MyGetComponent<Button>("Room/Team2");

        // Each team has five name slots at Grid paths 1 to 5; a member's MemberId indexes these
        // lists from 0, so MemberId 0 fills "Room/Grid1/1".
        for (int i = 0; i < 5; i++)
        {
            m_Team1List.Add(this.MyGetComponent<Text>(string.Format("Room/Grid1/{0}", i + 1)));
        }

        for (int i = 0; i < 5; i++)
        {
            m_Team2List.Add(this.MyGetComponent<Text>(string.Format("Room/Grid2/{0}", i + 1)));
        }

        {
            // The parameter is a comma-separated list of round counts, each shown with the unit
            // text appended; with "3,5", selecting index 1 sets m_RoundTotal to 5.
            string str = CommonData.GetParam("mainmenu_roundlist");
            var list = new List<string>();
            var arr = str.Split(',');
            for (int i = 0; i < arr.Length; i++)
            {
                list.Add(string.Format("{0}{1}", arr[i], CommonData.GetText("mainmenu_team_unit1")));
            }

            m_RoundDropdown.ClearOptions();
            m_RoundDropdown.AddOptions(list);
            m_RoundDropdown.value = 0;

            m_RoundTotal = int.Parse(arr[m_RoundDropdown.value]);
            // Assigned with =, replacing any handler on the dropdown rather than adding one.
            UIListener.Get(m_RoundDropdown).onSelect = (go) =>
            {
                m_RoundTotal = int.Parse(arr[m_RoundDropdown.value]);
            };
        }
        UIListener.Get(m_QuitBtn).onClick += (go) =>
        {
            // Only asks the server to leave; connections close when the Quit reply reaches
            // OnTeamStateResponse.
            var request = new TeamStateRequest();
            request.UserData = CommonData.GetUserData();
            request.StateType = NetMessage.Team.Types.StateType.Quit;
            NetManager.Instance.SendOnceToServer(request);
          
        };
        UIListener.Get(m_StartBtn).onClick += (go) =>
        {
            // Nothing is sent until Open has set a level id.
            if (string.IsNullOrEmpty(m_LevelId) == false)
            {
                var request = new StartGameRequest();
                request.LevelId = m_LevelId;
                request.GameRoundTotal = m_RoundTotal;
                NetManager.Instance.SendOnceToServer(request);
            }
        };
        UIListener.Get(m_Team1Btn).onClick += (go) => { SelectTeam(1); };
        UIListener.Get(m_Team2Btn).onClick += (go) => { SelectTeam(2); };

        #endregion

      
        // Starts in the search view with an empty alert.
        SetAlert(string.Empty);
        SetRoomShow(false);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        EventManager.AddEventListener<TeamStateResponse>(NetEvents.Client.TeamEvent.TeamStateResponse, OnTeamStateResponse);
        EventManager.AddEventListener<MemberListResponse>(NetEvents.Client.TeamEvent.MemberListResponse, OnMemberListResponse);
        EventManager.AddEventListener<StartGameResponse>(NetEvents.Client.TeamEvent.StartGameResponse, OnStartGameResponse);
    }

    public override void OnExit()
    {
        base.OnExit();
        EventManager.RemoveEventListener<TeamStateResponse>(NetEvents.Client.TeamEvent.TeamStateResponse, OnTeamStateResponse);
        EventManager.RemoveEventListener<MemberListResponse>(NetEvents.Client.TeamEvent.MemberListResponse, OnMemberListResponse);
        EventManager.RemoveEventListener<StartGameResponse>(NetEvents.Client.TeamEvent.StartGameResponse, OnStartGameResponse);
        NetManager.Instance.clientOnConnect = null;
        NetManager.Instance.clientOnDisConnect = null;
    }

    public override void Open()
    {
        base.Open();
        // Only maps of the current map type with open == 1 are listed. openMaps and the dropdown
        // options share indexes.
        var list = DBManager.GetDataList<DBMap>();
        List<DBMap> openMaps = new List<DBMap>();
        var textlist = new List<string>();
        foreach (var map in list)
        {
            if (map.type == CommonData.mapType && map.open == 1)
            {
                openMaps.Add(map);
                textlist.Add(CommonData.GetText(map.mission));
            }
        }
        m_MapDropdown.ClearOptions();
        m_MapDropdown.AddOptions(textlist);
        m_MapDropdown.value = 0;

        // Throws when no map matches, since openMaps is then empty.
        m_LevelId = openMaps[m_MapDropdown.value].xml.ToString();
        // Captures this call's openMaps, so each Open rebinds the handler to the latest filtered
        // list.
        UIListener.Get(m_MapDropdown).onSelect = (go) =>
        {
            m_LevelId = openMaps[m_MapDropdown.value].xml.ToString();
        };
    }

    /// <summary>
    /// Handles join and quit replies. ResultType 0 means the join succeeded and switches to the
    /// room view; any other value shows "JOIN FAIL". A quit reply also closes the server when this
    /// device hosts, then returns to search. After any reply, the start button and both dropdowns
    /// are shown only for the host.
    /// </summary>
    private void OnTeamStateResponse(TeamStateResponse data)
    {
        if (data.StateType == NetMessage.Team.Types.StateType.Join)
        {
            if (data.ResultType == 0)
            {
                SetAlert(string.Empty);
                SetRoomShow(true);
            }
            else
            {
                SetAlert("JOIN FAIL");
            }
        }
        else if (data.StateType == NetMessage.Team.Types.StateType.Quit)
        {
            if (CommonData.netType == CommonData.NetType.Server)
            {
                NetManager.Instance.CloseNet(NetManager.NetType.Server);
                NetManager.Instance.CloseNet(NetManager.NetType.Client);
            }
            else
            {
                NetManager.Instance.CloseNet(NetManager.NetType.Client);
            }

            SetRoomShow(false);
        }
        
        m_StartBtn.gameObject.SetActive(CommonData.netType == CommonData.NetType.Server);
        m_MapDropdown.gameObject.SetActive(CommonData.netType == CommonData.NetType.Server);
        m_RoundDropdown.gameObject.SetActive(CommonData.netType == CommonData.NetType.Server);
    }

    /// <summary>
    /// Rebuilds both team grids from the full member list. Every slot is cleared first so members
    /// who left disappear, then each member with TeamId 1 or 2 is written at its MemberId slot.
    /// Members with other team ids, such as the 0 sent in the join request, appear in neither grid.
    /// The leader's address goes to the IP label whatever its team.
    /// </summary>
    private void OnMemberListResponse(MemberListResponse data)
    {
        List<MemberData> team1 = new List<MemberData>();
        List<MemberData> team2 = new List<MemberData>();
        foreach (var member in data.MemberList)
        {
            if (member.TeamId == 1)
            {
                team1.Add(member);
            }

            if (member.TeamId == 2)
            {
                team2.Add(member);
            }

            if (member.IsLeader)
            {
                m_IPTxt.text = member.UserData.Ip;
            }
        }

        for (int i = 0; i < m_Team1List.Count; i++)
        {
            m_Team1List[i].text = string.Empty;
        }

        for (int i = 0; i < m_Team2List.Count; i++)
        {
            m_Team2List[i].text = string.Empty;
        }

        foreach (var mem in team1)
        {
            m_Team1List[mem.MemberId].text = mem.UserData.Name;
        }

        foreach (var mem in team2)
        {
            m_Team2List[mem.MemberId].text = mem.UserData.Name;
        }
    }

    /// <summary>
    /// Closes any open message box and the main menu, then loads the level named in the server's
    /// reply.
    /// </summary>
    private void OnStartGameResponse(StartGameResponse data)
    {
        FrameworkManager<WindowManager>.Instance.Close<BoxWindow>();
        FrameworkManager<WindowManager>.Instance.Close<MainMenuWindow>();
        CommonData.LoadMap(data.LevelId, true);
    }

    /// <summary>
    /// Set as NetManager's connect callback; sends the join request with team 0 and this app's id,
    /// and the reply is handled by OnTeamStateResponse.
    /// </summary>
    private void ClientOnConnect()
    {
        var request = new TeamStateRequest();
        request.UserData = CommonData.GetUserData();
        request.StateType = NetMessage.Team.Types.StateType.Join;
        request.TeamId = 0;
        request.AppId = CommonData.appId;
        NetManager.Instance.SendOnceToServer(request);
    }

    /// <summary>
    /// On disconnect closes the client and returns to the search view with an error alert.
    /// </summary>
    private void ClientOnDisConnect()
    {
        SetAlert("Error");
        NetManager.Instance.CloseNet(NetManager.NetType.Client);
        SetRoomShow(false);
    }

    /// <summary>
    /// Asks the server to move this user to team 1 or 2; the grids change only when a
    /// MemberListResponse arrives.
    /// </summary>
    private void SelectTeam(int teamId)
    {
        var request = new TeamStateRequest();
        request.UserData = CommonData.GetUserData();
        request.StateType = NetMessage.Team.Types.StateType.Select;
        request.TeamId = teamId;
        NetManager.Instance.SendOnceToServer(request);
    }

    private void SetRoomShow(bool show)
    {
        m_SearchNode.SetActive(!show);
        m_RoomNode.SetActive(show);
    }

    private void SetAlert(string str)
    {
        m_AlertTxt.text = str;
    }

    /// <summary>
    /// Clears the listeners, drops the references and empties the slot lists; m_LevelId is reset,
    /// so starting again needs Open to run first.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        m_SearchNode = null;
        m_RoomNode = null;
        UIListener.Clear(m_CreateBtn);
        m_CreateBtn = null;
        UIListener.Clear(m_JoinBtn);
        m_JoinBtn = null;
        m_IPInp = null;
        UIListener.Clear(m_BackBtn);
        m_BackBtn = null;
        m_AlertTxt = null;
        m_IPTxt = null;
        UIListener.Clear(m_QuitBtn);
        m_QuitBtn = null;
        UIListener.Clear(m_StartBtn);
        m_StartBtn = null;
        UIListener.Clear(m_Team1Btn);
        m_Team1Btn = null;
        UIListener.Clear(m_Team2Btn);
        m_Team2Btn = null;
        UIListener.Clear(m_MapDropdown);
        m_MapDropdown = null;
        UIListener.Clear(m_RoundDropdown);
        m_RoundDropdown = null;
        m_Team1List.Clear();
        m_Team1List = null;
        m_Team2List.Clear();
        m_Team2List = null;
        m_LevelId = string.Empty;
    }
}
