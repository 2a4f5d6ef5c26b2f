// Part of the stand-in for the Unity engine: UnityEngine.UI controls, holding their state and answering pointer clicks.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        /// <summary>
        /// Only the interactable field counts here; Unity's Selectable also returns false when an
        /// enclosing CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        /// <summary>
        /// eventData is ignored, so any pointer button clicks here, while Unity's Button and Toggle
        /// react only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool m_IsOn;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>
    /// No popup list: the player picks an item by setting value, then sends OnSelect to the dropdown (ExecuteEvents.selectHandler),
    /// as Unity does when it hides its list.
    /// </summary>
    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;

            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public Text captionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; RefreshShownValue(); }
        }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        private void Start()
        {
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options)
            {
                m_Options.Add(new OptionData(s));
            }
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        public int characterLimit;

        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();
        /// <summary>
        /// Nothing in this stub invokes onEndEdit, whereas Unity fires it when editing of the field
        /// ends.
        /// </summary>
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();

        public string text
        {
            get { return m_Text; }
            set
            {
                // Only the null-to-empty rule and the character limit apply here; Unity also runs
                // the content-type validation and, for single-line fields, strips line breaks.
                string s = value ?? "";
                if (characterLimit > 0 && s.Length > characterLimit)
                {
                    s = s.Substring(0, characterLimit);
                }
                if (s != m_Text)
                {
                    m_Text = s;
                    onValueChanged.Invoke(s);
                }
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v != m_Value)
                {
                    m_Value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }
}
