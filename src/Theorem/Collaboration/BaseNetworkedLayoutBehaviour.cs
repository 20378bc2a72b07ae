using UnityEngine;
using XR.ProductionLayout;
using XRServer;

namespace Theorem.Collaboration
{
    /// <summary>
    /// Shares the layout's actions: what the user's action manager receives for the layout is
    /// performed on the layout's action handler.
    /// </summary>
    public class BaseNetworkedLayoutBehaviour : MonoBehaviour
    {
        protected NetworkedBehaviourManager _networkedBehaviourManager;
        protected LayoutActionHandler _actionHandler;

        public virtual void PerformAnyAction(int modelRef, int actionId, bool[] bools, int[] ints, string[] strings, Vector3[] vector3s)
        {
            Debug.LogWarning("Layout action not handled: " + actionId);
        }

        public virtual void PerformIntStringAction(int modelRef, int actionId, int value, string text)
        {
            Debug.LogWarning("Layout action not handled: " + actionId);
        }

        public void PoseablePoseChange(int instanceId, int poseIndex)
        {
        }

        private void Awake()
        {
            _networkedBehaviourManager = GetComponent<NetworkedBehaviourManager>();
            _networkedBehaviourManager.AnyActionReceived += (type, modelRef, actionId, bools, ints, strings, vector3s) =>
            {
                if (type == (int)BHVR_TYPE.LAYOUT_ACTION && FindHandler())
                {
                    PerformAnyAction(modelRef, actionId, bools, ints, strings, vector3s);
                }
            };
            _networkedBehaviourManager.IntStringActionReceived += (type, modelRef, actionId, value, text) =>
            {
                if (type == (int)BHVR_TYPE.LAYOUT_ACTION && FindHandler())
                {
                    PerformIntStringAction(modelRef, actionId, value, text);
                }
            };
        }

        /// <summary>
        /// The handler is the loaded layout's, found when an action comes.
        /// </summary>
        private bool FindHandler()
        {
            LayoutActionHandler[] handlers = FindObjectsOfType<LayoutActionHandler>();
            _actionHandler = handlers.Length > 0 ? handlers[0] : null;
            return _actionHandler != null;
        }
    }
}
