using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start's jobs, each run through the player as the README starts it: its own copy of the data,
/// typed commands, and what it prints and saves.
/// </summary>
public class PlayerTests
{
    // The first start up to the main menu: English from the picker, then a tap on the CG.
    internal const string FirstMenu = "wait 4\npick Language/Dropdown 1\nclick Language/Ok\nwait 1\nclick CGWindow(Clone)\nwait 1\n";
    // A later start up to the main menu.
    internal const string Menu = "wait 4\nclick CGWindow(Clone)\nwait 1\n";

    [Fact]
    public void FirstStartPicksTheLanguageOnceAndTheCGLeadsToTheMenu()
    {
        using PlayerRun run = new PlayerRun();
        string first = run.Session("wait 4\nshow\npick Language/Dropdown 1\nclick Language/Ok\nwait 1\nshow\nshow m_cutscene_intro_velnelor\nclick CGWindow(Clone)\nwait 1\nshow\n");
        // Logo counted the play and loaded the launcher, which read the manifest and showed the picker.
        Assert.Contains("<playNumber>1</playNumber>", run.Saved("PlayerInfo.xml"));
        Assert.Contains("AssetBundles/LinuxPlayer/LinuxPlayer", first);
        Assert.Contains("GameLauncher/Language/Dropdown value=0", first);
        // English loads the CG, whose music plays; a tap goes to the main menu with the box window.
        Assert.Contains("langauge=\"English\"", run.Config);
        Assert.Contains("CGWindow(Clone)/CGPanel/Tips \"Tap to continue\"", first);
        Assert.Contains("audio=m_cutscene_intro_velnelor playing", first);
        Assert.Contains("MainMenuWindow(Clone)/ModePanel/Menu/Button/1/Text \"Quit\"", first);
        Assert.Contains("@SceneRoot/@Canvas/Anchor/BoxWindow(Clone)", first);
        Assert.True(first.IndexOf("Language/Dropdown") < first.IndexOf("CGWindow") && first.IndexOf("CGWindow") < first.IndexOf("MainMenuWindow"));

        string second = run.Session("wait 4\nshow\n");
        Assert.DoesNotContain("Language/Dropdown", second);
        Assert.Contains("CGWindow(Clone)/CGPanel/Tips \"Tap to continue\"", second);
        Assert.Contains("<playNumber>2</playNumber>", run.Saved("PlayerInfo.xml"));
    }

    [Fact]
    public void ModeAndLevelListsLeadToTheLevel()
    {
        using PlayerRun run = new PlayerRun();
        // A saved player with two stars on level 1-2.
        Directory.CreateDirectory(run.Data);
        File.WriteAllText(Path.Combine(run.Data, "PlayerInfo.xml"), "<data id=\"1\" name=\"Player\"><level>2,2</level><playNumber>1</playNumber><isKey>false</isKey></data>");
        string output = run.Session(FirstMenu + "click Mode/3\nshow DialogPanel/Content\nclick DialogPanel/Ok\nclick Mode/1\nwait 0.2\nshow LevelPanel\n"
            + "click Content/2\nshow DialogPanel/Content\nclick DialogPanel/Ok\nclick Content/1\nshow DescriptionOfTheMission\n"
            + "click BackOrSelect/Back\nshow ModePanel/Menu/Button/2\nclick Mode/1\nwait 0.2\nclick BackOrSelect/Start\nwait 1\nshow\n");
        string[] lines = output.Split('\n');
        // The locked mode and the locked level show the box.
        Assert.Equal(2, lines.Count(l => l.EndsWith("DialogPanel/Content \"Not unlocked yet\"")));
        // Map type 1's levels: names, star slots up to each level, earned stars, the lock.
        Assert.Contains("Content/0/Name \"1-1\"", output);
        Assert.Contains("Content/1/Name \"1-2\"", output);
        Assert.Contains("Content/2/Name \"1-3\"", output);
        Assert.DoesNotContain(lines, l => l.Contains("Content/3/") || l.EndsWith("Content/0/Star/2"));
        Assert.Contains(lines, l => l.EndsWith("Content/2/Star/3"));
        Assert.Contains(lines, l => l.EndsWith("Content/1/Star/2/Active"));
        Assert.Contains("RatingStars/Star/Text \"2\"", output);
        Assert.Contains(lines, l => l.EndsWith("Content/2/Mask/Unlock"));
        Assert.DoesNotContain(lines, l => l.EndsWith("Content/0/Mask/Unlock"));
        // The first level is chosen at first; choosing another shows its mission and description.
        Assert.Contains("Mission \"Easy-Kill all the zombies\"", output);
        Assert.Contains("Mission \"Normal-Hold the line\"", output);
        Assert.Contains("Desc \"More zombies.\"", output);
        // Back returns to the modes; Start closes the menu and loads the level.
        Assert.Contains("ModePanel/Menu/Button/2/Text \"Settings\"", output);
        Assert.Contains("Map:1", output);
        string after = output.Substring(output.IndexOf("Map:1"));
        Assert.DoesNotContain("MainMenuWindow", after);
        Assert.Contains("FPSWindow(Clone)/ControlPanel", after);
    }

