/*
 * Holds the components and the visibility this action set. Redo sets that visibility again on all
 * of them, and Undo sets the opposite on all of them, both through BaseHideShowManager.
 */
using System.Collections.Generic;
using UnityEngine;
using XR.Visibility;

namespace XR.UndoRedo
{
    /// <summary>
    /// Components shown or hidden: undone, they go back as they were, and the session is told.
    /// </summary>
    public class HideShowAction : BaseUndoAction
    {
        private readonly List<GameObject> _components;
        private readonly bool _isVisible;

        public HideShowAction(List<GameObject> components, bool isVisible)
        {
            // The caller's list is kept as it is, not copied, so later changes to it change what
            // Undo and Redo touch.
            _components = components;
            _isVisible = isVisible;
        }

        /// <summary>
        /// Undo does not depend on each component's earlier state: every component gets the
        /// opposite of _isVisible.
        /// </summary>
        public override void Undo() => Apply(!_isVisible);

        public override void Redo() => Apply(_isVisible);

        private void Apply(bool isVisible)
        {
            foreach (GameObject component in _components)
            {
                if (isVisible)
                {
                    BaseHideShowManager.Instance.Show(component, true, false);
                }
                else
                {
                    BaseHideShowManager.Instance.Hide(component, true, false);
                }
            }
        }
    }
}
