// Stand-in for Unity UI, TextMeshPro and the event system: widgets keep their state and call the
// listeners that the scene wires, when the host clicks, types, selects, toggles or slides.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action listener) => listeners.Add(listener);
        public void Invoke() => new List<Action>(listeners).ForEach(l => l());
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> listener) => listeners.Add(listener);
        public void Invoke(T value) => new List<Action<T>>(listeners).ForEach(l => l(value));
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field here: changing isOn calls no listener, unlike Unity's Toggle, which raises
        /// onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public float minValue, maxValue = 1;
        float current;
        /// <summary>
        /// Unlike Unity's Slider, setting value raises no onValueChanged event here.
        /// </summary>
        public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        int current;

        public int value
        {
            get => current;
            set
            {
                value = Math.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<OptionData> added) => options.AddRange(added);
        /// <summary>
        /// Does nothing in this stub; in Unity it redraws the caption with the selected option's
        /// text.
        /// </summary>
        public void RefreshShownValue() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TMP_Text : Behaviour
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Behaviour
    {
        public TMP_Text textComponent;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        string current = "";

        public string text
        {
            get => current;
            set
            {
                value ??= "";
                if (current == value) return;
                current = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
