// A plain stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro) packages: components that hold
// their state and fire their events, with nothing drawn. Only the members that src/, the example and the
// tests call.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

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

    public class Toggle : Selectable
    {
        private bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        /// <summary>Setting a new value fires onValueChanged.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
    }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        private int selected;

        public List<OptionData> options { get; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        /// <summary>Setting a new index fires onValueChanged.</summary>
        public int value
        {
            get => selected;
            set
            {
                if (selected == value) return;
                selected = value;
                onValueChanged.Invoke(value);
            }
        }

        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; }
        }
    }
}
