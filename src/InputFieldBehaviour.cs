/*
 * Wraps a TextMeshPro input field so that while it has focus, the desktop gesture manager's
 * InputFieldFocused flag is set, and that manager's Update then ignores gameplay input. Setup is
 * lazy and guarded by a flag, so the properties and methods work even if called before Awake.
 * Selecting the field sets the flag; ending the edit or deselecting clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using TMPro;
using XR.General;

[RequireComponent(typeof(TMP_InputField))]
public class InputFieldBehaviour : XR.UI.BaseTSInputField
{
    private TMP_InputField _inputField;
    /// <summary>
    /// Initialises on first use, so the field is available even if accessed before Awake.
    /// </summary>
    public TMP_InputField InputField { get { Initialise(); return _inputField; } }
    public override string text { get { return InputField.text; } set { InputField.text = value; } }
    /// <summary>
    /// Maps interactable to the component's enabled state.
    /// </summary>
    public override bool interactable { get { return InputField.enabled; } set { InputField.enabled = value; } }

    private GestureManagerDesktop _gestureManager;

    private bool _hasInitialised = false;
    public override void SetTextWithoutNotify(string text)
    {
        InputField.SetTextWithoutNotify(text);
    }

    private void Awake()
    {
        Initialise();
    }

    private void Initialise()
    {
        if (_hasInitialised)
        {
            return;
        }

        _inputField = GetComponent<TMP_InputField>();
        // Null when the active gesture manager is not the desktop one; the focus callbacks then do
        // nothing.
        _gestureManager = BaseGestureManager.Instance as GestureManagerDesktop;

        if (_inputField != null)
        {
            _inputField.onSelect.AddListener(OnInputFieldSelected);
            // Both end-edit and deselect clear the flag, so submitting with return also gives
            // controls back.
            _inputField.onEndEdit.AddListener(OnInputFieldDeselected);
            _inputField.onDeselect.AddListener(OnInputFieldDeselected);
        }
        else
        {
            Debug.LogError("InputFieldBehaviour couldn't find an InputField");
        }

        _hasInitialised = true;
    }

    public void SetInputFieldSelected()
    {
        Initialise();
        // The handler is also called directly, so the flag is set whether or not the field's
        // onSelect fires.
        EventSystem.current.SetSelectedGameObject(gameObject, null);
        OnInputFieldSelected(_inputField.text);
    }

    private void OnInputFieldSelected(string text)
    {
        if (_gestureManager != null)
        {
            _gestureManager.InputFieldFocused = true;
        }
    }

    private void OnInputFieldDeselected(string text)
    {
        if (_gestureManager != null)
        {
            _gestureManager.InputFieldFocused = false;
        }
    }
}
