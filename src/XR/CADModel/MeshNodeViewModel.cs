using UnityEngine;
using XR.General;

namespace XR.CADModel
{
    /// <summary>
    /// A node of a loaded model: the model itself, or one of its components, over its MESH_ nodes.
    /// The pointer on a MESH_ node is on the component that owns it.
    /// </summary>
    public class MeshNodeViewModel : MonoBehaviour, IGazeEnterExitHandler
    {
        public string InstanceName => name;

        /// <summary>
        /// The world box around everything drawn under this node.
        /// </summary>
        public Bounds RendererBounds
        {
            get
            {
                Bounds? bounds = null;
                foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
                {
                    Bounds box = bounds ?? renderer.bounds;
                    box.Encapsulate(renderer.bounds);
                    bounds = box;
                }
                return bounds ?? new Bounds(transform.position, Vector3.zero);
            }
        }

        /// <summary>
        /// The centre of what is drawn under this node, in the node's own space.
        /// </summary>
        public Vector3 CentreR => transform.InverseTransformPoint(RendererBounds.center);

        public void SetParent(Transform parent, bool worldPositionStays = false) => transform.SetParent(parent, worldPositionStays);

        public string GetName() => InstanceName;

        /// <summary>
        /// The viewer's gaze actions show the part's name; the node keeps no hover state.
        /// </summary>
        public void OnGazeEnter(IGazeRay ray)
        {
        }

        public void OnGazeExit(IGazeRay ray)
        {
        }
    }
}
