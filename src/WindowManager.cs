/*
 * Opens and closes windows by type. Init has CustomFramework fill m_WinDic with WindowInfo entries
 * (a prefab path and a parent node). Open instantiates the prefab, parents it, binds it to
 * BaseWindow<T>.Instance as its container and records it in m_OpenDic. Close runs the window's
 * close handler, destroys it and drops the record. Unregistered types are logged and otherwise
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

//窗口管理器
public class WindowManager : FrameworkManager<WindowManager>
{
    /// <summary>
    /// m_WinDic holds the windows registered by CustomFramework; m_OpenDic holds those currently
    /// open.
    /// </summary>
    private Dictionary<System.Type, WindowInfo> m_WinDic = new Dictionary<System.Type, WindowInfo>();
    private Dictionary<System.Type, BaseMonoBehaviour> m_OpenDic = new Dictionary<System.Type, BaseMonoBehaviour>();

    public override void Init(params object[] args)
    {
        base.Init(args);
        if (!m_IsInit)
        {
            // Passed by ref, so CustomFramework can fill or replace the registry.
            Singleton<CustomFramework>.Instance.WindowManagerInit(ref m_WinDic);
            m_IsInit = true;
        }
    }

    public bool IsOpen<T>()
    {
        // Only registered types are checked; an unregistered type logs a warning and reports
        // false.
        if (m_WinDic.ContainsKey(typeof(T)))
        {
            return m_OpenDic.ContainsKey(typeof(T));
        }
        Debug.LogWarning("Window " + typeof(T) + " not found!");
        return false;
    }

    public void Open<T>(params object[] args) where T : BaseWindow<T>
    {
        if (m_WinDic.ContainsKey(typeof(T)))
        {
            if (!m_OpenDic.ContainsKey(typeof(T)))
            {
                WindowInfo info = m_WinDic[typeof(T)];
                GameObject obj = FrameworkManager<ResourceManager>.Instance.Instantiate(info.resPath);
                // Anchor keeps the clone's local transform under SceneManager.uiAnchor; None moves
                // it to the scene root.
                if (info.nodeType == WindowNodeType.Anchor)
                {
                    obj.transform.SetParent(FrameworkManager<SceneManager>.Instance.uiAnchor.transform, false);
                }
                else if (info.nodeType == WindowNodeType.None)
                {
                    obj.transform.SetParent(null);
                }

                // The window object comes from BaseWindow<T>.Instance, and the prefab clone
                // becomes its container.
                T window = BaseWindow<T>.Instance;
                window.container = obj;
                window.OpenHandler(args);
                m_OpenDic.Add(typeof(T), window);
            }
            else
            {
                // Opening a window that is already open only reactivates it, and args are ignored.
                BaseWindow<T>.Instance.MySetActive(true);
            }
        }
        else
        {
            Debug.LogWarning("Window " + typeof(T) + " not found!");
        }
    }

    public void Close<T>() where T : BaseWindow<T>
    {
        if (m_WinDic.ContainsKey(typeof(T)))
        {
            if (m_OpenDic.ContainsKey(typeof(T)))
            {
                T window = BaseWindow<T>.Instance;
                window.CloseHandler();
                // Destroys the window component at once rather than at frame end, then drops the
                // record so that the next Open instantiates the prefab again.
                Object.DestroyImmediate(window);
                m_OpenDic.Remove(typeof(T));
            }
        }
        else
        {
            // Closing a registered window that is not open does nothing. Unregistered types log an
            // error here, where Open and IsOpen only warn.
            Debug.LogError("Window " + typeof(T) + " not found!");
        }
    }

    public class WindowInfo
    {
        public string resPath;
        public WindowNodeType nodeType;

        /// <summary>
        /// Windows are parented to the UI anchor unless another node type is given.
        /// </summary>
        public WindowInfo(string path, WindowNodeType type = WindowNodeType.Anchor)
        {
            resPath = path;
            nodeType = type;
        }
    }

    public enum WindowNodeType
    {
        Anchor = 0,
        None = 1,
    }
}
