/*
 * Author panel area for shape objects. It drives the add and remove label buttons, the area-shape
 * colour, the scaling mode, and the button captions for animation, curvature and hand type. Each
 * action works on the info panel's currently displayed object, taken from
 * AuthorMenuInfoPanel.Instance in Start. The highlight handler refreshes this state after the base
 * area has handled the new object.
 */
using UnityEngine;
using System.Linq;
using XR.Assembly;
using TMPro;
using UnityEngine.UI;

namespace Tallafen.Guides.UI
{
    public class ShapeArea : AuthorPanelArea
    {
        [Header("Label Input Panel")][SerializeField] private GameObject _shapeLabelInputPanel;
        [SerializeField] private TMP_InputField _shapeLabelInputField;

        [Header("Button Text Values")][SerializeField] private TextMeshProUGUI _animationButtonText;
        [SerializeField] private TextMeshProUGUI _arrowCurvatureText;
        [SerializeField] private TextMeshProUGUI _handTypeText;

        [Header("Color Picker")][SerializeField] private GameObject _colorPickerObject;
        [SerializeField] private ColorPicker _colorPicker;
        [SerializeField] private Image _colorButton;

        [Header("Scaling")][SerializeField] private TransformScaler _scaler;
        [SerializeField] private GameObject _scaleAxesArea;
        [SerializeField] private GameObject _scaleSliderArea;

        [Header("Buttons")][SerializeField] private GameObject _addLabelButton;
        [SerializeField] private GameObject _removeLabelButton;

        private AuthorMenuInfoPanel _infoPanel;

        public override void LateNewObjectHighlighted(GuidesObject guidesObject, CADNode cadNode)
        {
            base.LateNewObjectHighlighted(guidesObject, cadNode);

            // The shape check uses the info panel's displayed object, but the colour below is read
            // from the highlighted guidesObject parameter.
            if (IsVisible && _infoPanel.CurrentlyDisplayedObject.IsShape)
            {
                _addLabelButton.SetActive(!_infoPanel.CurrentlyDisplayedObject.AsShape.HasLabel);
                // The remove button is always the opposite of the add button, so exactly one of
                // them shows. activeSelf reads the add button's own flag, not its parents'.
                _removeLabelButton.SetActive(!_addLabelButton.activeSelf);

                // Only area shapes carry a colour.
                if (guidesObject.IsShape && guidesObject.AsShape.Type == ShapeType.Area)
                    _colorButton.color = guidesObject.AsShape.AreaShapeColor;

                UpdateButtonText();
            }
        }

        public void SetShapeLabelInputPanelActive(bool active)
        {
            // The input field is cleared on every open and close, so a new label starts empty.
            _shapeLabelInputField.SetTextWithoutNotify("");
            _shapeLabelInputPanel.SetActive(active);
        }

        public void SetColorPickerAreaActive(bool active)
        {
            _colorPickerObject.SetActive(active);
        }

        public void SetScalingModeActive(bool active, TransformScaler.ScalingMode mode)
        {
            if (active)
            {
                // The scaler acts on the displayed object's ActiveTransform.
                _scaler.SetScalingModeOn(mode, _infoPanel.CurrentlyDisplayedObject.ActiveTransform);
            }
            else
            {
                _scaler.SetScalingModeOff();
            }

            // The axis and slider controls are shown only outside VR.
            if (!PlatformHandler.IsVR)
            {
                _scaleAxesArea.SetActive(active);
                _scaleSliderArea.SetActive(active);
            }
        }

        public void UpdateLabelButton()
        {
            _addLabelButton.SetActive(!_infoPanel.CurrentlyDisplayedObject.AsShape.HasLabel);
            _removeLabelButton.SetActive(!_addLabelButton.activeSelf);
        }

        #region Keyboard Callbacks

        public void OnLabelTextClicked()
        {
        }

        public void OnColorPickerValueChanged()
        {
            // Only objects that are an AreaShape can be recoloured; for others the picker value is
            // ignored.
            if (_infoPanel.CurrentlyDisplayedObject as AreaShape != null)
            {
                ShapeMethods.SetShapeColor(_infoPanel.CurrentlyDisplayedObject as AreaShape, _colorPicker.CurrentColor);
                _colorButton.color = _colorPicker.CurrentColor;
            }
        }

        public void OnShapeLabelKeyboardClosed(string text)
        {
            // The label is added first, then the input closes and the info panel redraws the
            // object, and the buttons are updated last so they reflect the new label.
            ShapeMethods.AddShapeLabel(_infoPanel.CurrentlyDisplayedObject.AsShape, text);
            SetShapeLabelInputPanelActive(false);
            _infoPanel.ShowInfoForGuidesObject(_infoPanel.CurrentlyDisplayedObject, true);

            UpdateLabelButton();
        }


        #endregion


        public void UpdateButtonText()
        {
            string currentShapeAnimation, shapeCurvature, handType;

            currentShapeAnimation = _infoPanel.CurrentlyDisplayedObject.AsShape.CurrentAnimation.ToString();
            shapeCurvature = _infoPanel.CurrentlyDisplayedObject.AsShape.CurrentCurvature.ToString();
            handType = _infoPanel.CurrentlyDisplayedObject.AsShape.HandType.ToString();

            // Each enum name is split before its capital letters, and the leading space is
            // trimmed. For example, a name like OneTwo gives " One Two", which becomes "One Two".
            // Consecutive capitals each get a space, so AB becomes "A B".
            currentShapeAnimation = string.Concat(currentShapeAnimation.Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');
            shapeCurvature = string.Concat(shapeCurvature.Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');
            handType = string.Concat(handType.Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');

            _animationButtonText.text = currentShapeAnimation;
            _arrowCurvatureText.text = shapeCurvature;
            _handTypeText.text = handType;
        }

        protected override void Start()
        {
            base.Start();
            // The info panel is fetched after base.Start; the highlight and button handlers need
            // it to be set.
            _infoPanel = AuthorMenuInfoPanel.Instance;
        }
    }
}
