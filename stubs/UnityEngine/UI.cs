/*
 * Stand-in of the Unity engine's events and UI components: they hold their values and call their
 * listeners, and draw nothing. A Dropdown's value stays within its options and announces each
 * change through onValueChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction _listeners;

        public void AddListener(UnityAction call)
        {
            _listeners += call;
        }

        public void Invoke()
        {
            _listeners?.Invoke();
        }
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> _listeners;

        public void AddListener(UnityAction<T0> call)
        {
            _listeners += call;
        }

        public void Invoke(T0 arg0)
        {
            _listeners?.Invoke(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        private int _value;

        public List<OptionData> options { get; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        public int value
        {
            get => _value;
            set
            {
                int next = Math.Clamp(value, 0, Math.Max(options.Count - 1, 0));
                if (next == _value) return;
                _value = next;
                onValueChanged.Invoke(next);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        public void AddOptions(List<string> labels)
        {
            foreach (var label in labels) options.Add(new OptionData(label));
        }

        /// <summary>
        /// The stand-in draws no caption, so there is no shown value to bring up to date.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture { get; set; }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio { get; set; }
    }
}
