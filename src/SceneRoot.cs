/*
 * On Start, it calls BundleManager.UnloadAllAssetBundle(false), forces a garbage collection, then
 * tells SceneManager the scene has loaded.
 */
using UnityEngine;

public class SceneRoot : MonoBehaviour {
    private void Start()
    {
        FrameworkManager<BundleManager>.Instance.UnloadAllAssetBundle(false);
        System.GC.Collect();

        FrameworkManager<SceneManager>.Instance.OnSceneLoaded();
    }

    private void Update()
    {
    }
}
