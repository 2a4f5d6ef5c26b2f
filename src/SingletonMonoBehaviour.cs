/*
 * Instance returns a cached T, else a T found in the loaded scenes, else a new GameObject named
 * after T that carries one; Destroy clears the cache so the next read searches again.
 */
using UnityEngine;

/// <summary>
/// 场景内的单例组件。Instance 找到已有的对象或新建一个，Init 由调用者自己调用。
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance = null;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // FindObjectOfType skips inactive objects, so an inactive T leads to a new one
                // being created.
                m_Instance = (T)FindObjectOfType(typeof(T));
            }
            if (m_Instance == null)
            {
                // AddComponent runs Awake at once.
                m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return m_Instance;
        }
    }

    public virtual void Init()
    {
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// 销毁对象，下次访问 Instance 时重新创建
    /// </summary>
    public void Destroy()
    {
        Object.Destroy(gameObject);
        m_Instance = null;
    }
}
