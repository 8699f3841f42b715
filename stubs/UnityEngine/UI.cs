// Stand-in for the Unity engine (not available here): the UI controls the game's screens use.
// As in Unity, setting a control's value fires its event when the value changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private Action<T0> _listeners;

        public void AddListener(Action<T0> call) => _listeners += call;

        public void Invoke(T0 arg) => _listeners?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
    }

    public class Selectable : MonoBehaviour
    {
        public Navigation navigation { get; set; }

        public bool interactable { get; set; } = true;

        protected static void Change<T>(ref T field, T value, UnityEvent<T> changed)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                changed.Invoke(value);
            }
        }
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool _isOn;

        public bool isOn
        {
            get => _isOn;
            set => Change(ref _isOn, value, onValueChanged);
        }
    }

    public class Dropdown : Selectable
    {
        public readonly List<OptionData> options = new List<OptionData>();
        public readonly UnityEvent<int> onValueChanged = new UnityEvent<int>();
        private int _value;

        /// <summary>
        /// The value is stored and reported as given, unlike Unity, whose Dropdown clamps it to the
        /// range of options and ignores it when there are no options.
        /// </summary>
        public int value
        {
            get => _value;
            set => Change(ref _value, value, onValueChanged);
        }

        public class OptionData
        {
            public string text;
        }
    }

    public class InputField : Selectable
    {
        public readonly UnityEvent<string> onValueChanged = new UnityEvent<string>();
        private string _text = string.Empty;

        /// <summary>
        /// A null text is stored as null here, unlike Unity, which turns it into an empty string.
        /// </summary>
        public string text
        {
            get => _text;
            set => Change(ref _text, value, onValueChanged);
        }
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
    }
}