    [Fact]
    public void RenameAndSettingsPersist()
    {
        using PlayerRun run = new PlayerRun();
        string output = run.Session(FirstMenu + "click Info/Name\ntype RenamePanel/Name/InputField Alice\nclick RenamePanel/Name/Button\nshow Info/Name\n"
            + "click Info/Name\ntype RenamePanel/Name/InputField\nclick RenamePanel/Name/Button\nshow RenamePanel/Name/InputField\nclick RenamePanel/Mask\n"
            + "click Menu/Button/2\nshow SettingsPanel/Vibrate\nclick SettingsPanel/Vibrate\nclick SettingsPanel/Gyro\nshow GyroValue/Value\nclick GyroValue/Add\nshow GyroValue/Value\n"
            + string.Concat(Enumerable.Repeat("click GyroValue/Add\n", 10)) + "show GyroValue/Value\n"
            + string.Concat(Enumerable.Repeat("click GyroValue/Sub\n", 11)) + "show GyroValue/Value\n"
            + "pick SettingsPanel/Language/Dropdown 2\nclick SettingsPanel/Mask\nshow DialogPanel/Content\nclick DialogPanel/Ok2\nwait 2\nshow ModePanel/Menu\n");
        // A new name is saved and shown; an empty one leaves the panel open and the name as it was.
        Assert.Contains("Info/Name/Text \"Alice\"", output);
        Assert.Contains("RenamePanel/Name/InputField input=\"\"", output);
        Assert.Contains("name=\"Alice\"", run.Saved("PlayerInfo.xml"));
        // The toggles start on; gyro steps by 10 within 1..100.
        Assert.Contains("SettingsPanel/Vibrate on", output);
        string[] values = output.Split('\n').Where(l => l.Contains("GyroValue/Value")).Select(l => l.Split('"')[1]).ToArray();
        Assert.Equal(new[] { "20", "30", "100", "1" }, values);
        // A new language and Close ask; OK reopens the menu in Spanish.
        Assert.Contains("DialogPanel/Content \"Cambiar el idioma recarga el menú. ¿Continuar?\"", output);
        Assert.Contains("ModePanel/Menu/Button/2/Text \"Ajustes\"", output);
        Assert.Contains("langauge=\"Spanish\"", run.Config);

        string again = run.Session(Menu + "show ModePanel/Info\nclick Menu/Button/2\nshow SettingsPanel\n");
        Assert.Contains("SettingsPanel/Vibrate off", again);
        Assert.Contains("SettingsPanel/Gyro off", again);
        Assert.Contains("GyroValue/Value \"1\"", again);
        Assert.Contains("Info/Name/Text \"Alice\"", again);
    }

    [Fact]
    public void BluetoothPanelConnectsAGunAndKeepsAutoConnect()
    {
        using PlayerRun run = new PlayerRun();
        // Auto-connect is on at first: the gun connects as the menu opens; turning it off is saved.
        string first = run.Session(FirstMenu + "show Menu/Button/State\nclick Menu/Button/3\nwait 1.5\nshow BlePanel\nclick BlePanel/Ble\n");
        Assert.Contains("Menu/Button/State", first);
        Assert.Contains("BlePanel/Grid/talbelio/Text \"00:1A:7D:DA:71:01\"", first);
        Assert.Contains("BlePanel/Ble on", first);
        Assert.Contains("key=\"IsAutoConnectBle\" value=\"0\"", run.Saved("PlayerPrefs.xml"));

        // Without it the menu starts unconnected; the panel lists the free gun, and selecting it connects it.
        string second = run.Session(Menu + "show ModePanel/Menu\nclick Menu/Button/3\nwait 1.5\nshow BlePanel\nclick Grid/talbelio\nwait 0.2\nshow ModePanel/Menu\n");
        string before = second.Substring(0, second.IndexOf("BlePanel/Ble off"));
        Assert.DoesNotContain("Menu/Button/State", before);
        Assert.Contains("BlePanel/Grid/talbelio/2", before);
        Assert.Contains("Menu/Button/State", second.Substring(second.IndexOf("BlePanel/Ble off")));
    }

