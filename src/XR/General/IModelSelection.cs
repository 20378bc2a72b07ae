using System;
using UnityEngine;
using XR.External;

namespace XR.General
{
    /// <summary>
    /// The model selection menu.
    /// </summary>
    public interface IModelSelection
    {
        /// <summary>
        /// A model was picked with one of its experiences, or with none to visualise it.
        /// </summary>
        event Action<CADFile, Experience, bool, Action<Transform>> ModelSelected;

        event Action ExitScene;

        void Show();

        void EnableMenu();

        void SelectedModelLoaded(CADFile file);
    }
}
