using UnityEngine;
using UnityEngine.UI;
using XR.Assembly;
using XR.General;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The layout's interaction menu: its Grab and Delete toggles turn grabbing components and
    /// deleting them with a click on and off.
    /// </summary>
    public class InteractionMenuLayoutManager : MonoBehaviour
    {
        [SerializeField] private Toggle _grabToggle;
        [SerializeField] private GrabBehaviour _grabBehaviour;
        [SerializeField] private DeleteBehaviour _deleteBehaviour;

        public static InteractionMenuLayoutManager Instance { get; private set; }

        public void SetGrabModeToggle(bool isOn) => _grabToggle.isOn = isOn;

        public void SetGrabMode(bool isOn)
        {
            if (isOn)
            {
                _grabBehaviour.EnableGrab();
            }
            else
            {
                _grabBehaviour.DisableGrab();
            }
        }

        public void SetDeleteMode(bool isOn)
        {
            if (isOn)
            {
                _deleteBehaviour.EnableDelete(DeleteFocusedComponent);
            }
            else
            {
                _deleteBehaviour.DisableDelete();
            }
        }

        /// <summary>
        /// Deletes the component clicked on, where it can be deleted: not the main layout model,
        /// and only a movable component or one with no layout data.
        /// </summary>
        private void DeleteFocusedComponent()
        {
            GameObject focused = BaseGazeManager.Instance.FocusedObject;
            ComponentInstance instance = focused != null ? focused.GetComponentInParent<ComponentInstance>() : null;
            SceneryAssembly scenery = focused != null ? focused.GetComponentInParent<SceneryAssembly>() : null;
            if (instance == null || (scenery != null && ReferenceEquals(scenery.CadFile, AssemblyManager.Instance.CadFile)))
            {
                return;
            }
            LayoutComponent layoutData = ComponentManager.Instance.GetLayoutData(instance.gameObject);
            if (layoutData == null || layoutData.Type == ComponentType.Movable)
            {
                LayoutBehaviour.Instance.DeleteComponentByInstance(instance);
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