    [Fact]
    public void CDKeyIsRefusedByTheServer()
    {
        using PlayerRun run = new PlayerRun();
        string url = (string)XElement.Load(run.ConfigPath).Element("info").Attribute("cdkeyUrl");
        StringBuilder server = new StringBuilder();
        using Process cdkey = Start(Path.Combine(AppContext.BaseDirectory, "CDKeyServer.dll"), url + "/");
        cdkey.OutputDataReceived += (s, e) => { lock (server) server.AppendLine(e.Data); };
        cdkey.BeginOutputReadLine();
        try
        {
            string output = run.Session(FirstMenu + "click Menu/Button/4\nclick CDKeyPanel/Key/Button\nshow BoxWindow(Clone)\n"
                + "type CDKeyPanel/Key/InputField ABCD-1234\nclick CDKeyPanel/Key/Button\nwait 6\nshow BoxWindow(Clone)\n", 2);
            // The empty key showed nothing and sent nothing; the other one went to the server, which refused it.
            Assert.DoesNotContain("Checking...", output.Substring(0, output.IndexOf("DialogPanel")));
            Assert.Contains("DialogPanel/Content \"Invalid CD key\"", output);
            lock (server)
            {
                Assert.Equal(1, server.ToString().Split('\n').Count(l => l.Contains("cdKey")));
                Assert.Contains("cdKey ABCD-1234: refused", server.ToString());
            }
            Assert.Contains("<isKey>false</isKey>", run.Saved("PlayerInfo.xml"));
        }
        finally
        {
            cdkey.Kill();
        }
    }

    [Fact]
    public void OnlineModeOpensTheTeamPanelAndExitQuits()
    {
        using PlayerRun run = new PlayerRun();
        // Input stays open: only the exit button ends the run.
        string output = run.Session(FirstMenu + "click Mode/2\nwait 0.2\nshow TeamPanel\nclick Search/BackOrSelect/Back\nclick Menu/Button/1\n", 50, false);
        Assert.Contains("TeamPanel/Search/Create", output);
        Assert.Contains("TeamPanel/Search/Join/InputField", output);
    }

    [Fact]
    public void TheLevelListShowsOneNodeACellAndLooksAtARow()
    {
        TestEngine.LoadBundles();
        GameObject window = FrameworkManager<ResourceManager>.Instance.Instantiate(Global.Object.UI_WIN_MAINMENU);
        GameObject scroll = window.FindChild("LevelPanel/Scroll");
        Transform content = scroll.FindChild("Content").transform;
        GameObject template = content.gameObject.FindChild("Toggle");
        template.SetActive(false);
        Func<int> shown = () => Enumerable.Range(0, content.childCount).Count(i => content.GetChild(i).gameObject.activeSelf);
        CustomScrollPanel panel = scroll.AddComponent<CustomScrollPanel>();
        panel.Init(new Vector2(200, 100), template, (i, x, y, node) => { });
        // The horizontal list of 1200 shows cells 0 to 6; looking at the first again keeps their nodes.
        panel.Reset(10, 1);
        Assert.Equal(7, shown());
        panel.LookAt(0, 0);
        Assert.Equal(7, shown());
        // Made vertical, 300 high: looking at row 5 shows it.
        scroll.GetComponent<ScrollRect>().horizontal = false;
        panel.Reset(1, 10);
        panel.LookAt(0, 5);
        Assert.NotNull(panel.GetNode(5));
        UnityEngine.Object.DestroyImmediate(window);
    }

    internal static Process Start(string dll, params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        info.ArgumentList.Add(dll);
        foreach (string arg in args)
        {
            info.ArgumentList.Add(arg);
        }
        return Process.Start(info);
    }

    // A copy of the shipped data and a persistent folder of its own, for one or more runs of the player.
    internal sealed class PlayerRun : IDisposable
    {
        readonly string m_Root = Path.Combine(Path.GetTempPath(), "fps-player-" + Guid.NewGuid().ToString("N"));
        readonly string[] m_Options;

        // options: more player options for every run, e.g. "--platform", "Android".
        public PlayerRun(params string[] options)
        {
            m_Options = options;
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(AppContext.BaseDirectory, file);
                if (rel.StartsWith("Assets") || rel.StartsWith("AssetBundles"))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(m_Root, rel)));
                    File.Copy(file, Path.Combine(m_Root, rel));
                }
            }
        }

        public string Root { get { return m_Root; } }
        public string Data { get { return Path.Combine(m_Root, "Data"); } }
        public string ConfigPath { get { return Path.Combine(m_Root, "Assets", "StreamingAssets", "AppConfig.xml"); } }
        public string Config { get { return File.ReadAllText(ConfigPath); } }

        public string Saved(string file)
        {
            return File.ReadAllText(Path.Combine(Data, file));
        }

        // One run: the commands, then the end of input (unless endInput is false); what it printed.
        public string Session(string commands, double speed = 50, bool endInput = true)
        {
            using Process player = Start(Path.Combine(AppContext.BaseDirectory, "Player.dll"), new[] { "--root", m_Root, "--data", Data, "--speed", speed.ToString(CultureInfo.InvariantCulture) }.Concat(m_Options).ToArray());
            var output = player.StandardOutput.ReadToEndAsync();
            player.StandardInput.Write(commands);
            player.StandardInput.Flush();
            if (endInput)
            {
                player.StandardInput.Close();
            }
            bool exited = player.WaitForExit(60000);
            if (!exited)
            {
                player.Kill();
            }
            Assert.True(exited, "the player did not end");
            return output.Result;
        }

        public void Dispose()
        {
            Directory.Delete(m_Root, true);
        }
    }
}
