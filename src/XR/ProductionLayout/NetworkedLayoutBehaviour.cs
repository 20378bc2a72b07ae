/*
 * Adds point-cloud and project-id actions to the networked layout behaviour. PointCloudAdd and
 * PointCloudRemove pack their arguments into the generic bool, int, string and vector arrays and
 * send them to the server by RPC, but only when a networked manager exists and it is a client. The
 * Perform overrides unpack the same array positions and pass the values to the action handler,
 * skipping the action when no handler is set. Any other action id goes to the base class.
 */
using Theorem.Collaboration;
using System;
using UnityEngine;
using XR.General;
using XRServer;

namespace XR.ProductionLayout
{
    public class NetworkedLayoutBehaviour : BaseNetworkedLayoutBehaviour, ILayoutActionListener
    {
        public override void PerformAnyAction(int modelRef, int actionId, bool[] bools, int[] ints, string[] strings, Vector3[] vector3s)
        {
            switch ((LayoutAction)actionId)
            {
                case LayoutAction.AddPointCloud:
                    if (_actionHandler != null)
                    {
                        // Positions match PointCloudAdd: ints[0] is the instance id, ints[1] the
                        // read-one-in-every-X value and strings[0] the Guid text.
                        int instanceId = (int)ints[0];
                        // A malformed id string makes the Guid constructor throw.
                        Guid id = new Guid(strings[0]);
                        uint readOneInEveryX = (uint)ints[1];

                        _actionHandler.PointCloudAdd(instanceId, id, readOneInEveryX);
                    }
                    break;

                case LayoutAction.RemovePointCloud:
                    if (_actionHandler != null)
                    {
                        int instanceIdToRemove = (int)ints[0];
                        _actionHandler.PointCloudRemove(instanceIdToRemove);
                    }
                    break;

                default:
                    base.PerformAnyAction(modelRef, actionId, bools, ints, strings, vector3s);
                    break;
            }
        }

        public override void PerformIntStringAction(int modelRef, int actionId, int value, string text)
        {
            // A scan-project action, like point-cloud actions, is ignored when no handler is set.
            if (actionId == (int)XRServer.IntStringAction.OpenCintooAppID)
            {
                if (_actionHandler != null)
                {
                    // Opening and closing share this action id; CloseCintooProject sends an empty
                    // id, which is passed on here unchanged.
                    _actionHandler.SetCintooProject(text);
                }
            }
            else
            {
                base.PerformIntStringAction(modelRef, actionId, value, text);
            }
        }

        public void PointCloudAdd(int instanceId, Guid id, uint readOneInEveryX)
        {
            // Ignore action if it comes from the user and we are acting as a server.
            if (_networkedBehaviourManager != null && _networkedBehaviourManager.isClient)
            {
                bool[] bools = new bool[0];
                // The uint is cast to int for transport and back on receipt; in the default
                // unchecked context the bits survive, so 4 stays 4.
                int[] ints = new int[2] { instanceId, (int)readOneInEveryX };
                string[] strings = new string[1] { id.ToString() };
                Vector3[] vector3s = new Vector3[0];

                    // Model reference 0 is sent; the receiving cases for these actions never read
                    // modelRef.
                    _networkedBehaviourManager.AnyActionServerRpc((int)BHVR_TYPE.LAYOUT_ACTION,
                                                                   0,
                                                                   (int)LayoutAction.AddPointCloud,
                                                                   bools, ints, strings.ToNGOArray(), vector3s);
            }
        }

        public void PointCloudRemove(int instanceId)
        {
            // Ignore action if it comes from the user and we are acting as a server.
            if (_networkedBehaviourManager != null && _networkedBehaviourManager.isClient)
            {
                bool[] bools = new bool[0];
                // Only the instance id is sent, and the other arrays stay empty.
                int[] ints = new int[1] { instanceId };
                string[] strings = new string[0];
                Vector3[] vector3s = new Vector3[0];

                _networkedBehaviourManager.AnyActionServerRpc((int)BHVR_TYPE.LAYOUT_ACTION,
                                                               0,
                                                               (int)LayoutAction.RemovePointCloud,
                                                               bools, ints, strings.ToNGOArray(), vector3s);
            }
        }

        public void OpenCintooProject(string cintooProjectID)
        {
            // The int value 0 is sent but the receiving side reads only the text.
            _networkedBehaviourManager.IntStringActionServerRpc((int)BHVR_TYPE.LAYOUT_ACTION,
                                                           0,
                                                           (int)IntStringAction.OpenCintooAppID,
                                                           0,
                                                           cintooProjectID);
        }

        public void CloseCintooProject()
        {
            // Closing reuses the open action id with an empty string instead of a separate action.
            _networkedBehaviourManager.IntStringActionServerRpc((int)BHVR_TYPE.LAYOUT_ACTION,
                                                           0,
                                                           (int)IntStringAction.OpenCintooAppID,
                                                           0,
                                                           String.Empty);
        }
    }
}
