// Stand-in for the engine's UI (UnityEngine.UI and UnityEngine.Events): texts, images, buttons,
// toggles and input fields, with the events the game listens to. The host clicks and types.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in new List<UnityAction>(listeners))
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in new List<UnityAction<T0>>(listeners))
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool value;

        // Listeners hear only a change of value.
        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value)
                {
                    return;
                }
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// A plain field that raises no event when set, unlike Unity's InputField, whose text
        /// setter fires onValueChanged.
        /// </summary>
        public string text = "";
    }
}
