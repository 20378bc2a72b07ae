// Stand-in for TextMesh Pro's text, input field and drop-down components: they hold text, with no
// drawing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A text label.
    /// </summary>
    public class TMP_Text : Graphic
    {
        [SerializeField] private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }

    /// <summary>
    /// A UI text label.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>
    /// A text label in the world.
    /// </summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>
    /// A one-line text field: selecting it tells onSelect, and leaving it ends the edit.
    /// </summary>
    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// An event that carries the field's text.
        /// </summary>
        [Serializable]
        public class TextEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = "";
        [SerializeField] private TextEvent _onSelect = new TextEvent();
        [SerializeField] private TextEvent _onDeselect = new TextEvent();
        [SerializeField] private TextEvent _onEndEdit = new TextEvent();
        [SerializeField] private TextEvent _onValueChanged = new TextEvent();

        public TextEvent onSelect => _onSelect;

        public TextEvent onValueChanged => _onValueChanged;

        public TextEvent onDeselect => _onDeselect;

        public TextEvent onEndEdit => _onEndEdit;

        public string text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    _onValueChanged.Invoke(value);
                }
            }
        }

        public void SetTextWithoutNotify(string text) => _text = text;

        public void OnSelect(BaseEventData eventData) => _onSelect.Invoke(_text);

        public void OnDeselect(BaseEventData eventData)
        {
            _onEndEdit.Invoke(_text);
            _onDeselect.Invoke(_text);
        }
    }

    /// <summary>
    /// A drop-down list of options: choosing one sets its value and tells onValueChanged.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        /// <summary>
        /// One option of the list.
        /// </summary>
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get { return _text; }
                set { _text = value; }
            }
        }

        /// <summary>
        /// The event of a choice, with its index.
        /// </summary>
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private int _value;
        [SerializeField] private DropdownEvent _onValueChanged = new DropdownEvent();
        [SerializeField] private List<OptionData> _options = new List<OptionData>();

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value; }
        }

        public DropdownEvent onValueChanged => _onValueChanged;

        public int value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    _onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Closes the open list; nothing is drawn here.
        /// </summary>
        public void Hide()
        {
        }

        /// <summary>
        /// Shows the chosen option's text; nothing is drawn here.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }
}
