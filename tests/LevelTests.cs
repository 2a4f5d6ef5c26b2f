using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using PlayerRun = PlayerTests.PlayerRun;

/// <summary>
/// An offline level's jobs, each run through the player from the main menu on typed commands.
/// </summary>
public class LevelTests
{
    // From the main menu into level 1-1, then two taps through its opening story.
    const string Level = "click Mode/1\nwait 0.2\nclick BackOrSelect/Start\nwait 3\nclick StoryPanel\nclick StoryPanel\n";
    // Six pulls of the trigger held 1.5 s each: enough for level 1-1's three kills.
    static readonly string Hold = Repeat("down Button/Bullet\nwait 1.5\nup Button/Bullet\n", 6);
    const string Key = "<data id=\"1\" name=\"Player\"><level>1,0</level><playNumber>1</playNumber><isKey>true</isKey></data>";

    // What each `show PATH` listed below PATH (its full path as printed), in order, one string a show.
    static List<string> Shows(string output, string path)
    {
        List<string> shows = new List<string>();
        foreach (string line in output.Split('\n'))
        {
            if (line == path)
            {
                shows.Add("");
            }
            else if (line.StartsWith(path + "/") && shows.Count > 0)
            {
                shows[shows.Count - 1] += line.Substring(path.Length + 1) + "\n";
            }
        }
        return shows;
    }

    static string Repeat(string commands, int count)
    {
        return string.Concat(Enumerable.Repeat(commands, count));
    }

    [Fact]
    public void ALevelStartsPausedOnItsStoryThenMonstersComeByTheirRefreshAndPauseLeaves()
    {
        using PlayerRun run = new PlayerRun();
        string output = run.Session(PlayerTests.FirstMenu + "click Mode/1\nwait 0.2\nclick BackOrSelect/Start\nwait 3\nshow\nshow default\nwait 1\nshow Timer\nshow @Monster\n"
            + "click StoryPanel\nshow StoryPanel\nclick StoryPanel\nshow StoryPanel\nwait 0.5\nshow ControlPanel\nshow @Monster\nwait 1\nshow @Monster\nwait 1\nshow @Monster\nwait 2\nshow @Monster\nshow Timer\n"
            + "click PauseButton\nwait 2\nshow\n");
        // The map's scene with its ground and the FPS scene with the HUD; the story holds the clock and the monsters.
        Assert.Contains("Map:1", output);
        Assert.Contains("\ndefault\n", output);
        Assert.Contains("StoryPanel/Bottom/Name \"Captain\"", output);
        Assert.Contains("StoryPanel/Bottom/Dialog \"Zombies ahead!\"", output);
        Assert.Contains("StoryPanel/Bottom/Dialog \"Copy that. Ready to fire.\"", output);
        Assert.Contains("no object StoryPanel", output);
        // The clock stands at 00:00 while the story shows (and half a second after), then runs.
        Assert.Equal(3, output.Split('\n').Count(l => l.EndsWith("Statistics/Timer \"00:00\"")));
        string hud = Shows(output, "@SceneRoot/@Canvas/Anchor/FPSWindow(Clone)/ControlPanel").Last();
        Assert.Contains("PlayerInfoPanel/Hp/Text \"100/100\"", hud);
        Assert.Matches("Button/Bullet/Text \"(12|30)\"", hud);
        // None during the story; the auto one after its delay, the range one once the rail brings the player near,
        // the event one when the rail's TriggerEvent node runs.
        List<string> monsters = Shows(output, "@SceneRoot/@Monster").Select(s => string.Join(",", s.Split('\n').Select(l => l.Split(' ')[0]).Where(l => l.EndsWith("_Zombie")))).ToList();
        Assert.Equal(new[] { "", "", "10_Zombie", "10_Zombie,11_Zombie", "10_Zombie,11_Zombie,12_Zombie" }, monsters);
        Assert.Contains("Statistics/Timer \"00:04\"", output);
        // The pause button goes back to the main menu.
        string menu = output.Substring(output.LastIndexOf("Timer"));
        Assert.Contains("MainMenuWindow(Clone)/ModePanel/Menu/Button/1/Text \"Quit\"", menu);
        Assert.DoesNotContain("FPSWindow", menu);
    }

