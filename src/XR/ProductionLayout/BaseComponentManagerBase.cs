using System.Collections.Generic;
using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The layout's components: they hang under this object, and their layout data is kept by
    /// instance id.
    /// </summary>
    public abstract class BaseComponentManagerBase : MonoBehaviour
    {
        private readonly Dictionary<int, LayoutComponent> _layoutData = new Dictionary<int, LayoutComponent>();

        public static ComponentManager Instance { get; private set; }

        public void AddLayoutData(LayoutComponent layoutData) => _layoutData[layoutData.InstanceId] = layoutData;

        public void RemoveLayoutData(int instanceId) => _layoutData.Remove(instanceId);

        public LayoutComponent GetLayoutDataById(int instanceId) => _layoutData.TryGetValue(instanceId, out LayoutComponent layoutData) ? layoutData : null;

        /// <summary>
        /// The layout data of the component on the object; null for anything else, scenery too.
        /// </summary>
        public LayoutComponent GetLayoutData(GameObject component)
        {
            ComponentInstance instance = component.GetComponent<ComponentInstance>();
            return instance != null ? GetLayoutDataById(instance.InstanceId) : null;
        }

        protected virtual void Awake()
        {
            Instance = this as ComponentManager;
        }
    }
}
