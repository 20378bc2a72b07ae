/*
 * AddToGroup attaches a GroupedComponent to the component instance. It gives the member a child
 * indicator object sized to the instance's bounds and registers it under the group index. Each
 * member removes itself from its list when destroyed. SetGroupingVisibility shows or hides every
 * indicator in one group. A lookup for a group index with no members returns a fresh empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// The layout's groups of components: each member has a box of the group's material around
    /// it, shown while the group is pointed at.
    /// </summary>
    public class GroupingManager : MonoBehaviour
    {
        [SerializeField] private Material _groupMaterial;

        private readonly Dictionary<int, List<GroupedComponent>> _groups = new Dictionary<int, List<GroupedComponent>>();

        public static GroupingManager Instance { get; private set; }

        /// <summary>
        /// Puts a component in a group, with its indicator box hidden.
        /// </summary>
        public void AddToGroup(ComponentInstance instance, int groupIndex)
        {
            // Each call adds a new GroupedComponent and a new indicator, so adding one instance
            // twice gives it two entries in the group.
            GroupedComponent member = instance.gameObject.AddComponent<GroupedComponent>();
            member.ComponentInstance = instance;
            member.GroupedIndex = groupIndex;
            GameObject indicator = new GameObject("GroupIndicator", typeof(MeshRenderer));
            // Parented without keeping world values, then moved to the centre of the bounds, which
            // is used as a world position.
            indicator.transform.SetParent(instance.transform, false);
            Bounds bounds = instance.GetBounds();
            indicator.transform.position = bounds.center;
            member.SetGroupingIndicator(indicator);
            member.SetRendererMaterial(_groupMaterial);
            member.SetDimensions(bounds.size);
            member.SetGroupingIndicatorVisibility(false);
            // The callback looks the list up by index when it runs. The list is created just
            // below, in this same call, so it exists before any member can be destroyed.
            member.SetOnDestroyAction(removed => _groups[groupIndex].Remove(removed));
            if (!_groups.ContainsKey(groupIndex))
            {
                _groups[groupIndex] = new List<GroupedComponent>();
            }
            _groups[groupIndex].Add(member);
        }

        /// <summary>
        /// A missing group gives a new list that is not stored, so adding to that list does not put
        /// anything in a group.
        /// </summary>
        public List<GroupedComponent> GetGroupedCollection(int groupIndex) => _groups.TryGetValue(groupIndex, out List<GroupedComponent> members) ? members : new List<GroupedComponent>();

        public int GetGroupedCollectionCount(int groupIndex) => GetGroupedCollection(groupIndex).Count;

        public void SetGroupingVisibility(int groupIndex, bool isVisible)
        {
            foreach (GroupedComponent member in GetGroupedCollection(groupIndex))
            {
                member.SetGroupingIndicatorVisibility(isVisible);
            }
        }

        /// <summary>
        /// The world box around the components.
        /// </summary>
        public Bounds CalculateCollectiveBounds(List<ComponentInstance> instances)
        {
            // Starts from the first box, so an empty list throws; the first box is then
            // encapsulated again, which has no effect. Boxes of size 2 at (0,0,0) and (3,0,0) give
            // centre (1.5,0,0) and size (5,2,2).
            Bounds bounds = instances[0].GetBounds();
            foreach (ComponentInstance instance in instances)
            {
                bounds.Encapsulate(instance.GetBounds());
            }
            return bounds;
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
