using System;
using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The production layout being shown; present only in a layout experience. It unlocks and
    /// deletes its components and keeps whether moves go in steps.
    /// </summary>
    public class LayoutBehaviour : MonoBehaviour
    {
        [SerializeField] private bool _isTableTop;

        public static LayoutBehaviour Instance { get; private set; }

        /// <summary>
        /// A layout shown at table-top scale, where only the models can be measured.
        /// </summary>
        public bool IsTableTop => _isTableTop;

        /// <summary>
        /// Whether a grabbed component moves in steps of the increment.
        /// </summary>
        public bool IncrementMove { get; private set; }

        /// <summary>
        /// Whether a hand tool is in the user's hand.
        /// </summary>
        public bool IsToolMode { get; private set; }

        /// <summary>
        /// Told of a component's instance id when it is locked (true) or unlocked (false).
        /// </summary>
        public event Action<int, bool> OnComponentLockedStateChanged;

        public void SetIncrementModeOn() => IncrementMove = true;

        public void ToolMode(bool isOn) => IsToolMode = isOn;

        /// <summary>
        /// The component becomes movable.
        /// </summary>
        public void ComponentUnlocked(int instanceId)
        {
            ComponentManager.Instance.GetLayoutDataById(instanceId).Type = ComponentType.Movable;
            OnComponentLockedStateChanged?.Invoke(instanceId, false);
        }

        /// <summary>
        /// Every component of the group becomes movable.
        /// </summary>
        public void ComponentGroupUnlock(int groupIndex)
        {
            foreach (GroupedComponent member in GroupingManager.Instance.GetGroupedCollection(groupIndex).ToArray())
            {
                ComponentUnlocked(member.ComponentInstance.InstanceId);
            }
        }

        /// <summary>
        /// Takes the component out of the layout.
        /// </summary>
        public void DeleteComponentByInstance(ComponentInstance instance)
        {
            ComponentManager.Instance.RemoveLayoutData(instance.InstanceId);
            Destroy(instance.gameObject);
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
