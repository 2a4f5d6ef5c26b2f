// Part of the stand-in for the Unity engine: UnityEngine.UI graphics, which only hold their state (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        private Material m_Material;

        public virtual Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;

        // Sprites are blank placeholders with no pixel size, so the rect keeps its size.
        public void SetNativeSize() { }
    }

    public class Mask : UIBehaviour { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasRenderer : Component { }
}
