using System;
using UnityEngine;
using XR.CharactersPosed;
using XR.ProductionLayout;
using XRServer;

namespace Theorem.Collaboration
{
    /// <summary>
    /// Shares the layout's actions: what the user's action manager receives for the layout is
    /// performed on the layout's action handler; a posed character's pose change is sent, and one
    /// received poses the character. It is the application's listener of the layout's changes.
    /// </summary>
    public class BaseNetworkedLayoutBehaviour : MonoBehaviour
    {
        protected NetworkedBehaviourManager _networkedBehaviourManager;
        protected LayoutActionHandler _actionHandler;

        public virtual void PerformAnyAction(int modelRef, int actionId, bool[] bools, int[] ints, string[] strings, Vector3[] vector3s)
        {
            if (actionId != (int)LayoutAction.PoseChange)
            {
                Debug.LogWarning("Layout action not handled: " + actionId);
                return;
            }
            PoseController poseable = Array.Find(FindObjectsOfType<PoseController>(), controller => controller.ComponentInstance.InstanceId == ints[0]);
            if (poseable != null)
            {
                poseable.ChangePose(ints[1]);
            }
        }

        public virtual void PerformIntStringAction(int modelRef, int actionId, int value, string text)
        {
            Debug.LogWarning("Layout action not handled: " + actionId);
        }

        public void PoseablePoseChange(int instanceId, int poseIndex)
        {
            _networkedBehaviourManager.AnyActionServerRpc((int)BHVR_TYPE.LAYOUT_ACTION, 0, (int)LayoutAction.PoseChange, new bool[0], new[] { instanceId, poseIndex }, new string[0], new Vector3[0]);
        }

        private void Awake()
        {
            ApplicationManager.Instance.LayoutActionListener = this as ILayoutActionListener;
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
