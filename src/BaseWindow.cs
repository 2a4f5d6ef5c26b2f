/*
 * A lazily created singleton for window behaviours of type T. Because static fields exist once per
 * closed generic type, each T gets its own cached instance, while all of them share one root
 * object found by name. Instance reuses a T already in the scene or creates one under that root.
 * OpenHandler runs Init, OnRegister, AfterOpenHandler and Refresh in that order. CloseHandler runs
 * OnUnregister, BeforCloseHandler and Dispose, then tears down container.
 */
using System;
using UnityEngine;

/// <summary>
/// 继承自BaseMonoBehaviour,实现单例
/// </summary>
/// <typeparam name="T"></typeparam>
public class BaseWindow<T> : BaseMonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance;
    private static object m_Lock = new System.Object();
    private static GameObject m_WindowRoot = null;

    public static T Instance
    {
        get
        {
            lock (m_Lock)
            {
                // The root is looked up by name on every access. For example, the first Instance
                // read in an empty scene creates "(root) WindowRoot" with DontDestroy attached,
                // then a child GameObject named after T's full type name.
                m_WindowRoot = GameObject.Find("(root) WindowRoot");

                if (m_WindowRoot == null)
                {
                    m_WindowRoot = new GameObject();
                    m_WindowRoot.name = "(root) WindowRoot";
                    m_WindowRoot.AddComponent<DontDestroy>();
                }

                if (m_Instance == null)
                {
                    // An existing T found in the scene is adopted first, so a new GameObject is
                    // created only when none is found.
                    m_Instance = (T)FindObjectOfType(typeof(T));
                    if (m_Instance == null)
                    {
                        GameObject singleton = new GameObject();
                        m_Instance = singleton.AddComponent<T>();
                        singleton.name = typeof(T).ToString();
                        singleton.transform.parent = m_WindowRoot.transform;
                    }
                }

                return m_Instance;
            }
        }
    }

    /// <summary>
    /// Destroying the shared instance clears it, so the next Instance access creates a new one;
    /// another window of this type leaves it.
    /// </summary>
    public void OnDestroy()
    {
        lock (m_Lock)
        {
            if (m_Instance == this)
            {
                UnityEngine.Object.Destroy(m_Instance.gameObject);
                m_Instance = null;
            }
        }
    }

    public static void DestroyWindowHandler()
    {
        lock (m_Lock)
        {
            // Calling this with no cached instance does nothing. Otherwise the instance's
            // GameObject is destroyed and the cache is cleared, so the next Instance read builds a
            // fresh one.
            if (m_Instance != null)
            {
                UnityEngine.Object.Destroy(m_Instance.gameObject);
                m_Instance = null;
            }
        }
    }

    /// <summary>
    /// 打开窗口并传入参数
    /// </summary>
    /// <param name="args"></param>
    public void OpenHandler(params object[] args)
    {
        Init();
        OnRegister();
        AfterOpenHandler();
        Refresh(args);
    }

    /// <summary>
    /// 关闭清理
    /// </summary>
    public void CloseHandler()
    {
        OnUnregister();
        BeforCloseHandler();
        Dispose();
        // UIListener.ClearAll receives container while it still exists. DestroyImmediate then
        // removes it at once rather than at the end of the frame, and the fields are cleared
        // afterwards.
        UIListener.ClearAll(container);
        DestroyImmediate(container);
        container = null;
        parameter = null;
        GC.SuppressFinalize(this);
        // A full garbage collection is forced on every close.
        GC.Collect();
    }

    /// <summary>
    /// 打开时调用
    /// </summary>
    public virtual void AfterOpenHandler()
    {
    }

    /// <summary>
    /// 关闭时调用
    /// </summary>
    public virtual void BeforCloseHandler()
    {
    }

    public virtual void MySetActive(bool value)
    {
        // When container is null, as after CloseHandler, the call is ignored.
        if (container != null)
        {
            container.SetActive(value);
        }
    }
}
