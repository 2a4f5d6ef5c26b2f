/*
 * Logo splash: on start it sets the play number to 1, waits three seconds of scaled time and then
 * loads the launcher scene.
 */
using UnityEngine;
using System.Collections;

public class LogoWindow : MonoBehaviour
{
    private void Start()
    {
        CommonData.SetPlayNumber(1);
        StartCoroutine(DelayHandler());
    }

    private IEnumerator DelayHandler()
    {
        yield return new WaitForSeconds(3f);
        FrameworkManager<SceneManager>.Instance.LoadScene("GameLauncher.unity");
    }
}
