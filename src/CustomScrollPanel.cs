/*
 * Shows a grid of cells in a ScrollRect while keeping a GameObject only for the cells near the
 * viewport. Init stores the cell size, template and callback and hooks scrolling; Reset then lays
 * out an XCount by YCount grid of ScrollItems with fixed centre positions and frees all pooled
 * nodes. RefreshNodeList runs on every scroll, and is forced by Reset and LookAt. It gives newly
 * visible cells a node from the pool and returns the nodes of cells that left the view. The
 * callback lets the caller fill a node for its cell index and grid coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(ScrollRect))]
[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(CanvasRenderer))]
[RequireComponent(typeof(Image))]
public class CustomScrollPanel : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Receives the cell's list index, its column and row as laid out by Reset, and the pooled node
    /// now showing it; called each time a cell comes into view and for every visible cell on a
    /// forced refresh.
    /// </summary>
    public delegate void RefreshCallback(int index, int x, int y, GameObject node);

    private ScrollRect m_ScrollRect;
    private RectTransform m_Container;
    private GameObject m_TemplateNode;

    /// <summary>
    /// Read from this object's sizeDelta in Init; RefreshNodeList uses it as the visible width and
    /// height.
    /// </summary>
    private Vector2 m_ViewSize = Vector2.zero;
    private Vector2 m_NodeSize = Vector2.zero;
    private int m_XCount;
    private int m_YCount;

    private List<ScrollItem> m_ItemList = new List<ScrollItem>();
    /// <summary>
    /// Pool of every node created so far: true while a cell holds the node, false while it is free
    /// for reuse.
    /// </summary>
    private Dictionary<GameObject, bool> m_NodeList = new Dictionary<GameObject, bool>();

    private RefreshCallback m_RefreshCallback;

    private class ScrollItem : IDisposable
    {
        public int index = -1;
        public int x;
        public int y;
        /// <summary>
        /// Whether the cell was in the visible range at the last refresh; compared with the new
        /// result to find cells that just entered or left the view.
        /// </summary>
        public bool active;
        public Vector3 position = Vector3.zero;
        public GameObject gameObject;

        public void Dispose()
        {
            index = 0;
            x = 0;
            y = 0;
            position = Vector3.zero;
            active = false;
            gameObject = null;
        }
    }

    /// <summary>
    /// Must run before Reset or LookAt, which use the container and sizes set here.
    /// </summary>
    public void Init(Vector2 size, GameObject node, RefreshCallback callback)
    {
        m_NodeSize = size;
        m_TemplateNode = node;
        m_RefreshCallback = callback;

        // The view size is read only once, so a later resize of the panel is not seen by the
        // visibility test.
        m_ViewSize = gameObject.GetComponent<RectTransform>().sizeDelta;

        // 获取ScrollRect组件
        m_ScrollRect = gameObject.GetComponent<ScrollRect>();

        // 获取容器
        m_Container = m_ScrollRect.content;

        // Scrolling triggers only an unforced refresh, so the callback runs just for cells that
        // newly come into view.
        m_ScrollRect.onValueChanged.AddListener(delegate(Vector2 o) {
            RefreshNodeList(false);
        });
    }


    #region public

    // 重置尺寸
    public void Reset(int x, int y)
    {
        m_XCount = x;
        m_YCount = y;

        int count = x * y;

        m_Container.anchoredPosition = Vector2.zero;
        m_Container.sizeDelta = new Vector2(m_NodeSize.x * x, m_NodeSize.y * y);

        m_ItemList.Clear();

        for (int i = 0; i < count; i++)
        {
            ScrollItem item = new ScrollItem();
            m_ItemList.Add(item);
        }

        int index = 0;
        // Items are filled column by column, so index = column * YCount + row; in a 3 by 2 grid,
        // index 3 is column 1, row 1.
        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                m_ItemList[index].x = i;
                m_ItemList[index].y = j;
                index++;
            }
        }

        for (int i = 0; i < m_ItemList.Count; i++)
        {
            ScrollItem item = m_ItemList[i];
            item.index = i;
            // Centre of the cell in container space, with rows going downward: a 100 by 50 cell at
            // column 2, row 1 sits at (250, -75).
            item.position = new Vector3(m_NodeSize.x * (item.x + 0.5f), -m_NodeSize.y * (item.y + 0.5f), 0);
        }

        // Keys are copied first because the loop writes to the dictionary while walking it; every
        // node is hidden and marked free since the new items hold no node yet.
        List<GameObject> nodeList = m_NodeList.Keys.ToList();
        foreach (GameObject node in nodeList)
        {
            node.SetActive(false);
            m_NodeList[node] = false;
        }

        RefreshNodeList(true);
    }

    public void LookAt(int x, int y)
    {
        Vector2 position = Vector2.zero;

        if (m_ScrollRect.horizontal)
        {
            // Horizontal scrolling moves the container left, so column 3 with 100-wide cells
            // becomes x = -300; only the axis chosen by the horizontal flag is set, the other
            // stays 0.
            position.x = -m_NodeSize.x * x ;
        }
        else
        {
            position.y = m_NodeSize.y * y ;
        }
        LookAt(position);
    }

    public void LookAt(Vector2 position)
    {
        m_Container.anchoredPosition = position;

        RefreshNodeList(true);
    }

    // 根据索引获取对象
    public GameObject GetNode(int index)
    {
        foreach(ScrollItem item in m_ItemList)
        {
            if(item.index == index)
            {
                return item.gameObject;
            }
        }
        return null;
    }
    #endregion



    #region private

    /// <summary>
    /// 获取一个对象
    /// </summary>
    private GameObject GetNode()
    {
        // Hands out the first free pooled node and marks it in use; only when none is free is the
        // template copied under the container, hidden until the refresh shows it.
        foreach(KeyValuePair<GameObject, bool> pair in m_NodeList)
        {
            if(!pair.Value)
            {
                m_NodeList[pair.Key] = true;
                return pair.Key;
            }
        }

        GameObject node = GameObject.Instantiate(m_TemplateNode);
        node.transform.SetParent(m_Container, false);
        node.transform.localPosition = Vector3.zero;
        node.transform.localEulerAngles = Vector3.zero;
        node.transform.localScale = Vector3.one;
        node.SetActive(false);

        m_NodeList.Add(node, true);

        return node;
    }

    /// <summary>
    /// 回收item
    /// </summary>
    private void SetNode(GameObject go)
    {
        // Only marks the node free; the caller hides it and drops its reference.
        m_NodeList[go] = false;
    }

    /// <summary>
    /// 刷新对象显示状态
    /// </summary>
    private void RefreshNodeList(bool force)
    {
        // 检查每个显示对象的位置
        foreach(ScrollItem item in m_ItemList)
        {
            Vector3 position = item.position;

            Vector3 containerPosition = m_Container.transform.localPosition;

            //计算对象离X原点的绝对距离
            float xOffset = position.x + containerPosition.x + m_ViewSize.x / 2;
            //计算对象离Y原点的绝对距离
            float yOffset = position.y + containerPosition.y + m_ViewSize.y / 2;

            // Half the view size is added so 0 is the view's start; a cell stays while its centre
            // lies from one cell before the start to one cell past the end. With 100-wide cells, a
            // 300-wide view and the container at x 0, column 0 gives 200 and stays, column 4 gives
            // 600, past 400, and is released.
            bool bIsActive = false;
            if (m_ScrollRect.horizontal)
            {
                if (xOffset >= -m_NodeSize.x && xOffset <= m_NodeSize.x + m_ViewSize.x)
                {
                    bIsActive = true;
                }
            }
            else
            {
                if (yOffset >= -m_NodeSize.y && yOffset <= m_NodeSize.y + m_ViewSize.y)
                {
                    bIsActive = true;
                }
            }

            // Newly visible cells get a node; every visible cell, when forced, gets the callback.
            if((!item.active || force) && bIsActive)
            {
                if (item.gameObject == null)
                {
                    item.gameObject = GetNode();
                }
                if(item.gameObject != null)
                {
                    item.gameObject.SetActive(true);
                    item.gameObject.transform.localPosition = item.position;
                    item.gameObject.name = string.Format("{0}", item.index);

                    if (m_RefreshCallback != null)
                    {
                        m_RefreshCallback(item.index, item.x, item.y, item.gameObject);
                    }
                }
            }
            else if(item.active || force)
            {
                // A cell that was already active and still visible, without force, also reaches
                // this branch and is left unchanged.
                if (!bIsActive)
                {
                    if (item.gameObject != null)
                    {
                        SetNode(item.gameObject);
                        item.gameObject.SetActive(false);
                        item.gameObject = null;
                    }
                }
            }

            item.active = bIsActive;
        }
    }
    #endregion




    public void Dispose()
    {
        // After this the lists are null and Init does not rebuild them; pooled nodes stay in the
        // hierarchy, only the dictionary forgets them.
        m_ScrollRect.onValueChanged.RemoveAllListeners();
        m_ScrollRect = null;
        m_Container = null;
        m_TemplateNode = null;
        m_XCount = 0;
        m_YCount = 0;
        m_ViewSize = Vector2.zero;
        m_NodeSize = Vector2.zero;

        m_RefreshCallback = null;

        foreach(ScrollItem item in m_ItemList)
        {
            item.Dispose();
        }
        m_ItemList.Clear();
        m_ItemList = null;

        m_NodeList.Clear();
        m_NodeList = null;
    }
}
