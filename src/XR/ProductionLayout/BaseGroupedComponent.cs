using System;
using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// This base class is used to represent a component that is part of a group, defined by
    /// GroupedComponentBuilder.
    /// </summary>
    public class BaseGroupedComponent : MonoBehaviour
    {
        /// <summary>
        /// Invoked with this cast to GroupedComponent; for a plain BaseGroupedComponent the
        /// argument is null.
        /// </summary>
        private Action<GroupedComponent> _onDestroyAction;
        private GameObject _groupingIndicator;
        private MeshRenderer _meshRenderer;
        private bool _groupedComponentVisible = true;
        private int _groupedIndex;

        protected virtual Vector3 Padding => Vector3.zero;

        public ComponentInstance ComponentInstance { get; set; }

        public bool IsGroupedComponentVisible => _groupedComponentVisible;

        public int GroupedIndex { get => _groupedIndex; set => _groupedIndex = value; }

        /// <summary>
        /// Sets the action that will be called when the grouped component gets destroyed
        /// </summary>
        /// <param name="destroyAction"></param>
        public void SetOnDestroyAction(Action<GroupedComponent> destroyAction)
        {
            _onDestroyAction = destroyAction;
        }

        /// <summary>
        /// Sets the gameobject that will be used to indictate that this component is part of a group.
        /// This gameobject will typically be a visual box that surrounds all of the different components in the group.
        /// </summary>
        /// <param name="groupingIndicator"></param>
        public void SetGroupingIndicator(GameObject groupingIndicator)
        {
            _groupingIndicator = groupingIndicator;
            // Must be called before SetRendererMaterial, SetDimensions, GetCurrentMaterialColour
            // or visibility changes, which use these fields unchecked.
            _meshRenderer = _groupingIndicator.GetComponent<MeshRenderer>();
        }

        /// <summary>
        /// Sets the renderer's material
        /// </summary>
        /// <param name="material"></param>
        public void SetRendererMaterial(Material material)
        {
            // Setting .material gives this renderer its own material copy.
            _meshRenderer.material = material;
        }

        /// <summary>
        /// Sets the dimensions of the group indicator using a vector3 consisting of width, height, and length
        /// </summary>
        /// <param name="dimensions"></param>
        public void SetDimensions(Vector3 dimensions)
        {
            // Padding is added per axis, e.g. dimensions (1, 2, 3) with padding 0.1 on each axis
            // gives a scale of (1.1, 2.1, 3.1).
            _groupingIndicator.transform.localScale = dimensions + Padding;
        }

        public Color GetCurrentMaterialColour()
        {
            return _meshRenderer.material.color;
        }

        /// <summary>
        /// Turns group indicator on or off using a boolean. This does nothing if this component is not part of a
        /// group, indicated by _groupedComponentVisible
        /// </summary>
        public void SetGroupingIndicatorVisibility(bool visibility)
        {
            // When the component is hidden the indicator keeps its current enabled state.
            if (_groupedComponentVisible)
            {
                _meshRenderer.enabled = visibility;
            }
        }

        /// <summary>
        /// Turns grouped component visibility on or off using a boolean. If this is false, the component cannot be selected
        /// as it is ignored by the masking shader
        /// </summary>
        public void SetGroupedComponentVisibility(bool visibility)
        {
            _groupedComponentVisible = visibility;
        }

        private void OnDestroy()
        {
            // The callback runs before the indicator is destroyed, so listeners can still see it.
            _onDestroyAction?.Invoke(this as GroupedComponent);
            if (_groupingIndicator != null)
            {
                Destroy(_groupingIndicator);
            }
        }
    }
}
