using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// LAN play, each player a process of its own as the README starts it, inside two network
/// namespaces that the test makes and joins by a veth pair: 10.77.0.1 in the first, 10.77.0.2 in
/// the second, which the players take for their LAN addresses. Nothing leaves them. Needs root.
/// </summary>
public class LanTests
{
    const string TeamPanel = PlayerTests.FirstMenu + "click Mode/2\nwait 0.2\n";
    const string Units = "show @SceneRoot/@Monster";
    // One pull of the trigger of the Bluetooth gun.
    const string Shot = "ble key 1\nble key 2\nwait 0.5\n";

    [Fact]
    public void TheLobbyListsBothPlayersMovesThemBetweenTeamsAndQuits()
    {
        using Lan lan = new Lan();
        using Player alice = lan.Start(0, "Alice"), bob = lan.Start(1, "Bob");
        alice.Send(TeamPanel + "click Search/Create");
        string room = alice.Until("show TeamPanel", "Grid1/1 \"Alice\"");
        Assert.Contains("Detail/IP \"10.77.0.1\"", room);
        Assert.Contains("QuitOrStart/Start", room);

        // Three parts are no IP: the search view stays as it was.
        bob.Send(TeamPanel + "type Join/InputField 10.77.0\nclick Join/Button");
        string search = bob.Until("show TeamPanel", "input=\"10.77.0\"");
        Assert.DoesNotContain("TeamPanel/Room", search);
        Assert.Contains("Search/Alert \"\"", search);

        bob.Send("type Join/InputField 10.77.0.1\nclick Join/Button");
        room = bob.Until("show TeamPanel", "Grid2/1 \"Bob\"");
        Assert.Contains("Grid1/1 \"Alice\"", room);
        Assert.Contains("Detail/IP \"10.77.0.1\"", room);
        Assert.DoesNotContain("QuitOrStart/Start", room);
        Assert.Contains("Grid1/1 \"Alice\"", alice.Until("show TeamPanel", "Grid2/1 \"Bob\""));

        bob.Send("click Room/Team1");
        Assert.Contains("Grid2/1 \"\"", alice.Until("show TeamPanel", "Grid1/2 \"Bob\""));
        bob.Send("click Room/Team2");
        Assert.Contains("Grid1/2 \"\"", bob.Until("show TeamPanel", "Grid2/1 \"Bob\""));

        // A member's quit leaves the room to the others; the host's closes it for everyone.
        bob.Send("click QuitOrStart/Quit");
        bob.Until("show TeamPanel", "Search/Create");
        alice.Until("show TeamPanel", "Grid2/1 \"\"");
        bob.Send("click Join/Button");
        alice.Until("show TeamPanel", "Grid2/1 \"Bob\"");
        alice.Send("click QuitOrStart/Quit");
        alice.Until("show TeamPanel", "Search/Create");
        Assert.DoesNotContain("TeamPanel/Room", bob.Until("show TeamPanel", "Search/Create"));
    }

    [Fact]
    public void StartLoadsTheHostsMapAndRoundsWithEachPlayerAtASpawnPointOfHisTeam()
    {
        using Lan lan = new Lan();
        using Player alice = lan.Start(0, "Alice"), bob = lan.Start(1, "Bob");
        Room(alice, bob);
        alice.Send("pick Detail/Dropdown 0\npick Detail/Dropdown2 1");
        Assert.Contains("Dropdown value=0 \"Team deathmatch\"", alice.Until("show Room/Detail", "Dropdown2 value=1 \"5 rounds\""));
        alice.Send("click QuitOrStart/Start");
        foreach (Player player in new[] { alice, bob })
        {
            // Team 1's first spawn point is at z 10, team 2's at 0; the camera is the own player's.
            string units = player.Until(Units, "Bob hp=");
            Assert.Contains("@Monster/Alice hp=100 at (0.0, 0.0, 10.0)", units);
            Assert.Contains("@Monster/Bob hp=100 at (0.0, 0.0, 0.0)", units);
            Assert.Contains((player == alice ? "Alice" : "Bob") + "/Node/FirstPerson/@MainCamera", units);
            Assert.Contains("Team/Count \"1/5\"", player.Until("show", "Team/Count "));
        }
        // Three taps in three frames fire one pull: a pistol shot or a rifle's burst of three.
        bob.Send("click Button/Bullet\nclick Button/Bullet\nclick Button/Bullet\nwait 0.5");
        Assert.Matches("Bullet/Text \"(11|27)\"", bob.Until("show Button/Bullet/Text", "Bullet/Text \""));
    }

