/*
 * Button for moving through the CAD assembly tree. On each highlight it enables itself only if a
 * move in its direction is possible from the highlighted node. On click it passes its direction to
 * the inherited handlers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XR.Assembly;

namespace Tallafen.Guides.UI
{
    public class TreeNavigationButton : AuthorPanelSelectable
    {
        public enum ButtonType
        {
            Top,
            Up,
            Left,
            Down,
            Right,
        }

        public ButtonType NavigationButtonType;

        private ButtonBehaviour _button;

        public override void NewObjectHighlighted(GuidesObject guidesObject, CADNode cadNode)
        {
            base.NewObjectHighlighted(guidesObject, cadNode);

            // A null node leaves the button's interactable state unchanged from the previous
            // highlight.
            if (cadNode != null)
            {
                switch (NavigationButtonType)
                {
                    case ButtonType.Top:
                        // Top and Up share the same rule: they are disabled only on the assembly's
                        // top node.
                        _button.interactable = cadNode.Assembly.TopNode != cadNode;
                        break;
                    case ButtonType.Up:
                        _button.interactable = cadNode.Assembly.TopNode != cadNode;
                        break;
                    case ButtonType.Left:
                        // Left checks NextSibling and Right checks PreviousSibling. A sibling that
                        // points back to the node itself counts as no move.
                        _button.interactable = cadNode.NextSibling != cadNode && cadNode.NextSibling != null;
                        break;
                    case ButtonType.Down:
                        _button.interactable = cadNode.Children.Length > 0;
                        break;
                    case ButtonType.Right:
                        _button.interactable = cadNode.PreviousSibling != cadNode && cadNode.PreviousSibling != null;
                        break;
                }
            }
        }

        protected override void OnClick()
        {
            // The button's direction is passed as the single argument to the handlers.
            _onButtonPress.Invoke(_buttonHandlers, new object[] { NavigationButtonType });
        }

        protected override void Start()
        {
            base.Start();
            _button = GetComponent<ButtonBehaviour>();
        }
    }
}
