using System.Linq;
using Xunit;
using PlayerRun = PlayerTests.PlayerRun;

/// <summary>
/// The debug screens whose scenes are not shipped, each started as a scene's only content and pressed by label.
/// </summary>
public class DebugScreenTests
{
    [Fact]
    public void TestDBLogsAddsAndRemovesItsTimerClearsListenersAndTriggers()
    {
        using PlayerRun run = new PlayerRun("--behaviour", "TestDB");
        string output = run.Session("wait 0.1\nshow\npress Add\nwait 10.5\npress Add\npress Remove\nwait 11\npress All\npress Trigger\nwait 0.1\n");
        string[] lines = output.Split('\n');
        Assert.Contains("123,123,123", lines);
        Assert.Equal(new[] { "GUI [Add]", "GUI [Remove]", "GUI [All]", "GUI [Trigger]" }, lines.Where(l => l.StartsWith("GUI")));
        // The first timer fired after 10 s; the second was removed before.
        Assert.Single(lines, "1");
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void SampleInfoShowsItsLabelsAndItsLinkOpensThePage()
    {
        using PlayerRun run = new PlayerRun("--behaviour", "SampleInfo");
        string[] shown = run.Session("wait 0.1\nshow\n").Split('\n').Where(l => l.StartsWith("GUI")).ToArray();
        Assert.Equal(3, shown.Length);
        Assert.Contains("can spin, shake, punch, move", shown[0]);
        Assert.EndsWith("examples visit:", shown[1]);
        string link = shown[2].Substring("GUI [".Length).TrimEnd(']');
        Assert.StartsWith("http://", link);
        Assert.Contains("OpenURL " + link, run.Session("wait 0.1\npress " + link + "\nwait 0.1\n"));
    }
}
