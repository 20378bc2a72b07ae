using System;
using System.Collections.Generic;
using Theorem.SwapComponent;
using UnityEngine;
using XR.CADModel;
using XR.External;
using XR.General;

namespace XR.ProductionLayout
{
    /// <summary>
    /// A model placed in a layout as a component, or a piece of scenery taken as one: its instance
    /// id and file, the box shown around it, and the ghost left where a grab took it from.
    /// </summary>
    public class BaseComponentInstance : LayoutModelInstance
    {
        private const string BoundingBoxName = "<BoundingBox>";
        private const float GhostSnappingRange = 0.25f;

        private GameObject _boundingBox;
        private Transform _ghost;
        private TransformConstraints _constraints;

        public Guid ModelId { get; set; }

        public MeshNodeViewModel MeshNodeVM { get; set; }

        public AlternativeComponentModel AlternativeComponentModel { get; set; }

        /// <summary>
        /// The names from the scenery model down to this piece.
        /// </summary>
        public string[] FullPath { get; private set; }

        public bool IsBoundingBoxShowing => _boundingBox != null && _boundingBox.activeSelf;

        /// <summary>
        /// Whether the component is being carried.
        /// </summary>
        public bool IsTracking { get; private set; }

        public bool GhostCreated => _ghost != null;

        /// <summary>
        /// How the component may be moved and turned, its limits from the rotation it first had.
        /// </summary>
        public TransformConstraints Constraints => _constraints ??= new TransformConstraints(transform.rotation);

        public Vector3 ModelUp => transform.up;

        /// <summary>
        /// The component instance on an object, added (with its path from the root) if it has none.
        /// </summary>
        public static ComponentInstance EnsureComponentInstance(GameObject target, Transform root)
        {
            ComponentInstance instance = target.GetComponent<ComponentInstance>();
            if (instance == null)
            {
                instance = target.AddComponent<ComponentInstance>();
                List<string> path = new List<string>();
                for (Transform node = target.transform; node != null && node != root.parent; node = node.parent)
                {
                    path.Insert(0, node.name);
                }
                instance.FullPath = path.ToArray();
            }
            return instance;
        }

        /// <summary>
        /// A layout component: the model file it shows and its instance id.
        /// </summary>
        public void Initialise(CADFile file, int instanceId)
        {
            CadFile = file;
            ModelId = file.Id;
            MeshNodeVM = GetComponent<MeshNodeViewModel>();
            AssignInstanceId(instanceId);
        }

        /// <summary>
        /// Gives the instance an id, or none (0) for null.
        /// </summary>
        public void AssignInstanceId(int? instanceId) => InstanceId = instanceId ?? 0;

        /// <summary>
        /// A box of the material around the component.
        /// </summary>
        public void ShowBoundingBox(Material material)
        {
            if (_boundingBox == null)
            {
                _boundingBox = new GameObject(BoundingBoxName, typeof(MeshRenderer));
                _boundingBox.transform.SetParent(transform, false);
            }
            Bounds bounds = GetBounds();
            _boundingBox.transform.position = bounds.center;
            _boundingBox.transform.rotation = Quaternion.identity;
            _boundingBox.transform.localScale = Vector3.Scale(bounds.size, Inverse(transform.lossyScale));
            _boundingBox.GetComponent<MeshRenderer>().material = material;
            _boundingBox.SetActive(true);
        }

        public void HideBoundingBox()
        {
            if (_boundingBox != null)
            {
                _boundingBox.SetActive(false);
            }
        }

        public void SetTracking(bool isTracking) => IsTracking = isTracking;

        /// <summary>
        /// Leaves a ghost where the component is, for it to snap back to.
        /// </summary>
        public void StartGhostsOnGrab()
        {
            _ghost = new GameObject(name + " Ghost").transform;
            _ghost.SetParent(transform.parent, false);
            _ghost.localPosition = transform.localPosition;
            _ghost.localRotation = transform.localRotation;
        }

        public bool IsComponentInSnappingRange() => Vector3.Distance(transform.position, _ghost.position) <= GhostSnappingRange;

        public void ResetToGhost()
        {
            transform.position = _ghost.position;
            transform.rotation = _ghost.rotation;
        }

        /// <summary>
        /// A piece of scenery goes back to its ghost's place under its own parent.
        /// </summary>
        public void ResetSceneryToGhost()
        {
            transform.localPosition = _ghost.localPosition;
            transform.localRotation = _ghost.localRotation;
        }

        public void StopGhosts()
        {
            if (_ghost != null)
            {
                Destroy(_ghost.gameObject);
                _ghost = null;
            }
        }

        /// <summary>
        /// The world box around the component's meshes.
        /// </summary>
        public Bounds GetBounds()
        {
            Bounds? bounds = null;
            foreach (MeshFilter mesh in GetComponentsInChildren<MeshFilter>())
            {
                Bounds box = bounds ?? mesh.GetComponent<Renderer>().bounds;
                box.Encapsulate(mesh.GetComponent<Renderer>().bounds);
                bounds = box;
            }
            return bounds ?? new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>
        /// The size of the component along its own axes, in the world's units.
        /// </summary>
        public Vector3 GetWorldBounds() => Vector3.Scale(LocalBounds().size, transform.lossyScale);

        /// <summary>
        /// The centre of the component's lowest face, in the world.
        /// </summary>
        public Vector3 GetLowerCentre()
        {
            Bounds local = LocalBounds();
            Vector3 lowest = transform.TransformPoint(local.center);
            for (int face = 0; face < 6; face++)
            {
                Vector3 offset = Vector3.zero;
                offset[face % 3] = face < 3 ? local.extents[face % 3] : -local.extents[face % 3];
                Vector3 centre = transform.TransformPoint(local.center + offset);
                if (face == 0 || centre.y < lowest.y)
                {
                    lowest = centre;
                }
            }
            return lowest;
        }

        /// <summary>
        /// The box around the component's meshes in its own space.
        /// </summary>
        private Bounds LocalBounds()
        {
            Bounds? bounds = null;
            foreach (MeshFilter mesh in GetComponentsInChildren<MeshFilter>())
            {
                Bounds meshBounds = mesh.sharedMesh.bounds;
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 point = meshBounds.center + Vector3.Scale(meshBounds.extents, new Vector3((corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1));
                    Vector3 local = transform.InverseTransformPoint(mesh.transform.TransformPoint(point));
                    Bounds box = bounds ?? new Bounds(local, Vector3.zero);
                    box.Encapsulate(local);
                    bounds = box;
                }
            }
            return bounds ?? new Bounds(Vector3.zero, Vector3.zero);
        }

        private static Vector3 Inverse(Vector3 scale) => new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z);
    }
}
