using UnityEngine;

namespace MeshLineRenderer
{
    /// <summary>
    /// The lines drawn on the model, kept under this object.
    /// </summary>
    public class DrawMeshLineManager : MonoBehaviour
    {
        public static DrawMeshLineManager Instance { get; private set; }

        public void EraseLines()
        {
            foreach (Transform line in transform)
            {
                Destroy(line.gameObject);
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
