// Stand-in for UnityEngine.UI's controls (Button, Toggle, ToggleGroup, InputField, Slider, CanvasScaler): values are kept and pointer clicks act.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : UIBehaviour, IPointerClickHandler
    {
        private UnityEvent m_OnClick;

        /// <summary>Made on first use, so copies made by Instantiate get their own listeners.</summary>
        public UnityEvent onClick { get { return m_OnClick ?? (m_OnClick = new UnityEvent()); } }

        /// <summary>
        /// Unlike Unity's Button, which acts only on a left click while active and interactable,
        /// this stub raises onClick on any click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }
    }

    public class Toggle : UIBehaviour, IPointerClickHandler
    {
        private bool m_IsOn;
        private ToggleGroup m_Group;
        private UnityEvent<bool> m_OnValueChanged;

        public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new UnityEvent<bool>()); } }

        /// <summary>
        /// Raises onValueChanged on a change. In a group, turning on turns the others off, and the last one on
        /// stays on unless the group allows switching off.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && isActiveAndEnabled && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.m_Toggles.Remove(this);
                }
                m_Group = value;
                if (value != null)
                {
                    value.m_Toggles.Add(this);
                    if (m_IsOn)
                    {
                        value.NotifyToggleOn(this);
                    }
                }
            }
        }

        /// <summary>
        /// Flips isOn on any click, whereas Unity's Toggle ignores clicks that are not left-button
        /// or that come while it is inactive or not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        internal bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
    }

    public class InputField : UIBehaviour
    {
        private string m_Text = "";
        private UnityEvent<string> m_OnValueChanged;

        public int characterLimit { get; set; }

        public UnityEvent<string> onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new UnityEvent<string>()); } }

        /// <summary>Cut to characterLimit (when above 0); a change raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string text = value ?? "";
                if (characterLimit > 0 && text.Length > characterLimit)
                {
                    text = text.Substring(0, characterLimit);
                }
                if (text != m_Text)
                {
                    m_Text = text;
                    onValueChanged.Invoke(m_Text);
                }
            }
        }
    }

    public class Slider : UIBehaviour
    {
        private float m_Value;

        /// <summary>Kept within the slider's range, 0 to 1.</summary>
        public float value
        {
            get { return m_Value; }
            // Always clamped to 0 to 1 and raises no event, unlike Unity's Slider, whose range
            // follows minValue and maxValue and whose change raises onValueChanged.
            set { m_Value = Mathf.Clamp01(value); }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
    }
}
