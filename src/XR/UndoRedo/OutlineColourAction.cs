/*
 * Undo and Redo each parse one stored colour string back into a Color: the old colour for Undo,
 * the new one for Redo. Apply then sets either the default highlight colour, plus the panel's
 * picker swatch, or one node's outline on the product structure panel.
 */
using UnityEngine;
using XR.ProductStructure;
using XR.Utility;

namespace XR.UndoRedo
{
    /// <summary>
    /// A change of an outline colour, the colours given as RGB strings: with no instance id and no
    /// node name it is the default highlight colour.
    /// </summary>
    public class OutlineColourAction : BaseUndoAction
    {
        private readonly int _instanceId;
        private readonly string _nodeName;
        private readonly string _newColour;
        private readonly string _oldColour;
        private readonly string _modelName;

        public OutlineColourAction(int instanceId, string nodeName, string newColour, string oldColour, string modelName)
        {
            _instanceId = instanceId;
            _nodeName = nodeName;
            _newColour = newColour;
            _oldColour = oldColour;
            _modelName = modelName;
        }

        /// <summary>
        /// The stored strings must be in the form ToRGBString writes, such as "RGB(1.000, 0.500,
        /// 0.000)", because FromRGBString drops four leading characters and one trailing character
        /// before splitting on commas.
        /// </summary>
        public override void Undo() => Apply(ColorExtensions.FromRGBString(_oldColour));

        public override void Redo() => Apply(ColorExtensions.FromRGBString(_newColour));

        private void Apply(Color colour)
        {
            // Both tests must hold. For example, id -1 with node "Bolt" still goes to the node
            // branch.
            if (_instanceId < 0 && string.IsNullOrEmpty(_nodeName))
            {
                ApplicationManager.Instance.SetDefaultHighlightColour(colour, true);
                // Keeps the panel's picker swatch matching the default colour just set.
                BaseProductStructurePanel.Instance.SetDefaultColourPickerImageColour(colour);
            }
            else
            {
                BaseProductStructurePanel.Instance.SetNodeOutlineColour(_instanceId, _modelName, _nodeName, colour);
            }
        }
    }
}
