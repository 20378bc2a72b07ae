using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// The measure row of the interaction menu: its toggles turn measuring, deleting rulers and
    /// vertex snapping on and off.
    /// </summary>
    public class MenuRowMeasure : MonoBehaviour
    {
        [SerializeField] private Toggle _measureToggle;
        [SerializeField] private Toggle _deleteToggle;
        [SerializeField] private Toggle _vertexSnapToggle;

        public static MenuRowMeasure Instance { get; private set; }

        public void SetVertexSnapToggleState(bool isOn) => _vertexSnapToggle.isOn = isOn;

        /// <summary>
        /// Measuring and deleting off, vertex snapping on.
        /// </summary>
        public Task ResetRow()
        {
            _measureToggle.isOn = false;
            _deleteToggle.isOn = false;
            SetVertexSnapToggleState(true);
            return Task.CompletedTask;
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
