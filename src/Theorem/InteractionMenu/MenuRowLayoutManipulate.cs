using UnityEngine;

namespace Theorem.InteractionMenu
{
    /// <summary>
    /// The layout manipulation row of the interaction menu: the step that grabbed components move
    /// in while increments are on, in metres.
    /// </summary>
    public class MenuRowLayoutManipulate : MonoBehaviour
    {
        public static MenuRowLayoutManipulate Instance { get; private set; }

        public float IncrementalMoveValue { get; set; } = 0.1f;

        private void Awake()
        {
            Instance = this;
        }
    }
}
