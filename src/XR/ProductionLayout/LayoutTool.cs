using UnityEngine;

namespace XR.ProductionLayout
{
    /// <summary>
    /// Base for hand tools: moves the physical object between the hand slot and the container and
    /// toggles its panel info.
    /// </summary>
    public abstract class LayoutTool : MonoBehaviour
    {
        /// <summary>
        /// The physical object.
        /// </summary>
        [Tooltip("The physical object.")]
        [SerializeField] private GameObject _toolObject;

        /// <summary>
        /// The info on the tool panel that corresponds to this tool.
        /// </summary>
        [Tooltip("The info on the tool panel that corresponds to this tool.")]
        [SerializeField] private GameObject _toolInfo;

        /// <summary>
        /// The position and dirction for the CUIRaycaster to emit from.
        /// </summary>
        [Tooltip("The position and dirction for the CUIRaycaster to emit from.")]
        [SerializeField] private Transform _rayOrigin;

        public string   Name { get; private set; }
        public Transform RayOrigin => _rayOrigin;
        public Vector3  PositionOffset { get; private set; }
        public Vector3  RotationOffset { get; private set; }
        public GameObject ToolInfo => _toolInfo;
        protected GameObject ToolObject => _toolObject;

        public virtual void SetEquippedState(bool equipped)
        {
            ToolInfo.SetActive(equipped);
            // Equipped tools sit under ToolManager's slot at their offsets; unequipped ones return
            // to the container at the origin.
            ToolObject.transform.parent = equipped ? ToolManager.Instance.ToolSlot : ToolManager.Instance.ToolContainer;
            ToolObject.transform.localPosition = equipped ? PositionOffset : Vector3.zero;
            ToolObject.transform.localEulerAngles = equipped ? RotationOffset : Vector3.zero;
            SetToolActiveState(equipped);
        }

        public virtual void SetToolActiveState(bool active)
        {
            _toolObject.SetActive(active);
        }

        /// <summary>
        /// Subclasses call this in Start, so Name and offsets are empty or zero until then.
        /// </summary>
        protected void SetValues(string name, Vector3 positionOffset, Vector3 rotationOffset)
        {
            Name = name;
            PositionOffset = positionOffset;
            RotationOffset = rotationOffset;
        }

        /// <summary>
        /// Tools start hidden until equipped; each tool's own Start calls this first.
        /// </summary>
        protected virtual void Start()
        {
            SetToolActiveState(false);
        }
    }
}
