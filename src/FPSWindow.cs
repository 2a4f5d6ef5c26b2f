/*
 * Battle screen that drives one match. Init builds the control and result panels, starts the map
 * and bullet managers and, on online maps, starts PVP and sends the server a Ready game-state
 * request. It then shows only the control panel. The "Battle.GameOver" event subscribed in
 * OnRegister records the result, swaps the music for a win or lose sting, fills the matching
 * result panel and, after a delay through TimeManager, hides the controls and shows that panel.
 * Dispose tears down the managers it started, with the same online/offline split, and then the
 * panels.
 */
using UnityEngine;
using GameEditor;

public class FPSWindow : BaseWindow<FPSWindow>
{
    public FPSControlPanel controlPanel;
    public PveResultPanel pveResultPanel;
    public PvpResultPanel pvpResultPanel;
    public MapXmlData mapData;

    public override void Init(params object[] args)
    {
        base.Init(args);

        controlPanel = new FPSControlPanel(MyFindChild("ControlPanel"));
        pveResultPanel = new PveResultPanel(MyFindChild("PveResultPanel"));
        pvpResultPanel = new PvpResultPanel(MyFindChild("PvpResultPanel"));

        SingletonMonoBehaviour<MapManager>.Instance.Init();
        SingletonMonoBehaviour<BulletManager>.Instance.Init();

        mapData = CommonData.GetMapXml(CommonData.MapName);
        // mapData.netType picks the online or offline path here and in GameOver, GameOverHandler
        // and Dispose, so mapData must stay set for the window's whole lifetime.
        if (mapData.netType == NetType.Online)
        {
            SingletonMonoBehaviour<PVPManager>.Instance.Init();

            NetMessage.PVP.Types.GameStateRequest gameState = new NetMessage.PVP.Types.GameStateRequest();
            gameState.GameState = NetMessage.PVP.Types.GameStateType.Ready;
            SingletonMonoBehaviour<NetManager>.Instance.SendOnceToServer<NetMessage.PVP.Types.GameStateRequest>(gameState);
        }

        GameStart();
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        EventManager.AddEventListener<bool>("Battle.GameOver", GameOverHandler);
    }

    protected override void OnUnregister()
    {
        base.OnUnregister();
        EventManager.RemoveEventListener<bool>("Battle.GameOver", GameOverHandler);
    }

    public override void Dispose()
    {
        base.Dispose();

        // Matches Init: PVPManager is disposed and destroyed only when it was started for an
        // online map.
        if (mapData.netType == NetType.Online)
        {
            SingletonMonoBehaviour<PVPManager>.Instance.Dispose();
            SingletonMonoBehaviour<PVPManager>.Instance.Destroy();
        }
        SingletonMonoBehaviour<MapManager>.Instance.Dispose();
        SingletonMonoBehaviour<BulletManager>.Instance.Dispose();
        SingletonMonoBehaviour<MapManager>.Instance.Destroy();
        SingletonMonoBehaviour<BulletManager>.Instance.Destroy();

        controlPanel.Dispose();
        controlPanel = null;
        pveResultPanel.Dispose();
        pveResultPanel = null;
        pvpResultPanel.Dispose();
        pvpResultPanel = null;
    }

    public void Reset()
    {
        // The null check makes Reset do nothing before Init or after Dispose, when there is no
        // control panel.
        if (controlPanel != null)
        {
            controlPanel.InitTimer();
        }
    }

    private void GameStart()
    {
        controlPanel.gameObject.SetActive(true);
        pveResultPanel.gameObject.SetActive(false);
        pvpResultPanel.gameObject.SetActive(false);
    }

    private void GameOver()
    {
        controlPanel.gameObject.SetActive(false);
        if (mapData.netType == NetType.Online)
        {
            pvpResultPanel.gameObject.SetActive(true);
        }
        else
        {
            pveResultPanel.gameObject.SetActive(true);
        }
        // The result flag is set only once the result panel is on screen, not when the game-over
        // event arrives.
        CommonData.isResult = true;
    }

    private void GameOverHandler(bool victory)
    {
        CommonData.isVictory = victory;
        FrameworkManager<SoundManager>.Instance.StopBGM();
        FrameworkManager<SoundManager>.Instance.Play(victory ? "m_sting_win" : "m_sting_lose", false);
        controlPanel.GameOverHandler(victory);

        if (mapData.netType == NetType.Online)
        {
            pvpResultPanel.SetResult(victory);
        }
        else
        {
            pveResultPanel.SetResult(victory);
        }
        // The result panel waits for this delay, so the control panel keeps showing its own
        // game-over state in the meantime.
        TimeManager.Add(5, () => { GameOver(); });
    }

    void Update()
    {
    }
    
    //FixedUpdate以固定的时间频率被调用
    public void FixedUpdate()
    {
        // The control panel is created with new in Init, so its fixed-step work is driven from
        // here.
        if (controlPanel != null)
        {
            controlPanel.FixedUpdate();
        }
    }
}
