using System;
using TMPro;
using UnityEngine;
using XR.General;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Base of the question dialog: it asks a question and runs the action given for Yes; No only
    /// closes it.
    /// </summary>
    public abstract class BaseQuestionDialogViewModel : MonoBehaviour
    {
        [SerializeField] private TMP_Text _questionText;

        private Action _onYes;

        public void Show(string questionText, EDialogButtons buttons, Action onYes)
        {
            _questionText.text = questionText;
            _onYes = onYes;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The Yes button: closes the dialog, then runs the action.
        /// </summary>
        public void Yes()
        {
            gameObject.SetActive(false);
            _onYes?.Invoke();
        }

        /// <summary>
        /// The No button.
        /// </summary>
        public void No() => gameObject.SetActive(false);
    }
}
