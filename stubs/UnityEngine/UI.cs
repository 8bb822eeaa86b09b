// Stand-in for Unity UI (UnityEngine.UI): Graphic, Text, Image, Selectable, Button, InputField, RectTransform.
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        string value;

        /// <summary>Setting it raises Engine.Shown.</summary>
        public virtual string text
        {
            get { return value; }
            set
            {
                this.value = value;
                Engine.Show(this, value);
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        /// <summary>Invoke() stands for a click.</summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        string value = string.Empty;

        public OnChangeEvent onValueChange { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>From ActivateInputField until the edit ends.</summary>
        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            isFocused = true;
        }

        /// <summary>Ends the edit, as Enter does: the field loses the focus and onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            isFocused = false;
            onEndEdit.Invoke(value);
        }

        /// <summary>Setting it raises Engine.Shown; a changed value also goes to the onValueChange listeners.</summary>
        public string text
        {
            get { return value; }
            set
            {
                bool changed = this.value != value;
                this.value = value;
                Engine.Show(this, value);
                if (changed)
                    onValueChange.Invoke(value);
            }
        }
    }
}
