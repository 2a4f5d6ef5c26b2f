/*
 * Supplies the game-specific hooks that the generic managers call: it registers window prefabs and
 * sound asset lists, drives the loading window around scene loads, and starts the first scene
 * after launch. When a load begins, the loading window is shown. When a scene finishes loading,
 * the scene manager's scene list and the active scene name pick which main window to open, and
 * then the loading indicator is hidden. At launch, if no language has been chosen, the flow stops
 * at the launcher's language panel instead of loading the CG scene.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomFramework : Singleton<CustomFramework>
{
    public void ResourceManagerInstantiate(GameObject go) { CommonData.FormatText(go); }

    // SceneManager -------------------------------------------------->
    public void SceneManagerLoadScene()
    {
        // Opening the window shows it; if it is already open, only its loading indicator is
        // switched on.
        if (!FrameworkManager<WindowManager>.Instance.IsOpen<LoadingWindow>())
        {
            FrameworkManager<WindowManager>.Instance.Open<LoadingWindow>();
        }
        else
        {
            BaseWindow<LoadingWindow>.Instance.ShowLoading(true);
        }
    }

    // 场景加载完成
    public void SceneManagerOnSceneLoaded()
    {
        var sceneList = FrameworkManager<SceneManager>.Instance.sceneList;
        var currScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        // Each test matches either a path in the scene list or the active scene's name inside the
        // path constant, e.g. the name "$CG" is found in "Scenes/$CG.unity". The first match wins,
        // so CG is checked before main menu and FPS.
        if (sceneList.Contains(Global.Scene.SCENE_CG) || Global.Scene.SCENE_CG.Contains(currScene.name))
        {
            FrameworkManager<WindowManager>.Instance.Open<CGWindow>();
        }
        else if (sceneList.Contains(Global.Scene.SCENE_MAINMENU) || Global.Scene.SCENE_MAINMENU.Contains(currScene.name))
        {
            FrameworkManager<WindowManager>.Instance.Open<MainMenuWindow>();
        }
        else if (sceneList.Contains(Global.Scene.SCENE_FPS) || Global.Scene.SCENE_FPS.Contains(currScene.name))
        {
            FrameworkManager<WindowManager>.Instance.Open<FPSWindow>();
        }

        // Opened here if needed so that the loading window exists before its indicator is turned
        // off.
        if (!FrameworkManager<WindowManager>.Instance.IsOpen<LoadingWindow>())
        {
            FrameworkManager<WindowManager>.Instance.Open<LoadingWindow>();
        }
        BaseWindow<LoadingWindow>.Instance.ShowLoading(false);
    }

    // WindowManager -------------------------------------------------->

    public void WindowManagerInit(ref Dictionary<System.Type, WindowManager.WindowInfo> dic)
    {
        // Dictionary.Add throws on a repeated key, so this must run only once per dictionary.
        dic.Add(typeof(CGWindow), new WindowManager.WindowInfo(Global.Object.UI_WIN_CG, WindowManager.WindowNodeType.Anchor));
        dic.Add(typeof(LoadingWindow), new WindowManager.WindowInfo(Global.Object.UI_WIN_LOADING, WindowManager.WindowNodeType.None));
        dic.Add(typeof(MainMenuWindow), new WindowManager.WindowInfo(Global.Object.UI_WIN_MAINMENU, WindowManager.WindowNodeType.Anchor));
        dic.Add(typeof(FPSWindow), new WindowManager.WindowInfo(Global.Object.UI_WIN_FPS, WindowManager.WindowNodeType.Anchor));
        dic.Add(typeof(StoryWindow), new WindowManager.WindowInfo(Global.Object.UI_WIN_STORY, WindowManager.WindowNodeType.Anchor));
        dic.Add(typeof(BoxWindow), new WindowManager.WindowInfo(Global.Object.UI_WIN_BOX, WindowManager.WindowNodeType.Anchor));
    }


    // SoundManager -------------------------------------------------->

    public void SoundManagerInit(ref List<string> list)
    {
        list.Add(Global.Object.ASSETLIST_GUN);
        list.Add(Global.Object.ASSETLIST_BGM);
    }


    // GameLauncher  -------------------------------------------------->
    public void GameLauncherUpdateProcess(GameObject go)
    {
        GameObject shaderList = FrameworkManager<ResourceManager>.Instance.Instantiate(Global.Object.OTHER_SHADERSLIST);
        shaderList.AddComponent<DontDestroy>();

        // 语言为空，弹出语言界面
        if (BundleManager.GetAppConfig(true, false).info.langauge == (BaseData.LanguageType.None.ToString()))
        {
            GameLauncherWindow gameLauncherWindow = go.GetComponent<GameLauncherWindow>();
            gameLauncherWindow.language.SetActive(true);
        }
        else
        {
            BaseData.language = BaseData.GetGameLanguage();

            FrameworkManager<SceneManager>.Instance.IsLoading = false;
            FrameworkManager<SceneManager>.Instance.LoadScene(Global.Scene.SCENE_CG, null, true);
        }
    }
}
