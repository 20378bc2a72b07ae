/*
 * Pairs an input field with a submit button so the caller, passing the currently selected object
 * when return is pressed, can click the button on behalf of the focused field.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class InputSubmitPair
{
    [SerializeField] private string _pairName = "Unnamed ISPair";
    [SerializeField] private TMP_InputField _inputField;
    [SerializeField] private Button _submitButton;

    public void OnUpdateReturnDown(GameObject currentSelectedGO)
    {
        if (currentSelectedGO == _inputField.gameObject)
        {
            CallButtonMethods();
        }
    }

    public void CallButtonMethods()
    {
        Debug.LogFormat("In CallButtonMethods for {0}, clicking {1}",
            _pairName, _submitButton.name);

        // The log is written on every call, but the click only goes through when the button is
        // active in the hierarchy and interactable.
        if (_submitButton.gameObject.activeInHierarchy && _submitButton.interactable)
        {
            _submitButton.onClick.Invoke();
        }
    }
}
