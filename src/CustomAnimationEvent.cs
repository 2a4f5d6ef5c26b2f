/*
 * Once the object starts, waits the length of its Animation clip and then calls onExit. OnExit can
 * also be called directly at any time.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 动画结束时回调 onExit
/// </summary>
public class CustomAnimationEvent : MonoBehaviour
{
    public delegate void VoidDelegate();
    public VoidDelegate onExit;

    /// <summary>
    /// Without an Animation component or clip, onExit is never called automatically.
    /// </summary>
    private IEnumerator Start()
    {
        Animation anim = GetComponent<Animation>();
        if (anim != null && anim.clip != null)
        {
            // The wait uses the clip's length in scaled time and ignores the playback speed.
            yield return new WaitForSeconds(anim.clip.length);
            OnExit();
        }
    }

    /// <summary>
    /// 动画结束
    /// </summary>
    public void OnExit()
    {
        if (onExit != null)
        {
            onExit();
        }
    }
}
