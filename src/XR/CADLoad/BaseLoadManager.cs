using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using XR.Assembly;
using XR.CADModel;
using XR.External;

namespace XR.CADLoad
{
    /// <summary>
    /// Loads a model: downloads its file through the file cache on a worker thread, then builds its
    /// component tree on the main thread, a few lines of the file a frame. A model file has a line
    /// a statement: "part PATH" starts a component (its path of names under the model), "mesh NAME
    /// X Y Z SX SY SZ" adds a box-shaped MESH_ node at a position with a size to the current
    /// component, and "axis X Y Z" turns the model; other lines are the server's.
    /// </summary>
    public class BaseLoadManager : MonoBehaviour
    {
        [SerializeField] private int _linesPerFrame = 4;
        [SerializeField] private int _modelLayer;

        private readonly ConcurrentQueue<(IEnumerator, TaskCompletionSource<GameObject>)> _builds = new ConcurrentQueue<(IEnumerator, TaskCompletionSource<GameObject>)>();
        private (IEnumerator steps, TaskCompletionSource<GameObject> built) _building;
        private CancellationTokenSource _cancel = new CancellationTokenSource();

        public static BaseLoadManager Instance { get; private set; }

        public bool IsComplete { get; private set; } = true;

        /// <summary>
        /// Whether a load runs that can be cancelled, and whether the last load failed.
        /// </summary>
        public bool CanCancel => !IsComplete;
        public bool IsError { get; private set; }

        public async Task<LoadManagerResult> ManageAsync(CADFile file)
        {
            CancellationTokenSource cancel = new CancellationTokenSource();
            _cancel = cancel;
            IsComplete = false;
            IsError = false;
            try
            {
                await BuildAsync(file, true, cancel.Token);
                return new LoadManagerResult(string.Empty);
            }
            catch (Exception e)
            {
                IsError = true;
                return new LoadManagerResult(cancel.IsCancellationRequested ? "The load of " + file.Name + " was cancelled." : "Could not load " + file.Name + ": " + e.Message);
            }
            finally
            {
                IsComplete = true;
            }
        }

        /// <summary>
        /// Loads a model as a component of the shown one (a layout's): its tree is built under a
        /// new root object, which the task gives, and the shown model stays as it is.
        /// </summary>
        public Task<GameObject> LoadComponentAsync(CADFile file) => BuildAsync(file, false, CancellationToken.None);

        public void CancelLoad() => _cancel.Cancel();

        /// <summary>
        /// Drops any build that has not started.
        /// </summary>
        public void Clear()
        {
            while (_builds.TryDequeue(out _))
            {
            }
        }

        /// <summary>
        /// Puts a model and everything under it on the model layer.
        /// </summary>
        public void SetModelLayers(Transform root)
        {
            foreach (Transform node in root.GetComponentsInChildren<Transform>(true))
            {
                node.gameObject.layer = _modelLayer;
            }
        }

        private async Task<GameObject> BuildAsync(CADFile file, bool isAssembly, CancellationToken token)
        {
            string path = await Managers.Get<FileCacheManager>().GetFileAsync(file, token);
            string[] lines = await File.ReadAllLinesAsync(path, token);
            TaskCompletionSource<GameObject> built = new TaskCompletionSource<GameObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            _builds.Enqueue((BuildModel(file, lines, isAssembly, token, built), built));
            return await built.Task;
        }

        /// <summary>
        /// The assembly (the shown model) is handed to the assembly manager with its components.
        /// </summary>
        private IEnumerator BuildModel(CADFile file, string[] lines, bool isAssembly, CancellationToken token, TaskCompletionSource<GameObject> built)
        {
            ApplicationManager.Instance.ProgressIndicator.ShowProgress("Loading " + file.Name);
            GameObject root = new GameObject("Root");
            MeshNodeViewModel top = Node(file.Name, root.transform);
            MeshNodeViewModel component = top;
            Quaternion axisRotation = Quaternion.identity;
            for (int i = 0; i < lines.Length; i++)
            {
                if (token.IsCancellationRequested)
                {
                    Destroy(root);
                    built.SetCanceled();
                    yield break;
                }
                string[] words = lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                switch (words.Length > 0 ? words[0] : "")
                {
                    case "axis":
                        axisRotation = Quaternion.Euler(Vector(words, 1));
                        break;
                    case "part":
                        component = top;
                        foreach (string name in words[1].Split('/'))
                        {
                            Transform child = component.transform.Find(name);
                            component = child != null ? child.GetComponent<MeshNodeViewModel>() : Node(name, component.transform);
                        }
                        if (isAssembly)
                        {
                            AssemblyDictionary.Instance.Add(component);
                        }
                        break;
                    case "mesh":
                        MeshNode("MESH_" + words[1], component.transform, Vector(words, 2), Vector(words, 5));
                        break;
                }
                ApplicationManager.Instance.ProgressIndicator.SetProgress((i + 1f) / lines.Length);
                yield return null;
            }
            if (isAssembly)
            {
                AssemblyManager.Instance.SetAssembly(file, root, top, axisRotation);
            }
            built.SetResult(root);
        }

        private static MeshNodeViewModel Node(string name, Transform parent)
        {
            GameObject node = new GameObject(name);
            node.transform.SetParent(parent, false);
            return node.AddComponent<MeshNodeViewModel>();
        }

        private static void MeshNode(string name, Transform parent, Vector3 position, Vector3 size)
        {
            GameObject node = new GameObject(name);
            node.transform.SetParent(parent, false);
            node.transform.localPosition = position;
            Mesh mesh = BoxMesh(size);
            node.AddComponent<MeshFilter>().sharedMesh = mesh;
            node.AddComponent<MeshRenderer>();
            node.AddComponent<MeshCollider>().sharedMesh = mesh;
        }

        /// <summary>
        /// A box of the size about its centre: eight corners, two triangles a face.
        /// </summary>
        private static Mesh BoxMesh(Vector3 size)
        {
            Vector3[] corners = new Vector3[8];
            for (int corner = 0; corner < 8; corner++)
            {
                corners[corner] = Vector3.Scale(size / 2f, new Vector3((corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1));
            }
            int[] faces = { 0, 1, 3, 2, 4, 6, 7, 5, 0, 4, 5, 1, 2, 3, 7, 6, 0, 2, 6, 4, 1, 5, 7, 3 };
            List<int> triangles = new List<int>();
            for (int face = 0; face < faces.Length; face += 4)
            {
                triangles.AddRange(new[] { faces[face], faces[face + 1], faces[face + 2], faces[face], faces[face + 2], faces[face + 3] });
            }
            return new Mesh { bounds = new Bounds(Vector3.zero, size), vertices = corners, triangles = triangles.ToArray() };
        }

        private static Vector3 Vector(string[] words, int first)
        {
            float Number(int index) => float.Parse(words[index], CultureInfo.InvariantCulture);
            return new Vector3(Number(first), Number(first + 1), Number(first + 2));
        }

        /// <summary>
        /// Builds the queued models, a few file lines a frame; a build that fails ends its load.
        /// </summary>
        private void Update()
        {
            for (int step = 0; step < _linesPerFrame; step++)
            {
                if (_building.steps == null && !_builds.TryDequeue(out _building))
                {
                    return;
                }
                try
                {
                    if (!_building.steps.MoveNext())
                    {
                        _building = default;
                    }
                }
                catch (Exception e)
                {
                    _building.built.TrySetException(e);
                    _building = default;
                }
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
