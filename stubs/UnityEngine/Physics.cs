// Stand-in for the Unity engine's cameras, colliders and raycasts: rays from the camera through a
// screen point, tested against the world boxes of the colliders (and a mesh collider's triangles),
// with layer masks; and what is drawn: renderers, meshes, materials, sprites and the animator.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A set of layers, one bit a layer.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        internal static readonly string[] _layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        [SerializeField] private int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask._mask;

        public static implicit operator LayerMask(int mask) => new LayerMask { _mask = mask };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_layerNames, layerName);
    }

    /// <summary>
    /// What a camera draws behind everything.
    /// </summary>
    public enum CameraClearFlags
    {
        Skybox,
        SolidColor
    }

    /// <summary>
    /// A camera: a perspective view of 60 degrees over the whole screen.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float _fieldOfView = 60f;

        public CameraClearFlags clearFlags { get; set; }

        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), camera => camera.enabled && camera.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(_fieldOfView * Mathf.Deg2Rad / 2f);
            float x = (2f * position.x / Screen.width - 1f) * tan * Screen.width / Screen.height;
            float y = (2f * position.y / Screen.height - 1f) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        /// <summary>
        /// Takes the other camera's settings: here its field of view.
        /// </summary>
        public void CopyFrom(Camera other) => _fieldOfView = other._fieldOfView;
    }

    /// <summary>
    /// A shape that raycasts hit.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public abstract Bounds bounds { get; }
    }

    /// <summary>
    /// A box collider: its world bounds hold the transformed box.
    /// </summary>
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _center;
        [SerializeField] private Vector3 _size = Vector3.one;

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        public override Bounds bounds => WorldBox(transform, new Bounds(_center, _size));

        /// <summary>
        /// The world box around a local box of a transform.
        /// </summary>
        internal static Bounds WorldBox(Transform transform, Bounds local)
        {
            Bounds box = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 point = local.center + Vector3.Scale(local.extents, new Vector3((corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1));
                box.Encapsulate(new Bounds(transform.TransformPoint(point), Vector3.zero));
            }
            return box;
        }
    }

    /// <summary>
    /// A collider of the shape of a mesh: a raycast hits its triangles.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds => BoxCollider.WorldBox(transform, sharedMesh.bounds);

        /// <summary>
        /// The nearest triangle that the ray goes through, as its index, or -1 for none.
        /// </summary>
        internal int HitTriangle(Ray ray, out float distance)
        {
            int hitTriangle = -1;
            distance = float.MaxValue;
            int[] triangles = sharedMesh.triangles;
            for (int triangle = 0; triangle < triangles.Length / 3; triangle++)
            {
                Vector3 a = transform.TransformPoint(sharedMesh.vertices[triangles[triangle * 3]]);
                Vector3 edge1 = transform.TransformPoint(sharedMesh.vertices[triangles[triangle * 3 + 1]]) - a;
                Vector3 edge2 = transform.TransformPoint(sharedMesh.vertices[triangles[triangle * 3 + 2]]) - a;
                Vector3 p = Vector3.Cross(ray.direction, edge2);
                float determinant = Vector3.Dot(edge1, p);
                if (Math.Abs(determinant) < 1e-10f)
                {
                    continue;
                }
                Vector3 s = ray.origin - a, q = Vector3.Cross(s, edge1);
                float u = Vector3.Dot(s, p) / determinant, v = Vector3.Dot(ray.direction, q) / determinant;
                float along = Vector3.Dot(edge2, q) / determinant;
                if (u >= 0f && v >= 0f && u + v <= 1f && along >= 0f && along < distance)
                {
                    distance = along;
                    hitTriangle = triangle;
                }
            }
            return hitTriangle;
        }
    }

    /// <summary>
    /// What a raycast hit.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public int triangleIndex { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>
    /// Raycasts against the active colliders' world bounds.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// The nearest collider that the ray enters within maxDistance, on a layer in the mask.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (GameObject root in EngineHost.Roots())
            {
                foreach (Collider collider in root.GetComponentsInChildren<Collider>())
                {
                    int triangle = -1;
                    if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                        && Enter(ray, collider.bounds, out float distance, out Vector3 normal)
                        && (!(collider is MeshCollider mesh) || (triangle = mesh.HitTriangle(ray, out distance)) >= 0)
                        && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                    {
                        hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, normal = normal, distance = distance, collider = collider, triangleIndex = triangle };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        private static bool Enter(Ray ray, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float exit = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                if (Math.Abs(direction) < 1e-8f)
                {
                    if (origin < box.min[axis] || origin > box.max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float near = (box.min[axis] - origin) / direction, far = (box.max[axis] - origin) / direction;
                if (near > far)
                {
                    (near, far) = (far, near);
                }
                if (near > distance)
                {
                    distance = near;
                    normal = Vector3.zero;
                    normal[axis] = -Math.Sign(direction);
                }
                exit = Math.Min(exit, far);
            }
            return normal != Vector3.zero && distance <= exit;
        }
    }

    /// <summary>
    /// Base of the components that draw something; nothing is drawn here.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>
        /// What it is drawn with.
        /// </summary>
        public Material material { get; set; }

        /// <summary>
        /// The world box around what it draws: the mesh of the object's MeshFilter.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? BoxCollider.WorldBox(transform, filter.sharedMesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    /// <summary>
    /// The shape of a model part: its local box, vertices and triangles (three vertex indices each).
    /// </summary>
    public class Mesh : Object
    {
        public Bounds bounds { get; set; }

        public Vector3[] vertices { get; set; }

        public int[] triangles { get; set; }
    }

    /// <summary>
    /// What a renderer draws with: its colours by property name ("_Color" is the main one).
    /// </summary>
    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, Color> _colors = new System.Collections.Generic.Dictionary<string, Color>();

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source) : this(source.name)
        {
            foreach (var pair in source._colors)
            {
                _colors[pair.Key] = pair.Value;
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string property) => _colors.TryGetValue(property, out Color value) ? value : Color.white;

        public void SetColor(string property, Color value) => _colors[property] = value;
    }

    /// <summary>
    /// Plays an object's animations: here it holds the parameters that pick them.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly System.Collections.Generic.Dictionary<string, int> _integers = new System.Collections.Generic.Dictionary<string, int>();

        public void SetInteger(string name, int value) => _integers[name] = value;

        public int GetInteger(string name) => _integers.TryGetValue(name, out int value) ? value : 0;
    }

    /// <summary>
    /// A picture for the UI.
    /// </summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    /// <summary>
    /// Holds the mesh that the object's renderer draws.
    /// </summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>
    /// Draws the object's mesh.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// A line through a list of points.
    /// </summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] _positions = new Vector3[2];

        public float startWidth { get; set; }

        public float endWidth { get; set; }

        public int positionCount
        {
            get { return _positions.Length; }
            set { System.Array.Resize(ref _positions, value); }
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }
}
