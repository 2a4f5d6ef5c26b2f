using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Xunit;
using PlayerRun = PlayerTests.PlayerRun;

/// <summary>
/// The resource update of a phone build (BundleManager's Local mode), through the player started as Android: the
/// editor build's stand-in packs the resources into the streaming assets and into a resource folder at assetsUrl.
/// </summary>
public class UpdateTests
{
    const string Launcher = "wait 6\nshow GameLauncher\n";

    // Packs the streaming assets (if streaming) and the resource folder, and sets isLogic and isUpdate.
    static string Prepare(PlayerRun run, bool logic, bool update, bool streaming = true)
    {
        string server = Path.Combine(run.Root, "Server");
        if (streaming)
        {
            Pack(run.Root);
        }
        Pack(run.Root, Path.Combine(server, "1", "LinuxPlayer", "1"));
        XElement config = XElement.Load(run.ConfigPath);
        config.Element("info").SetAttributeValue("assetsUrl", "file://" + server);
        config.Element("info").SetAttributeValue("isLogic", logic ? "true" : "false");
        config.Element("info").SetAttributeValue("isUpdate", update ? "true" : "false");
        config.Save(run.ConfigPath);
        return Path.Combine(server, "1", "LinuxPlayer", "1");
    }

    static void Pack(params string[] args)
    {
        using Process pack = PlayerTests.Start(Path.Combine(AppContext.BaseDirectory, "BundleBuild.dll"), args);
        pack.StandardOutput.ReadToEnd();
        pack.WaitForExit();
        Assert.Equal(0, pack.ExitCode);
    }

    [Fact]
    public void FirstStartUnpacksAndLaterStartsFetchOnlyWhatIsStale()
    {
        using PlayerRun run = new PlayerRun("--platform", "Android");
        string server = Prepare(run, false, true);
        // The first start unpacks the streaming assets, checks them by CRC and goes on to the picker.
        Assert.Contains("GameLauncher/Language/Dropdown", run.Session(Launcher));
        Assert.True(File.Exists(Path.Combine(run.Data, "0", "prefabs", "ui")));

        // Without the streaming assets, a damaged bundle and a missing one come from the resource folder.
        Directory.Delete(Path.Combine(run.Root, "Assets", "StreamingAssets", "AssetBundles"), true);
        File.WriteAllText(Path.Combine(run.Data, "0", "prefabs", "ui"), "");
        File.Delete(Path.Combine(run.Data, "0", "_db", "csv"));
        string second = run.Session("wait 6\npick Language/Dropdown 1\nclick Language/Ok\nwait 1\nshow\n");
        Assert.Contains("CGWindow(Clone)/CGPanel/Tips \"Tap to continue\"", second);

        // With nothing stale, nothing is fetched: the resource folder is gone.
        Directory.Delete(server, true);
        Assert.Contains("CGWindow(Clone)/CGPanel/Tips \"Tap to continue\"", run.Session("wait 6\nshow\n"));
    }

    [Fact]
    public void IsLogicFetchesEverythingAndNoUpdateNeverAsks()
    {
        // A logic package unpacks nothing: all comes from the resource folder.
        using PlayerRun logic = new PlayerRun("--platform", "Android");
        Prepare(logic, true, false, false);
        Assert.Contains("GameLauncher/Language/Dropdown", logic.Session(Launcher));

        // Without isUpdate the streaming assets are unpacked and the resource folder is never asked.
        using PlayerRun local = new PlayerRun("--platform", "Android");
        Directory.Delete(Prepare(local, false, false), true);
        Assert.Contains("GameLauncher/Language/Dropdown", local.Session(Launcher));
    }

    [Fact]
    public void AMissingFileOrABadNameStopsTheUpdate()
    {
        using PlayerRun run = new PlayerRun("--platform", "Android");
        string server = Prepare(run, true, false, false);
        // The bundle file is missing (its manifest is there): error 104, and no launcher.
        foreach (string file in Directory.GetFiles(Path.Combine(server, "prefabs"), "ui*"))
        {
            if (!file.Contains(".manifest"))
            {
                File.Delete(file);
            }
        }
        string missing = run.Session(Launcher);
        Assert.Contains("Check AppConfig Error 104", missing);
        Assert.DoesNotContain("Language/Dropdown", missing);

        // A bundle name that leaves the local folder is refused before anything is written.
        Directory.Delete(run.Data, true);
        string info = Path.Combine(run.Root, "BundleInfo.xml");
        File.WriteAllText(info, "<data><item index=\"0\" name=\"../x\" version=\"1\" crc=\"1\" /></data>");
        Utils.CompressFileLZMA(info, Path.Combine(server, "BundleInfo.xml1"));
        Assert.Contains("Check AppConfig Error Invalid bundle name ../x", run.Session(Launcher));
        Assert.False(File.Exists(Path.Combine(run.Data, "x.manifest")));
    }

    [Fact]
    public void AFailedUpdateEndsSoThatALaterOneRuns()
    {
        // The editor-path update of the test process, without the manifest bundle: error 105.
        TestEngine.Frames(0.1f);
        BundleManager bundle = FrameworkManager<BundleManager>.Instance;
        string manifest = Path.Combine(AppContext.BaseDirectory, "AssetBundles", "LinuxPlayer", "LinuxPlayer");
        Directory.Move(manifest, manifest + ".away");
        try
        {
            bundle.StartUpdateAllBundles();
            for (int i = 0; i < 300 && bundle.Updating; i++)
            {
                TestEngine.Frames(0.02f);
            }
        }
        finally
        {
            Directory.Move(manifest + ".away", manifest);
        }
        Assert.False(bundle.Updating);
        Assert.Equal(BundleManager.UpdateResultType.Failed, bundle.UpdateResult);

        bundle.StartUpdateAllBundles();
        for (int i = 0; i < 300 && bundle.Updating; i++)
        {
            TestEngine.Frames(0.02f);
        }
        Assert.Equal(BundleManager.UpdateResultType.Successful, bundle.UpdateResult);
    }
}
