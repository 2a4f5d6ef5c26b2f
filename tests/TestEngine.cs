using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the engine stand-in once per test run: data from the test output, a fresh persistent folder.
/// </summary>
static class TestEngine
{
    public static readonly string PersistentPath = Path.Combine(Path.GetTempPath(), "fps-tests-" + Guid.NewGuid().ToString("N"));
    static bool s_BundlesReady;

    static TestEngine()
    {
        Directory.CreateDirectory(PersistentPath);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(PersistentPath, true);
        Engine.Boot(Path.Combine(AppContext.BaseDirectory, "Assets"), PersistentPath, RuntimePlatform.LinuxPlayer);
    }

    public static void Frames(float seconds)
    {
        for (int i = 0; i < Math.Ceiling(seconds * 60); i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The game's own startup of the asset bundles, run until BundleManager is done.
    /// </summary>
    public static void LoadBundles()
    {
        if (s_BundlesReady)
        {
            return;
        }
        BundleManager bundle = FrameworkManager<BundleManager>.Instance;
        bundle.StartUpdateAllBundles();
        for (int i = 0; i < 600 && bundle.Updating; i++)
        {
            Engine.Frame();
        }
        Assert.False(bundle.Updating);
        Assert.Equal(BundleManager.UpdateResultType.Successful, bundle.UpdateResult);
        s_BundlesReady = true;
    }
}
