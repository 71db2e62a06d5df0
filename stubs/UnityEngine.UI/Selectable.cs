// Stands in for UnityEngine.UI.Selectable, Button and Slider.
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
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Stand-in only: a delivered click. Fires onClick only on an active, enabled, interactable button.
        public bool Click()
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        float v;
        public float value { get => v; set => v = Math.Clamp(value, 0f, 1f); }
    }
}
