/*
 * Keeps this GameObject alive across scene loads from Awake onward.
 */
using UnityEngine;

/// <summary>
/// 切换场景时不销毁
/// </summary>
public class DontDestroy : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
