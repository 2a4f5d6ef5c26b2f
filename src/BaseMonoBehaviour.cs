/*
 * An abstract MonoBehaviour base whose helpers act on a separately assigned container GameObject,
 * not on the object the script is attached to. Subclasses override Init, OnRegister, OnUnregister,
 * Refresh and Dispose. Unity's OnDestroy message calls Dispose, so subclass cleanup runs when this
 * component or its GameObject is destroyed. The other Unity message methods are private and empty.
 * container must be set before MyFindChild, MyGetComponent or MyAddComponent is called.
 */
using UnityEngine;

/// <summary>
/// 继承自Monobehaviour的基类
/// 用于子类重写方法功能,统一管理
/// 并且需要调用容器进行释放
/// </summary>
public abstract class BaseMonoBehaviour : MonoBehaviour
{
    public delegate void VoidDelegate();
    public GameObject container;
    public object parameter;
    public VoidDelegate onCallBack;

    protected bool m_IsInit;
    protected BaseMonoBehaviour()
    {
        this.m_IsInit = false;
    }

    /// <summary>
    /// 查找子节点
    /// </summary>
    /// <param name="name">节点名称</param>
    /// <returns></returns>
    public GameObject MyFindChild(string name)
    {
        return container.FindChild(name);
    }

    private void OnCallBack()
    {
        // The null check makes an unassigned delegate a no-op instead of a NullReferenceException.
        if (this.onCallBack != null)
        {
            this.onCallBack();
        }
    }

    #region 继承实现
    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Init(params object[] args)
    {
    }

    /// <summary>
    /// 注册
    /// </summary>
    protected virtual void OnRegister()
    {

    }

    /// <summary>
    /// 注销
    /// </summary>
    protected virtual void OnUnregister()
    {
        
    }

    /// <summary>
    /// 刷新
    /// </summary>
    /// <param name="args"></param>
    public virtual void Refresh(params object[] args)
    {

    }

    /// <summary>
    /// 释放方法
    /// 用于释放自行创建的类实例
    /// </summary>
    public virtual void Dispose()
    {
    }
    #endregion

    #region 组件处理
    /// <summary>
    /// 获取当前物体的组件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns></returns>
    public T MyGetComponent<T>(string name = null) where T : Component
    {
        // The lookup goes through container, not the component's own gameObject. A null or empty
        // name uses Unity's GetComponent<T>, and any other name uses the GetComponent<T>(string)
        // overload.
        if (string.IsNullOrEmpty(name))
        {
            return this.container.GetComponent<T>();
        }

        return container.GetComponent<T>(name);
    }

    /// <summary>
    /// 添加组件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns></returns>
    public T MyAddComponent<T>(string name = null) where T : Component
    {
        // The component is added to container. If the script lives on a different object, the new
        // component does not end up beside this one.
        if (string.IsNullOrEmpty(name))
        {
            return this.container.AddComponent<T>();
        }

        return container.AddComponent<T>(name);
    }
    #endregion

    #region Unity 函数

    private void Awake()
    {
    }

    void OnEnable()
    {

    }

    private void Start()
    {

    }

    private void FixedUpdate()
    {

    }

    void Update()
    {
        
    }

    private void LateUpdate()
    {

    }

    private void OnGUI()
    {
        
    }

    private void Reset()
    {
        
    }

    void OnDisable()
    {

    }

    private void OnDestroy()
    {
        // Unity calls OnDestroy when the component, its GameObject or its scene is destroyed, so
        // Dispose is the last hook a subclass gets.
        Dispose();
    }
    #endregion
}
