using System;

namespace XR.General
{
    /// <summary>
    /// Shows an error to the user; closing it runs the close action.
    /// </summary>
    public interface IErrorDisplay
    {
        void ShowError(string title, string message);

        void SetCloseAction(Action closeAction);
    }
}