    [Fact]
    public void FireIsBehindTheBluetoothAndCDKeyGatesThenShootsKillsAndReloads()
    {
        using PlayerRun run = new PlayerRun();
        // The menu connects a gun on its own at first; auto-connect is turned off for the next start.
        string noKey = run.Session(PlayerTests.FirstMenu + "click Menu/Button/3\nclick BlePanel/Ble\nclick BlePanel/Mask\n" + Level
            + "down Button/Bullet\nshow DialogPanel/Content\nup Button/Bullet\nclick DialogPanel/Ok\nble key 1\nshow DialogPanel/Content\nclick DialogPanel/Ok\nwait 0.5\nshow @Effect\n");
        Assert.Equal(2, noKey.Split('\n').Count(l => l.EndsWith("DialogPanel/Content \"Enter a CD key in the main menu to activate the game\"")));
        Assert.Equal(new[] { "" }, Shows(noKey, "@SceneRoot/@Effect"));

        string noGun = run.Session(PlayerTests.Menu + Level + "down Button/Bullet\nshow DialogPanel/Content\n");
        Assert.Contains("DialogPanel/Content \"Connect the Bluetooth gun\"", noGun);

        // A saved player whose key was redeemed, and a gun connected from the menu.
        File.WriteAllText(Path.Combine(run.Data, "PlayerInfo.xml"), Key);
        // Turned away from the monsters, the clip is emptied and reloads; turned back, the bullets hit.
        string output = run.Session(PlayerTests.Menu + "click Menu/Button/3\nwait 1.5\nclick Grid/talbelio\nclick BlePanel/Mask\n" + Level
            + "aim 1080 0\nshow Button/Bullet/Text\nclick Button/Bullet\nshow @Effect\nwait 0.35\nshow Button/Bullet/Text\n" + Repeat("click Button/Bullet\nwait 0.35\n", 11)
            + "show Button/Bullet\nwait 2\nshow Button/Bullet/Text\nshow @Monster\naim -1080 0\n" + Repeat("ble key 1\nwait 2.5\nble key 2\n", 3) + "show @Monster\n");
        string[] ammo = output.Split('\n').Where(l => l.Contains("Button/Bullet/Text")).Select(l => l.Split('"')[1]).ToArray();
        // A pull of the pistol fires one, of the rifle three.
        int full = int.Parse(ammo[0]);
        Assert.Equal(full == 12 ? 11 : 27, int.Parse(ammo[1]));
        Assert.Equal("0", ammo[2]);
        Assert.Contains("Button/Bullet/CD fill=", output);
        Assert.Equal(full, int.Parse(ammo[3]));
        Assert.Contains("bullet_1", Shows(output, "@SceneRoot/@Effect")[0]);
        Assert.DoesNotContain("Death UID", output.Substring(0, output.LastIndexOf("Button/Bullet/Text")));
        // The bullets hit the monsters as they come and kill them: the two that ran at the player, then an auto one.
        Assert.Contains("Death UID:10_", output);
        Assert.Contains("Death UID:11_1", output);
        Assert.Contains("Death UID:12_1", output);
    }

    [Fact]
    public void TapsFasterThanTheGunsCdFireOnceAndHeldFireKeepsItsRate()
    {
        using PlayerRun run = new PlayerRun();
        Directory.CreateDirectory(run.Data);
        File.WriteAllText(Path.Combine(run.Data, "PlayerInfo.xml"), Key);
        // Three taps in three frames, then the trigger held 0.45 s, with each gun, turned away from the monsters.
        string fire = "show Button/Bullet/Text\n" + Repeat("click Button/Bullet\n", 3) + "wait 0.3\nshow Button/Bullet/Text\n"
            + "down Button/Bullet\nwait 0.45\nup Button/Bullet\nwait 0.3\nshow Button/Bullet/Text\n";
        string output = run.Session(PlayerTests.FirstMenu + Level + "aim 1080 0\n" + fire + "click Button/Gun\nwait 0.5\n" + fire);
        int[] ammo = output.Split('\n').Where(l => l.Contains("Button/Bullet/Text")).Select(l => int.Parse(l.Split('"')[1])).ToArray();
        // The pistol (cd 0.3) fires at 0 and 0.3 s while held, the rifle (cd 0.1) a burst of three every 0.1 s.
        int[] pistol = { 12, 11, 9 }, rifle = { 30, 27, 12 };
        Assert.Equal(ammo[0] == 12 ? pistol.Concat(rifle) : rifle.Concat(pistol), ammo);
    }

