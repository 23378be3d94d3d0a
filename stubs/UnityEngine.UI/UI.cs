// Stand-in for UnityEngine.UI (uGUI widgets): plain components that hold what they are given. Real
// only where the game's logic runs on it: a Toggle's isOn raises onValueChanged, a Toggle that
// turns on in a ToggleGroup turns the group's other toggles off first, and a click on an active,
// interactable Toggle flips it; a Button's onClick and an InputField's onEndEdit hold the calls the
// scene gives them. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        /// <summary>A UI object always has a RectTransform: one takes the plain Transform's place if it is missing.</summary>
        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    /// <summary>Holds nothing: no mesh is built here.</summary>
    public class VertexHelper
    {
        public void Clear() { }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public FontStyle fontStyle;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) { return new TextGenerationSettings(); }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// Setting a new value raises onValueChanged. In a group (toggle active): turning on turns the
        /// group's other toggles off first (each raises its own event); the group's last toggle that is
        /// on does not turn off unless the group allows switching off.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                bool grouped = group != null && isActiveAndEnabled;
                if (grouped && !value && !group.allowSwitchOff && !group.ActiveToggles().Any(t => t != this)) return;
                m_IsOn = value;
                if (grouped && value)
                    foreach (Toggle other in group.ActiveToggles().Where(t => t != this).ToArray()) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>A tap on the toggle, as the event system delivers it.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        /// <summary>The active toggles of this group that are on.</summary>
        public IEnumerable<Toggle> ActiveToggles()
        {
            return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isActiveAndEnabled && t.isOn);
        }

        public bool AnyTogglesOn() { return ActiveToggles().Any(); }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
