// A plain stand-in for the Unity engine (not Unity's code): the UI components that the scripts and
// the host use. Values changed by code raise onValueChanged, as Unity's do.
using UnityEngine.Events;

namespace UnityEngine {
    public class CanvasGroup : Component {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public Color color = Color.white;
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class Image : Graphic {
    }

    public class VerticalLayoutGroup : MonoBehaviour {
    }

    public class Button : MonoBehaviour {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> {
        }

        /// <summary>
        /// These are plain fields, so changing the range leaves the current value unclamped;
        /// Unity's minValue and maxValue setters clamp the value again.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_Value;

        public float value {
            get { return m_Value; }
            set {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : MonoBehaviour {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        public bool isOn {
            get { return m_IsOn; }
            set {
                if (value == m_IsOn) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