    [Fact]
    public void GunSwitchReloadGrenadeAndWalking()
    {
        using PlayerRun run = new PlayerRun();
        Directory.CreateDirectory(run.Data);
        File.WriteAllText(Path.Combine(run.Data, "PlayerInfo.xml"), Key);
        string output = run.Session(PlayerTests.FirstMenu + Level + "show Sight(Clone)\nshow @MainCamera\nclick Button/Gun\nshow Sight(Clone)\nshow @MainCamera\n"
            + "click Button/Bullet\nwait 0.35\nclick Button/Weapons/Second\nshow Button/Bullet\nwait 2.1\nshow Button/Bullet\n"
            + "click Button/Weapons/First\nshow Button/Weapons/First\nshow @Effect\nwait 0.3\nclick Button/Weapons/First\nshow @Effect\nwait 5\nshow Button/Weapons/First\nclick Button/Weapons/First\nshow @Effect\n"
            + "click PauseButton\nwait 2\nclick Mode/1\nwait 0.2\nclick Content/1\nclick BackOrSelect/Start\nwait 3\nshow @Monster\n"
            + "down Button/Weapons/First\nwait 3\nup Button/Weapons/First\nwait 1.5\nshow @Monster\nshow TargetInfoPanel\naim 1080 0\nwait 0.5\nshow ControlPanel\n");
        // The other gun: its sight and its field of view.
        List<string> sights = Shows(output, "@SceneRoot/@Canvas/Anchor/FPSWindow(Clone)/ControlPanel/Sight(Clone)");
        string[] fovs = output.Split('\n').Where(l => l.Contains("/@MainCamera fov=")).Select(l => l.Split('=')[1]).ToArray();
        Assert.Equal(sights[0].StartsWith("Sight1") ? new[] { "60", "50" } : new[] { "50", "60" }, fovs);
        Assert.NotEqual(sights[0], sights[1]);
        // Reload: the cooldown fills over the Bullet button, then the clip is full again.
        List<string> bullet = Shows(output, "@SceneRoot/@Canvas/Anchor/FPSWindow(Clone)/ControlPanel/Button/Bullet");
        Assert.Contains("CD fill=", bullet[0]);
        Assert.Matches("^Text \"(12|30)\"\n$", bullet[1]);
        // The grenade flies once per cooldown.
        List<string> effects = Shows(output, "@SceneRoot/@Effect");
        Assert.Equal(new[] { 1, 1, 1 }, effects.Select(e => e.Split('\n').Count(l => l == "bullet_200")));
        List<string> first = Shows(output, "@SceneRoot/@Canvas/Anchor/FPSWindow(Clone)/ControlPanel/Button/Weapons/First");
        Assert.Equal(new[] { true, false }, first.Take(2).Select(f => f.Contains("CD fill=")));
        // On the move map the First button walks; the range monster ahead comes when the player is near.
        Assert.Contains("Map:2", output);
        List<string> monsters = Shows(output, "@SceneRoot/@Monster");
        Assert.Equal("", monsters[0]);
        Assert.StartsWith("20_Zombie", monsters[1]);
        // Aimed at it, its hp shows; a drag turns the view away.
        Assert.Contains("TargetInfoPanel/Hp", output);
        Assert.DoesNotContain("TargetInfoPanel", Shows(output, "@SceneRoot/@Canvas/Anchor/FPSWindow(Clone)/ControlPanel").Last());
    }

    [Fact]
    public void AWinShowsTheResultSavesItsStarsAndLeadsOnToRetryMenuAndNextLevel()
    {
        using PlayerRun run = new PlayerRun();
        Directory.CreateDirectory(run.Data);
        File.WriteAllText(Path.Combine(run.Data, "PlayerInfo.xml"), Key);
        string output = run.Session(PlayerTests.FirstMenu + Level + Hold + "wait 0.5\nshow Elements\nwait 1.5\nshow Elements\nwait 3\nshow PveResultPanel\nclick PveResultPanel/Menu/2\nwait 3\nshow StoryPanel\n"
            + "click StoryPanel\nclick StoryPanel\n" + Hold + "wait 5\nclick PveResultPanel/Menu/4\nwait 2\nshow ModePanel/Menu/Button/1\n"
            + Level + Hold + "wait 5\nclick PveResultPanel/Menu/1\nwait 3\nshow\n");
        // Mission Completed, then the result with one star for level 1-1, which is saved.
        Assert.Contains("Elements/MissionCompleted \"Mission Completed\"", output);
        string result = Shows(output, "@SceneRoot/@Canvas/Anchor/FPSWindow(Clone)/PveResultPanel")[0];
        Assert.Contains("Title/Result \"LEVEL 1-1 COMPLETED\"", result);
        Assert.Contains("Stars/1/Active", result);
        Assert.DoesNotContain("Stars/2/Active", result);
        Assert.Contains("<level>1,1</level>", run.Saved("PlayerInfo.xml"));
        // Retry plays the level again from its story, the menu button goes back to the main menu,
        // and next level loads level 1-2.
        string[] maps = output.Split('\n').Where(l => l.StartsWith("Map:")).ToArray();
        Assert.Equal(new[] { "Map:1   1", "Map:1   1", "Map:1   1", "Map:2   2" }, maps);
        Assert.Contains("StoryPanel/Bottom/Name \"Captain\"", output.Substring(output.IndexOf("Title/Result")));
        Assert.Contains("MainMenuWindow(Clone)/ModePanel/Menu/Button/1/Text \"Quit\"", output);
        Assert.Contains("FPSWindow(Clone)/ControlPanel/Button/Weapons/First", output.Substring(output.LastIndexOf("Map:2")));
    }

