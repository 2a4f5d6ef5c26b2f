using UnityEngine;
using System.Collections;

/// <summary>
/// 启动：更新资源包，完成后交给CustomFramework（与GameLauncherWindow挂在同一物体上）
/// </summary>
public class GameLauncher : MonoBehaviour
{
    private IEnumerator Start()
    {
        BundleManager bundleManager = FrameworkManager<BundleManager>.Instance;
        bundleManager.StartUpdateAllBundles();

        // A failed update stops its coroutine and clears Updating; the result tells it from success.
        while (bundleManager.Updating && bundleManager.UpdateResult != BundleManager.UpdateResultType.Failed)
        {
            yield return null;
        }

        if (bundleManager.UpdateResult == BundleManager.UpdateResultType.Failed)
        {
            Debug.Log(bundleManager.Log);
            yield break;
        }

        Singleton<CustomFramework>.Instance.GameLauncherUpdateProcess(gameObject);
    }
}
