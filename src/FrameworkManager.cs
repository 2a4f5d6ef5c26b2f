/*
 * Gives each manager type T one lazily created instance through Instance, and each closed generic
 * type keeps its own static state. Each read finds or creates the "(root) ManagerRoot" object
 * carrying DontDestroy. It then returns the cached T, else an existing T found in the scene, else
 * a new child of the root with T added. Once any T is destroyed other than through
 * DestorySingleton, Instance returns null for that type from then on.
 */
using UnityEngine;

/// <summary>
/// 自定义框架系统类，从这里继承，注意根目录下的(root) ManagerRoot物体，
/// 此物体挂载DontDestroy，其他类需要挂载到这下面，需要数据时使用
/// FrameworkManager<模块名>即可方便快捷的得到该类的值。
/// </summary>
public class FrameworkManager<T> : BaseMonoBehaviour where T : MonoBehaviour
{
    private static object m_Lock = new object();
    private static bool applicationIsQuitting = false;

    public static T Instance {
        get {
            if (applicationIsQuitting) {
                return null;
            }

            lock (m_Lock) {
                // Searched on every read, even with a cached instance, so a missing root is
                // recreated whenever Instance is used.
                m_ManagerRoot = GameObject.Find("(root) ManagerRoot");
                if (m_ManagerRoot == null) {
                    m_ManagerRoot = new GameObject("(root) ManagerRoot");
                    m_ManagerRoot.AddComponent<DontDestroy>();
                }

                if (m_Instance == null) {
                    m_Instance = (T)FindObjectOfType(typeof(T));
                }

                if (m_Instance == null) {
                    GameObject item = new GameObject(typeof(T).ToString());
                    item.transform.parent = m_ManagerRoot.transform;
                    m_Instance = item.AddComponent<T>();
                }

                return m_Instance;
            }
        }
    }

    private static T m_Instance = null;
    private static GameObject m_ManagerRoot = null;

    private static bool ClearMode = false;

    public void OnDestroy()
    {
        // ClearMode marks a destroy started by DestorySingleton, and it is reset so that the next
        // destroy counts as shutdown again.
        if (!ClearMode)
        {
            applicationIsQuitting = true;
        }
        ClearMode = false;
    }

    public static void DestorySingleton()
    {
        lock (m_Lock)
        {
            if (m_Instance != null)
            {
                ClearMode = true;
                GameObject.Destroy(m_Instance.gameObject);
                m_Instance = null;
            }
        }
    }
}