    [Fact]
    public void ALossShowsMissionFailedAndANoStarResultAndRetries()
    {
        using PlayerRun run = new PlayerRun();
        // Nothing fires: the monsters that run at the player kill it.
        string output = run.Session(PlayerTests.FirstMenu + Level + "wait 19\n"
            + Repeat("show Elements\nshow PlayerInfoPanel/Hp/Text\nwait 2\n", 3) + "wait 3\nshow PveResultPanel\nclick PveResultPanel/Menu/2\nwait 3\nshow StoryPanel\n");
        Assert.Contains("Death UID:1_1", output);
        Assert.Contains("Elements/MissionFailed \"Mission Failed\"", output);
        Assert.Contains("PlayerInfoPanel/Hp/Text \"0/100\"", output);
        string result = Shows(output, "@SceneRoot/@Canvas/Anchor/FPSWindow(Clone)/PveResultPanel")[0];
        Assert.Contains("Stars/1", result);
        Assert.DoesNotContain("Active", result);
        Assert.Contains("<level>1,0</level>", run.Saved("PlayerInfo.xml"));
        // Retry starts the level again.
        Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("Map:1")));
        Assert.Contains("StoryPanel/Bottom/Name \"Captain\"", output.Substring(output.IndexOf("PveResultPanel")));
    }

    [Fact]
    public void ALossResultSaysTheLevelFailed()
    {
        using PlayerRun run = new PlayerRun();
        string output = run.Session(PlayerTests.FirstMenu + Level + "wait 28\nshow PveResultPanel/Title\n");
        Assert.Contains("Title/Result \"LEVEL 1-1 FAILED\"", output);
    }

    [Fact]
    public void TheShieldShowsBesideTheHp()
    {
        TestEngine.LoadBundles();
        UnityEngine.GameObject window = FrameworkManager<ResourceManager>.Instance.Instantiate(Global.Object.UI_WIN_FPS);
        FPSPlayerInfoPanel panel = new FPSPlayerInfoPanel(window.FindChild("ControlPanel/PlayerInfoPanel"));
        panel.RefreshPlayerShield(30, 60);
        Assert.Equal("30/60", window.GetComponent<UnityEngine.UI.Text>("ControlPanel/PlayerInfoPanel/Shield/Text").text);
        Assert.Equal(0.5f, window.GetComponent<UnityEngine.UI.Image>("ControlPanel/PlayerInfoPanel/Shield/Bar").fillAmount);
        UnityEngine.Object.DestroyImmediate(window);
    }

    [Fact]
    public void AStoryStartedWhileAnotherShowsResumesTimeAtItsEnd()
    {
        TestEngine.LoadBundles();
        StoryWindow story = StoryWindow.Instance;
        story.container = FrameworkManager<ResourceManager>.Instance.Instantiate(Global.Object.UI_WIN_STORY);
        story.OpenHandler();
        try
        {
            // Group 1 has two lines: both stories start, then two taps end the second.
            story.PlayStory(1);
            story.PlayStory(1);
            story.PlayStory();
            story.PlayStory();
            Assert.False(story.isStory);
            Assert.Equal(1f, UnityEngine.Time.timeScale);
        }
        finally
        {
            UnityEngine.Time.timeScale = 1;
            story.CloseHandler();
            UnityEngine.Object.DestroyImmediate(story);
        }
    }
}
