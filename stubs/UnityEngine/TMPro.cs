// Stand-in for TextMesh Pro's text and input field components: they hold text, with no drawing.
using System;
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

        public TextEvent onSelect => _onSelect;

        public TextEvent onDeselect => _onDeselect;

        public TextEvent onEndEdit => _onEndEdit;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public void SetTextWithoutNotify(string text) => _text = text;

        public void OnSelect(BaseEventData eventData) => _onSelect.Invoke(_text);

        public void OnDeselect(BaseEventData eventData)
        {
            _onEndEdit.Invoke(_text);
            _onDeselect.Invoke(_text);
        }
    }
}
