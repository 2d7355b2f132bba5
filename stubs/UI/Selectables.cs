// Stand-ins for UnityEngine.UI Selectable, Button, Slider and Toggle.
// Button: onClick.Invoke() runs the listeners (as the scripts do); host Click() does so only if the
// button is interactable, enabled and active, like a real tap. Slider: value is clamped to
// minValue..maxValue (0..1 by default) and a change invokes onValueChanged(newValue). Toggle: isOn
// (default true) invokes onValueChanged(newValue) when it changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Host: a tap. Invokes onClick if interactable, enabled and active; returns whether it did.</summary>
        public bool Click()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        internal float minValue = 0f;
        internal float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        float current;

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool on = true;

        public bool isOn
        {
            get => on;
            set
            {
                if (value == on) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
