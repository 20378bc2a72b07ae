using UnityEngine;

namespace XR.MultiUserClient
{
    /// <summary>
    /// The pins users place with their pointers, kept under this object.
    /// </summary>
    public class PointerPlacementBehaviour : MonoBehaviour
    {
        public static PointerPlacementBehaviour Instance { get; private set; }

        public void ClearPointerPins()
        {
            foreach (Transform pin in transform)
            {
                Destroy(pin.gameObject);
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
