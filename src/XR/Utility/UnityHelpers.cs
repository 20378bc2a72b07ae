/*
 * Sets the layer of each object in the list; Unity's layer setter leaves the objects' children as
 * they are.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XR.Utility
{
    /// <summary>
    /// Helpers over engine objects.
    /// </summary>
    public static class UnityHelpers
    {
        public static void SetObjectsToLayer(List<GameObject> objects, int layer)
        {
            foreach (GameObject target in objects)
            {
                target.layer = layer;
            }
        }
    }
}