    [Fact]
    public void ShotsHitsAndKillsReachEveryPlayerAndTheDeadFollowATeammate()
    {
        using Lan lan = new Lan();
        using Player alice = lan.Start(0, "Alice"), bob = lan.Start(1, "Bob"), carol = lan.Start(0, "Carol");
        Player[] all = { alice, bob, carol };
        // Alice and Carol (team 1) stand in a row in front of Bob (team 2).
        Room(alice, bob, carol);
        alice.Send("click QuitOrStart/Start");
        foreach (Player player in all)
        {
            Assert.Contains("Carol hp=100 at (0.0, 0.0, 14.0)", player.Until(Units, "Carol hp="));
        }

        // Bob's shot is played out by the host's game, which counts the hit for everyone.
        bob.Send(Shot);
        Regex hit = new Regex(@"Alice hp=\d\d? ");
        foreach (Player player in all)
        {
            player.Until(Units, (output) => hit.IsMatch(output));
        }
        alice.Until("show PlayerInfoPanel", (output) => Regex.IsMatch(output, "Hp/Text \"[0-9][0-9]?/100\""));

        // Alice dies: her view follows Carol, and the HUD shows both teams.
        bob.Until(Shot + Units, "Alice hp=0 ");
        alice.Until(Units, "Carol/Node/ThirdPerson/@MainCamera");
        foreach (Player player in all)
        {
            string hud = player.Until(Units + "\nshow Statistics", "Alice hp=0 ");
            Assert.Contains("Team/Count \"1/3\"", hud);
            Assert.Contains("Team/Team1/2", hud);
            Assert.Contains("Team/Team2/1", hud);
        }

        // Carol's death ends the round for team 2, and the next one starts.
        bob.Until(Shot + "show Statistics", "Team/Count \"2/3\"");
        foreach (Player player in all)
        {
            Assert.Contains("Team/Count2 \"1\"", player.Until("show Statistics", "Team/Count \"2/3\""));
        }
    }

    [Fact]
    public void TheLastRoundShowsTheResultAndTheMenuClosesTheNetwork()
    {
        using Lan lan = new Lan();
        using Player alice = lan.Start(0, "Alice"), bob = lan.Start(1, "Bob");
        Room(alice, bob);
        alice.Send("click QuitOrStart/Start");
        bob.Until(Units, "Alice hp=100");
        // Three rounds, each ended by Bob's shots at Alice.
        bob.Until(Shot + "show PvpResultPanel/Member/2", "Member/2/Name");
        foreach (Player player in new[] { alice, bob })
        {
            string result = player.Until("show PvpResultPanel/Member", "Member/2/Score");
            Assert.Contains("Member/1/Name \"Alice\"", result);
            Assert.Contains("Member/1/Count \"0/3\"", result);
            Assert.Contains("Member/1/Score \"0\"", result);
            Assert.Contains("Member/2/Name \"Bob\"", result);
            Assert.Contains("Member/2/Count \"3/0\"", result);
            Assert.Contains("Member/2/Score \"300\"", result);
        }

        // Back in the menu the host's server is gone: joining it fails.
        alice.Send("click PvpResultPanel/Menu/4");
        alice.Until("show", "ModePanel/Menu");
        bob.Send("click PvpResultPanel/Menu/4\nwait 2\nclick Mode/2\nwait 0.2\ntype Join/InputField 10.77.0.1\nclick Join/Button");
        bob.Until("show TeamPanel", "Search/Alert \"Error\"");
    }

    [Fact]
    public void ThePacketScreenGetsEveryChatBackWholeAndStopClosesBoth()
    {
        using Lan lan = new Lan();
        using Player screen = lan.Start(0, "Player", "--behaviour", "Test");
        Func<int> chats = () => screen.Output.Split('\n').Count((line) => line == "(111)自行车 v 巴拿马[aaaaaaaa]");
        screen.Until("show", "GUI [0.5+1.5段包]");
        screen.Send("press Start Server&Client\nwait 0.5");
        // Whole, halves, two joined, the length cut, one and a half then a half, a half then one and a half.
        string[] buttons = { "1.0完整", "0.5+0.5段包", "2.0粘包", "0.1+0.9段包", "1.5+0.5段包", "0.5+1.5段包" };
        int[] total = { 1, 2, 4, 5, 7, 9 };
        for (int i = 0; i < buttons.Length; i++)
        {
            screen.Send("press " + buttons[i]);
            screen.Until("wait 0.1", (output) => chats() >= total[i]);
        }
        // Stopped, the screen sends nothing, and its server takes no client.
        screen.Send("press Stop Server&Client\nwait 0.2\npress 1.0完整\ntype {0} 10.77.0.1\npress Client");
        screen.Until("wait 0.5", (output) => screen.Output.Contains("Connection refused"));
        Assert.Equal(9, chats());
    }

