/*
 * Main menu with three mutually exclusive panels: mode, level and team. OnRegister subscribes to
 * the "MainMenu.Mode", "MainMenu.Team" and "MainMenu.Back" events, which switch the visible panel.
 * It also calls OnEnter on the panels, so Init must have created them first. Init shows the mode
 * panel, opens the BoxWindow used for prompts and starts the menu music. CDKey posts a key to the
 * configured URL and reports the result through that box.
 */
using UnityEngine;
using System.Collections;

public class MainMenuWindow : BaseWindow<MainMenuWindow>
{
    public MainMenuModePanel modePanel;
    public MainMenuLevelPanel levelPanel;
    public MainMenuTeamPanel teamPanel;

    private void Start()
    {
        CommonData.appId = BundleManager.GetAppConfig().info.appId;
    }

    void Update()
    {
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        EventManager.AddEventListener<int>("MainMenu.Mode", OnModeHandler);
        EventManager.AddEventListener("MainMenu.Team", OnTeamHandler);
        EventManager.AddEventListener("MainMenu.Back", OnBackHandler);

        modePanel.OnEnter();
        levelPanel.OnEnter();
        teamPanel.OnEnter();
    }

    protected override void OnUnregister()
    {
        base.OnUnregister();
        EventManager.RemoveEventListener<int>("MainMenu.Mode", OnModeHandler);
        EventManager.RemoveEventListener("MainMenu.Team", OnTeamHandler);
        EventManager.RemoveEventListener("MainMenu.Back", OnBackHandler);

        modePanel.OnExit();
        levelPanel.OnExit();
        teamPanel.OnExit();
    }

    public override void Init(params object[] args)
    {
        base.Init(args);

        modePanel = new MainMenuModePanel(MyFindChild("ModePanel"));
        levelPanel = new MainMenuLevelPanel(MyFindChild("LevelPanel"));
        teamPanel = new MainMenuTeamPanel(MyFindChild("TeamPanel"));

        // Starts on the mode panel, reusing the Back handler's panel switch.
        OnBackHandler();

        // CheckCDKey reports every result through BaseWindow<BoxWindow>.Instance, which this
        // opened box provides.
        FrameworkManager<WindowManager>.Instance.Open<BoxWindow>();

        FrameworkManager<SoundManager>.Instance.PlayBGM("m_ingame_02_velnelor");
    }

    private void OnModeHandler(int type)
    {
        // The Mode event's integer is handed to the level panel after that panel is shown.
        SetPanelShow(2);
        levelPanel.SetMode(type);
    }

    private void OnTeamHandler()
    {
        SetPanelShow(3);
    }

    private void OnBackHandler()
    {
        SetPanelShow(1);
    }

    /// <summary>
    /// Index 1 shows the mode panel, 2 the level panel and 3 the team panel; any other value hides
    /// all three. The team panel is reopened each time it is shown.
    /// </summary>
    private void SetPanelShow(int index)
    {
        modePanel.gameObject.SetActive(index == 1);
        levelPanel.gameObject.SetActive(index == 2);
        teamPanel.gameObject.SetActive(index == 3);
        if (index == 3)
        {
            teamPanel.Open();
        }
    }

    public void CDKey(string key)
    {
        StartCoroutine(CheckCDKey(key));
    }

    private IEnumerator CheckCDKey(string key)
    {
        // Sends appId and the key as form fields to cdkeyUrl; yielding on the WWW resumes once the
        // request completes.
        WWWForm form = new WWWForm();
        var config = BundleManager.GetAppConfig().info;
        form.AddField("appId", config.appId);
        form.AddField("cdKey", key);
        WWW www = new WWW(config.cdkeyUrl, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey2"), null);
        }
        else
        {
            Debug.Log(www.text);
            string text = www.text;
            // The reply must be exactly three comma-separated integers. "3,5,1" is accepted
            // because the flag is 1 and 3 <= 5. "6,5,1" gives cdkey4, "3,5,0" gives cdkey5, and
            // any other part count gives cdkey6.
            string[] cdkey = text.Split(',');
            if(cdkey.Length == 3)
            {
                int num1 = int.Parse(cdkey[0]);
                int num2 = int.Parse(cdkey[1]);
                int success = int.Parse(cdkey[2]);
                if (success == 1)
                {
                    if (num1 <= num2)
                    {
                        BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey3"), null);
                        // Sets the key flag on the player config, then calls SetPlayerConfig to
                        // store it, before closing the key panel.
                        CommonData.GetPlayerConfig().isKey = true;
                        CommonData.SetPlayerConfig();
                        modePanel.cdkPanel.Close();
                    }
                    else
                    {
                        BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey4"), null);
                    }
                }
                else
                {
                    BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey5"), null);
                }
            }
            else
            {
                BaseWindow<BoxWindow>.Instance.ShowOk(CommonData.GetText("common_tips_cdkey6"), null);
            }
        }
    }

    public override void Dispose()
    {
        base.Dispose();

        // Each panel is disposed before its reference is dropped, mirroring the three created in
        // Init.
        modePanel.Dispose();
        modePanel = null;
        levelPanel.Dispose();
        levelPanel = null;
        teamPanel.Dispose();
        teamPanel = null;
    }
}
