using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using XR.Assembly;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// A button of the author menu that acts on the highlighted node: a click calls its handler's
    /// method, named in the inspector.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class AuthorPanelSelectable : MonoBehaviour
    {
        [SerializeField] protected Object _buttonHandlers;
        [SerializeField] private string _buttonHandlerMethod;

        protected MethodInfo _onButtonPress;

        /// <summary>
        /// Interactable only with a node highlighted.
        /// </summary>
        public virtual void NewObjectHighlighted(GuidesObject guidesObject, CADNode cadNode) => GetComponent<Button>().interactable = cadNode != null;

        protected virtual void OnClick() => _onButtonPress.Invoke(_buttonHandlers, null);

        protected virtual void Start()
        {
            _onButtonPress = _buttonHandlers.GetType().GetMethod(_buttonHandlerMethod);
            GetComponent<Button>().onClick.AddListener(OnClick);
        }
    }
}
