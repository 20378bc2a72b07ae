using UnityEngine;

namespace XR.RoomTransition
{
    /// <summary>
    /// Moves the player between the inside and the outside of a model: it knows the model's box.
    /// </summary>
    public class TransitionManager : BaseTransitionManager
    {
        public Bounds ModelBounds { get; private set; }

        public GameObject ModelRoot { get; private set; }

        public void Initialise(Bounds modelBounds, GameObject modelRoot)
        {
            ModelBounds = modelBounds;
            ModelRoot = modelRoot;
        }
    }
}