    // The host opens a room and the others join it by the host's IP, one after the other.
    static void Room(Player host, params Player[] guests)
    {
        host.Send(TeamPanel + "click Search/Create");
        host.Until("show TeamPanel", "Grid1/1");
        foreach (Player guest in guests)
        {
            guest.Send(TeamPanel + "type Join/InputField 10.77.0.1\nclick Join/Button");
            guest.Until("show TeamPanel", "Room/Detail/IP");
        }
    }

    // Two network namespaces joined by a veth pair, with 10.77.0.1 and 10.77.0.2.
    sealed class Lan : IDisposable
    {
        static int s_Count;
        readonly string[] m_Names;

        public Lan()
        {
            int n = Interlocked.Increment(ref s_Count);
            m_Names = new[] { "fps" + Environment.ProcessId + "a" + n, "fps" + Environment.ProcessId + "b" + n };
            try
            {
                Ip("netns add " + m_Names[0]);
                Ip("netns add " + m_Names[1]);
                Ip("-n " + m_Names[0] + " link add veth0 type veth peer name veth1 netns " + m_Names[1]);
                for (int i = 0; i < 2; i++)
                {
                    Ip("-n " + m_Names[i] + " addr add 10.77.0." + (i + 1) + "/24 dev veth" + i);
                    Ip("-n " + m_Names[i] + " link set lo up");
                    Ip("-n " + m_Names[i] + " link set veth" + i + " up");
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public Player Start(int ns, string name, params string[] options)
        {
            return new Player(m_Names[ns], name, options);
        }

        static int Ip(string args, bool check = true)
        {
            using Process ip = Process.Start(new ProcessStartInfo("ip", args) { RedirectStandardError = true });
            string error = ip.StandardError.ReadToEnd();
            ip.WaitForExit();
            Assert.False(check && ip.ExitCode != 0, "ip " + args + ": " + error + " (the LAN tests make network namespaces, as root)");
            return ip.ExitCode;
        }

        public void Dispose()
        {
            foreach (string name in m_Names)
            {
                Ip("netns del " + name, false);
            }
        }
    }

    // One player in a namespace: its own data, a saved player of that name who has the CD key, and
    // what it printed so far.
    sealed class Player : IDisposable
    {
        readonly PlayerTests.PlayerRun m_Run = new PlayerTests.PlayerRun();
        readonly Process m_Process;
        readonly StringBuilder m_Output = new StringBuilder();

        public Player(string netns, string name, string[] options)
        {
            Directory.CreateDirectory(m_Run.Data);
            File.WriteAllText(Path.Combine(m_Run.Data, "PlayerInfo.xml"), "<data id=\"1\" name=\"" + name + "\"><playNumber>1</playNumber><isKey>true</isKey></data>");
            ProcessStartInfo info = new ProcessStartInfo("ip") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string arg in new[] { "netns", "exec", netns, "dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--root", m_Run.Root, "--data", m_Run.Data, "--speed", "4" }.Concat(options))
            {
                info.ArgumentList.Add(arg);
            }
            m_Process = Process.Start(info);
            m_Process.OutputDataReceived += (s, e) => { lock (m_Output) m_Output.AppendLine(e.Data); };
            m_Process.BeginOutputReadLine();
        }

        public string Output
        {
            get { lock (m_Output) return m_Output.ToString(); }
        }

        public void Send(string commands)
        {
            m_Process.StandardInput.WriteLine(commands);
            m_Process.StandardInput.Flush();
        }

        // Sends the commands again and again, each time until the player has done them, until what
        // they print (with what came meanwhile) is done; that print.
        public string Until(string commands, Func<string, bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            string output = "";
            for (int n = 0; DateTime.Now < end; n++)
            {
                int mark = Output.Length;
                // Commands run in order: the answer to a show of no object comes after their prints.
                Send(commands + "\nshow #" + n);
                Thread.Sleep(200);
                while (!(output = Output.Substring(mark)).Contains("no object #" + n + Environment.NewLine) && DateTime.Now < end)
                {
                    Thread.Sleep(50);
                }
                if (done(output))
                {
                    return output;
                }
            }
            Assert.Fail("not done after " + commands + "; last printed:\n" + output);
            return null;
        }

        public string Until(string commands, string expected)
        {
            return Until(commands, (output) => output.Contains(expected));
        }

        public void Dispose()
        {
            m_Process.Kill(true);
            m_Process.WaitForExit();
            m_Process.Dispose();
            m_Run.Dispose();
        }
    }

    [Fact]
    public void TheHostsGameEndingSendsTheOthersBackToTheSearch()
    {
        using Lan lan = new Lan();
        using Player alice = lan.Start(0, "Alice"), bob = lan.Start(1, "Bob");
        Room(alice, bob);
        // The host's game ends without a quit from the room: the connection drops.
        alice.Send("quit");
        Assert.DoesNotContain("TeamPanel/Room", bob.Until("show TeamPanel", "Search/Alert \"Error\""));
    }
}
