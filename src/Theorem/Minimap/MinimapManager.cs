using UnityEngine;
using XR.Assembly;

namespace Theorem.Minimap
{
    /// <summary>
    /// The minimap: a camera looking down on the shown model.
    /// </summary>
    public class MinimapManager : MonoBehaviour
    {
        [SerializeField] private GameObject _minimap;
        [SerializeField] private Camera _mapCamera;

        public static MinimapManager Instance { get; private set; }

        public void SetMinimapAvailability(bool isAvailable) => _minimap.SetActive(isAvailable);

        /// <summary>
        /// Puts the map camera above the shown model, high enough to see all of it.
        /// </summary>
        public void UpdateMapRender()
        {
            if (AssemblyManager.Instance.RootNode != null)
            {
                Bounds model = AssemblyManager.Instance.RootNode.RendererBounds;
                _mapCamera.transform.position = model.center + Vector3.up * (model.extents.magnitude * 2f);
                _mapCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
