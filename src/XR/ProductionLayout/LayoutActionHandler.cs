using System;
using System.Collections.Generic;
using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Performs the shared layout actions on this user's layout: its point clouds, by instance,
    /// and the scan project open.
    /// </summary>
    public class LayoutActionHandler : MonoBehaviour
    {
        public Dictionary<int, (Guid Id, uint ReadOneInEveryX)> PointClouds { get; } = new Dictionary<int, (Guid, uint)>();

        public string CintooProject { get; private set; }

        public void PointCloudAdd(int instanceId, Guid id, uint readOneInEveryX) => PointClouds[instanceId] = (id, readOneInEveryX);

        public void PointCloudRemove(int instanceId) => PointClouds.Remove(instanceId);

        public void SetCintooProject(string projectId) => CintooProject = projectId;
    }
}
