/*
 * Drives scene changes in two halves. LoadScene records the requested paths, sets the loading
 * flag, calls WorldManager's before-hook and has BundleManager load. OnSceneLoaded, which
 * SceneRoot.Start calls, binds the new scene's named objects to fields. It then runs
 * WorldManager's after-hook, initialises WindowManager and SoundManager, notifies CustomFramework
 * and clears the flag, so loads cannot overlap in between.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景管理器。
/// </summary>
public class SceneManager : FrameworkManager<SceneManager>
{
    public GameObject loadingPanel;
    public GameObject progressPanel;
    public GameObject maskPanel;
    public List<string> sceneList = new List<string>();
    public GameObject uiRoot;
    public Camera uiCamera;
    public GameObject uiAnchor;
    public GameObject sceneRoot;
    public GameObject mainPlayerRoot;
    public GameObject npcRoot;
    public GameObject aiRoot;
    public GameObject triggerRoot;
    public GameObject weaponRoot;
    public GameObject effectRoot;
    public GameObject monsterRoot;
    public GameObject bossRoot;
    public GameObject lightRoot;
    public GameObject netPlayerRoot;
    public GameObject environmentRoot;
    public GameObject cacheRoot;

    public Camera sceneCamera;
    public Camera environmentCamera;

    /// <summary>
    /// Set on each accepted load and read only inside LoadScene.
    /// </summary>
    private bool m_isShowLoading = false;
    private bool m_isLoading = false;

    /// <summary>
    /// Writable, so callers can reset the guard themselves; inside this class, only OnSceneLoaded
    /// clears it.
    /// </summary>
    public bool IsLoading
    {
        get
        {
            return m_isLoading;
        }
        set
        {
            m_isLoading = value;
        }
    }

    public void Shutdown()
    {

    }

    public void LoadScene(string path, string[] pathes = null, bool isShowLoading = true )
    {
        // A call made while a load is running is dropped entirely, including its paths and
        // isShowLoading.
        if(m_isLoading)
        {
            return;
        }
        m_isLoading = true;

        // The main path comes first, then any extras: LoadScene("A", {"B","C"}) leaves [A, B, C].
        sceneList.Clear();
        sceneList.Add(path);
        if (pathes != null)
        {
            foreach (string extraPath in pathes)
            {
                sceneList.Add(extraPath);
            }
        }

        // The WorldManager hook runs before BundleManager is asked to load.
        FrameworkManager<WorldManager>.Instance.OnSceneLoadBefore();
        FrameworkManager<BundleManager>.Instance.LoadScene(path, pathes);
        m_isShowLoading = isShowLoading;

        if (m_isShowLoading)
        {
            Singleton<CustomFramework>.Instance.SceneManagerLoadScene();
        }
    }

    /// <summary>
    /// Goes straight to BundleManager, bypassing the loading guard and sceneList.
    /// </summary>
    public void AddScene(string path)
    {
        FrameworkManager<BundleManager>.Instance.AddScene(path);
    }

    //场景加载成功后自动调用
    public void OnSceneLoaded()
    {
        // Each field is looked up only when null. Destroyed Unity objects compare equal to null,
        // so references left over from a previous scene are found again.
        if (sceneRoot == null)
        {
            // The scene needs an active "@SceneRoot". The lookups below dereference it and the
            // Transform.Find results without checks, so a missing child throws
            // NullReferenceException.
            sceneRoot = GameObject.Find("@SceneRoot");
        }
        if (mainPlayerRoot == null)
        {
            mainPlayerRoot = GameObject.Find("@MainPlayer");
        }

        // uiCamera and uiAnchor are refreshed only together with uiRoot.
        if (uiRoot == null)
        {
            uiRoot = sceneRoot.transform.Find("@Canvas").gameObject;
            uiCamera = uiRoot.transform.Find("Camera").gameObject.GetComponent<Camera>();
            uiAnchor = uiRoot.transform.Find("Anchor").gameObject;
        }
        if (sceneCamera == null)
        {
            sceneCamera = sceneRoot.transform.Find("@MainCamera").gameObject.GetComponent<Camera>();
        }

        if (npcRoot == null)
        {
            npcRoot = sceneRoot.transform.Find("@Npc").gameObject;
        }
        if (aiRoot == null)
        {
            aiRoot = sceneRoot.transform.Find("@Ai").gameObject;
        }
        if (triggerRoot == null)
        {
            triggerRoot = sceneRoot.transform.Find("@Trigger").gameObject;
        }
        if (weaponRoot == null)
        {
            weaponRoot = sceneRoot.transform.Find("@Weapon").gameObject;
        }
        if (effectRoot == null)
        {
            effectRoot = sceneRoot.transform.Find("@Effect").gameObject;
        }
        if (monsterRoot == null)
        {
            monsterRoot = sceneRoot.transform.Find("@Monster").gameObject;
        }
        if (bossRoot == null)
        {
            bossRoot = sceneRoot.transform.Find("@Boss").gameObject;
        }
        if (lightRoot == null)
        {
            lightRoot = sceneRoot.transform.Find("@Light").gameObject;
        }

        // The environment camera is optional: with no "Camera" child, environmentCamera keeps its
        // previous value.
        if (environmentRoot == null)
        {
            environmentRoot = sceneRoot.transform.Find("@Environment").gameObject;
            Transform env_camera = environmentRoot.transform.Find("Camera");
            if (env_camera != null)
            {
                environmentCamera = env_camera.gameObject.GetComponent<Camera>();
            }
        }
      
        if (cacheRoot == null)
        {
            cacheRoot = sceneRoot.transform.Find("@Cache").gameObject;
        }

        // The order matters: the world hook runs first, then window and sound setup, then
        // CustomFramework, and only then does loading end.
        FrameworkManager<WorldManager>.Instance.OnSceneLoadAfter();

        FrameworkManager<WindowManager>.Instance.Init();
        FrameworkManager<SoundManager>.Instance.Init();

        Singleton<CustomFramework>.Instance.SceneManagerOnSceneLoaded();

        m_isLoading = false;
    }

    private void Update()
    {
    }
}
