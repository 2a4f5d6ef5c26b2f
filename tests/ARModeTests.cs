/*
 * Covers the AR mode in two ways. The first test drives a scripted player session that picks
 * Mode/4, starts it and checks that map 41 loads, a camera quad shows a playing webcam and the
 * main camera clears only depth. The second test instantiates the local camera prefab directly and
 * checks that its WebCamTexture stops when the object goes.
 */
using UnityEngine;
using Xunit;
using PlayerRun = PlayerTests.PlayerRun;

/// <summary>
/// The AR mode: a map whose modeType is AR shows the camera image behind the scene.
/// </summary>
public class ARModeTests
{
    [Fact]
    public void AnARMapPutsTheCameraImageBehindTheScene()
    {
        using PlayerRun run = new PlayerRun();
        string output = run.Session(PlayerTests.FirstMenu + "show Mode/4\nclick Mode/4\nwait 0.2\nclick BackOrSelect/Start\nwait 3\nshow MapManager\nshow @MainCamera\n");
        Assert.Contains("Mode/4/Text \"AR mode\"", output);
        Assert.Contains("Map:41", output);
        Assert.Contains("MapManager/LocalCamera(Clone)/Quad webcam=Camera playing", output);
        Assert.Matches("/@MainCamera .*clear=Depth", output);
    }

    [Fact]
    public void TheCameraStopsWhenItsObjectIsDestroyed()
    {
        TestEngine.LoadBundles();
        GameObject camera = FrameworkManager<ResourceManager>.Instance.Instantiate(Global.Object.FPS_LOCAL_CAMERA);
        TestEngine.Frames(0.1f);
        WebCamTexture webcam = (WebCamTexture)camera.GetComponent<LocalCamera>().meshRenderer.material.mainTexture;
        Assert.True(webcam.isPlaying);
        // DestroyImmediate removes the object at once, so the webcam's state can be checked
        // without running another frame.
        Object.DestroyImmediate(camera);
        Assert.False(webcam.isPlaying);
    }
}
