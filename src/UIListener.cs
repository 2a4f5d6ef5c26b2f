/*
 * Forwards Unity's pointer click, down and up events and its select event from one UI GameObject
 * to delegate fields, each called with that GameObject; a field left null is skipped. Get finds or
 * adds the component, so one object keeps one listener whose handlers callers assign. Clear and
 * ClearAll null the delegates on one object or on its whole subtree but leave the component in
 * place. IsGray only tints Images and leaves event handling as it is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UI事件监听：点击、按下、抬起、选中
/// </summary>
public class UIListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onUp;
    public VoidDelegate onSelect;

    /// <summary>
    /// 是否获得焦点
    /// </summary>
    public bool isFocus = true;

    private bool m_IsGray = false;
    /// <summary>
    /// 置灰只改变显示，点击照常
    /// </summary>
    public bool IsGray
    {
        get { return m_IsGray; }
        set
        {
            m_IsGray = value;
            // The true argument takes in inactive children and the object itself; setting false
            // writes plain white, not each Image's earlier colour.
            foreach (Image item in GetComponentsInChildren<Image>(true))
            {
                item.color = value ? Color.gray : Color.white;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(gameObject);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (onSelect != null)
        {
            onSelect(gameObject);
        }
    }

    /// <summary>
    /// A second Get returns the same listener, so handlers added with += pile up until Clear.
    /// </summary>
    public static UIListener Get(GameObject go)
    {
        UIListener listener = go.GetComponent<UIListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIListener>();
        }
        return listener;
    }

    public static UIListener Get(Component c)
    {
        return Get(c.gameObject);
    }

    /// <summary>
    /// 清除该对象上的监听
    /// </summary>
    public static void Clear(GameObject go)
    {
        UIListener listener = go.GetComponent<UIListener>();
        if (listener != null)
        {
            listener.ClearHandler();
        }
    }

    public static void Clear(Component c)
    {
        Clear(c.gameObject);
    }

    /// <summary>
    /// 清除该对象及所有子节点（包括隐藏的）上的监听
    /// </summary>
    public static void ClearAll(GameObject go)
    {
        // Takes in go's own listener and those on inactive children.
        foreach (UIListener item in go.GetComponentsInChildren<UIListener>(true))
        {
            item.ClearHandler();
        }
    }

    public static void ClearAll(Component c)
    {
        ClearAll(c.gameObject);
    }

    /// <summary>
    /// Only the delegates are reset; isFocus and IsGray keep their values.
    /// </summary>
    private void ClearHandler()
    {
        onClick = null;
        onDown = null;
        onUp = null;
        onSelect = null;
    }
}
