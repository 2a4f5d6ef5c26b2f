using UnityEngine;

/// <summary>
/// 面板类
/// </summary>
public class BasePanel : BaseComponent
{
    /// <summary>
    /// Init runs inside the constructor, before any subclass constructor body, so subclass fields
    /// set there are not yet assigned.
    /// </summary>
    public BasePanel()
    {
        Init();
    }

    public BasePanel(GameObject obj): base(obj)
    {
        this.Init();
    }
    /// <summary>
    /// 打开
    /// </summary>
    public virtual void Open()
    {
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public virtual void Close()
    {
    }
}
