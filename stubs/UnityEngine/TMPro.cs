// Stand-in for TextMesh Pro's text and input field components: they hold text, with no drawing.
using UnityEngine;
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
    /// A one-line text field.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [SerializeField] private string _text = "";

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}
