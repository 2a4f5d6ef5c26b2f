// Part of the stand-in for the Unity engine: RectTransform with plain anchor maths (no layout pass).
using System;

namespace UnityEngine
{
    /// <summary>
    /// localPosition stays the truth; anchoredPosition is the pivot's offset from the anchor point in the
    /// parent's rect. Changing anchors, pivot or size keeps the anchoredPosition of this rect and its children.
    /// </summary>
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Keep(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Keep(() => m_AnchorMax = value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Keep(() => m_SizeDelta = value); } }
        public Vector2 pivot { get { return m_Pivot; } set { Keep(() => m_Pivot = value); } }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = localPosition;
                return new Vector2(p.x, p.y) - AnchorPoint();
            }
            set
            {
                Vector2 a = AnchorPoint() + value;
                localPosition = new Vector3(a.x, a.y, localPosition.z);
            }
        }

        // In local space, with the pivot at the origin.
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentRect().size);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Rect ParentRect()
        {
            RectTransform p = parent as RectTransform;
            return p != null ? p.rect : new Rect(0, 0, 0, 0);
        }

        // Where the pivot sits when anchoredPosition is zero, in the parent's local space.
        private Vector2 AnchorPoint()
        {
            Rect r = ParentRect();
            float x = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float y = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(r.xMin + x * r.width, r.yMin + y * r.height);
        }

        private void Keep(Action change)
        {
            Vector2 own = anchoredPosition;
            int count = childCount;
            Vector2[] kept = new Vector2[count];
            for (int i = 0; i < count; i++)
            {
                RectTransform c = GetChild(i) as RectTransform;
                if (c != null)
                {
                    kept[i] = c.anchoredPosition;
                }
            }
            change();
            anchoredPosition = own;
            for (int i = 0; i < count; i++)
            {
                RectTransform c = GetChild(i) as RectTransform;
                if (c != null)
                {
                    c.anchoredPosition = kept[i];
                }
            }
        }
    }
}
