using UnityEngine;
using XR.ProductionLayout;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// The layout manipulation row of the interaction menu: the step that grabbed components move
    /// in while increments are on, in metres, as its increment options set it.
    /// </summary>
    public class MenuRowLayoutManipulate : MonoBehaviour
    {
        [SerializeField] private IncrementalOptionsViewModel _incrementalOptions;

        public static MenuRowLayoutManipulate Instance { get; private set; }

        public float IncrementalMoveValue => _incrementalOptions.IncrementValue;

        private void Awake()
        {
            Instance = this;
        }
    }
}
