// Part of the stand-in for the Unity engine: UnityEngine.UI.ScrollRect without dragging or inertia.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Scrolling moves content; onValueChanged fires in LateUpdate whenever content moved or resized.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;

        private Vector2 m_PrevPosition;
        private Vector2 m_PrevSize;

        public UnityEvent<Vector2> onValueChanged { get; set; } = new UnityEvent<Vector2>();

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        private RectTransform View
        {
            get { return viewport != null ? viewport : (RectTransform)transform; }
        }

        // Min corner and size of content and view along an axis, in the view's local space.
        private void GetBounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            Rect c = content.rect;
            Rect v = View.rect;
            Vector3 min = View.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMin, c.yMin, 0)));
            Vector3 max = View.InverseTransformPoint(content.TransformPoint(new Vector3(c.xMax, c.yMax, 0)));
            contentMin = min[axis];
            contentSize = max[axis] - min[axis];
            viewMin = axis == 0 ? v.xMin : v.yMin;
            viewSize = axis == 0 ? v.width : v.height;
        }

        private float GetNormalized(int axis)
        {
            float contentMin, contentSize, viewMin, viewSize;
            GetBounds(axis, out contentMin, out contentSize, out viewMin, out viewSize);
            if (contentSize <= viewSize)
            {
                return viewMin > contentMin ? 1 : 0;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalized(float value, int axis)
        {
            float contentMin, contentSize, viewMin, viewSize;
            GetBounds(axis, out contentMin, out contentSize, out viewMin, out viewSize);
            float offset = viewMin - value * (contentSize - viewSize) - contentMin;
            Vector3 p = content.anchoredPosition;
            p[axis] += offset;
            // The content stays wherever the value puts it, even past its ends; Unity's default
            // Elastic movement would pull it back in LateUpdate.
            content.anchoredPosition = p;
        }

        private void OnEnable()
        {
            if (content != null)
            {
                m_PrevPosition = content.anchoredPosition;
                m_PrevSize = content.rect.size;
            }
        }

        private void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            Vector2 position = content.anchoredPosition;
            Vector2 size = content.rect.size;
            // Only the content's position and size are compared, whereas Unity also fires the
            // event when the viewport's bounds change.
            if (position != m_PrevPosition || size != m_PrevSize)
            {
                m_PrevPosition = position;
                m_PrevSize = size;
                onValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
