/*
 * Feeds the pointer-following base class the UI flag, hit position and normal from the gaze
 * manager, which is only fetched in Start, so these reads need Start to have run first.
 */
using UnityEngine;
using XR.Measurement;
using XR.General;

namespace XR.ProductionLayout
{
    public class FollowPointer : BaseFollowPointer
    {
        GazeManagerDesktop _gazeManager;

        protected override bool IsOnUI { get { return _gazeManager.IsOnUI; } }
        protected override Vector3 Position { get { return _gazeManager.Position; } }
        protected override Vector3 Normal { get { return _gazeManager.Normal; } }

        private void Start()
        {
            _gazeManager = BaseGazeManager.Instance;
        }
    }
}
