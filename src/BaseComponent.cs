/*
 * A plain C# wrapper (not a MonoBehaviour) that holds a GameObject and its Transform and offers
 * empty virtual hooks for subclasses to override. It also has helpers that find children and get
 * or add components on the wrapped object. Unity does not send messages to a plain class, so these
 * hooks run only when other code calls them.
 */
using System;
using UnityEngine;

/// <summary>
/// 基类组件（继承自IDisposable，用于释放）
/// </summary>
public class BaseComponent : IDisposable
{
    public delegate void VoidDelegate();
    public GameObject gameObject;
    public Transform transform;
    public object parameter;
    public VoidDelegate onCallBack;

    public BaseComponent()
    {

    }

    /// <summary>
    /// obj must be non-null, because its transform is read at once. With the parameterless
    /// constructor, gameObject stays null until it is assigned, and every helper below reads it.
    /// </summary>
    public BaseComponent(GameObject obj)
    {
        this.gameObject = obj;
        this.transform = gameObject.transform;
    }

    /// <summary>
    /// 查找子节点
    /// </summary>
    /// <param name="name">节点名称</param>
    /// <returns></returns>
    public GameObject MyFindChild(string name)
    {
        return gameObject.FindChild(name);
    }

    /// <summary>
    /// 初始化事件
    /// </summary>
    public virtual void Init()
    { }

    /// <summary>
    /// 打开时调用
    /// </summary>
    public virtual void OnEnter()
    {
        
    }

    /// <summary>
    /// 关闭时调用
    /// </summary>
    public virtual void OnExit()
    { }

    /// <summary>
    /// 刷新数据显示
    /// </summary>
    public virtual void Refresh(params object[] args)
    {
    
    }

    /// <summary>
    /// Unity never calls this on a non-MonoBehaviour, so the owner must call Update, FixedUpdate
    /// and LateUpdate itself.
    /// </summary>
    public virtual void Update()
    {
    }
    
    public virtual void FixedUpdate()
    {
    }

    public virtual void LateUpdate()
    {
    }

    /// <summary>
    /// 释放方法
    /// </summary>
    public virtual void Dispose()
    {
    
    }

    #region 组件处理
    public T MyGetComponent<T>(string name = null) where T : Component 
    {
        // A null or empty name falls back to Unity's own GetComponent<T>. Any other name goes to a
        // GetComponent<T>(string) overload.
        if (string.IsNullOrEmpty(name))
        {
            return this.gameObject.GetComponent<T>();
        }

        return gameObject.GetComponent<T>(name);
    }

    public T MyAddComponent<T>(string name = null) where T : Component
    {
        // Same split as MyGetComponent: a null or empty name uses Unity's AddComponent<T>, and
        // otherwise the call goes to the overload that takes a name.
        if (string.IsNullOrEmpty(name))
        {
            return this.gameObject.AddComponent<T>();
        }

        return gameObject.AddComponent<T>(name);
    }

    #endregion
}
