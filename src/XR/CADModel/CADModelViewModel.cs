using System;
using UnityEngine;

namespace XR.CADModel
{
    /// <summary>
    /// The shown model and its menu: the model hangs under this object, whose transform the menu's
    /// scale, orientation and view controls change.
    /// </summary>
    public class CADModelViewModel : MonoBehaviour
    {
        [SerializeField] private GameObject _model;
        [SerializeField] private GameObject _menu;
        [SerializeField] private GameObject _transformControls;

        private Action _showModelSelection;
        private Vector3 _initialPosition;

        public void SetActions(Action showModelSelection) => _showModelSelection = showModelSelection;

        /// <summary>
        /// The menu's way back to the model selection.
        /// </summary>
        public void ShowModelSelection() => _showModelSelection?.Invoke();

        /// <summary>
        /// Shows the model with its menu.
        /// </summary>
        public void ShowModel()
        {
            _model.SetActive(true);
            ShowMenu();
        }

        /// <summary>
        /// Hides the model and its menu: no model is shown.
        /// </summary>
        public void Clear()
        {
            _model.SetActive(false);
            HideMenu();
        }

        public void ResetTransform()
        {
            transform.localPosition = _initialPosition;
            ResetOrientation();
            ResetScale();
        }

        /// <summary>
        /// Shows the model without its menu, as a user who does not present sees it.
        /// </summary>
        public void SetModel() => _model.SetActive(true);

        public void ResetRotation() => ResetOrientation();

        public void ResetScale() => transform.localScale = Vector3.one;

        public void ResetOrientation() => transform.localRotation = Quaternion.identity;

        /// <summary>
        /// Turns the model so that the named side faces the player.
        /// </summary>
        public void SetView(ViewDirection direction)
        {
            Vector3[] turns = { Vector3.zero, new Vector3(0f, 180f, 0f), new Vector3(0f, 90f, 0f), new Vector3(0f, -90f, 0f), new Vector3(90f, 0f, 0f), new Vector3(-90f, 0f, 0f) };
            transform.localRotation = Quaternion.Euler(turns[(int)direction]);
        }

        public void ResetModel()
        {
            ResetTransform();
            ShowModel();
        }

        public void HideMenu() => _menu.SetActive(false);

        public void ShowMenu() => ShowMenu(true);

        /// <summary>
        /// Shows the menu, with or without its scale, orientation and view controls.
        /// </summary>
        public void ShowMenu(bool showTransformControls)
        {
            _menu.SetActive(true);
            _transformControls.SetActive(showTransformControls);
        }

        private void Awake()
        {
            _initialPosition = transform.localPosition;
        }
    }
}
