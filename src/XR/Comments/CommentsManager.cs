/*
 * Connects the shared comments manager to the desktop build's gaze input, camera and assembly
 * root, and owns cleanup of the panel, view model and capture managers. Base hooks for where the
 * pointer hits the model come from the gaze manager, and default placement values are expressed in
 * the assembly root's local space. When any of the three part-placement modes is switched on,
 * gaze-enter events on mesh nodes are routed to ComponentGazeEnter. InitialiseComments must call
 * the base first so the panel receives a ready view model.
 */
using UnityEngine;

using XR.Assembly;
using XR.General;

using AssemblyManager = XR.Assembly.AssemblyManager;
using General;

namespace XR.Comments
{
    public class CommentsManager : BaseCommentsManager
    {
        /// <summary>
        /// Taken from the gaze manager singleton when this object is created; all hit and on-model
        /// queries below read it.
        /// </summary>
        private GazeManagerDesktop _gazeManager = BaseGazeManager.Instance;

        public override void ClearData()
        {
            base.ClearData();

            // Capture managers are reached through the singleton instance, and their whole
            // GameObjects are destroyed.
            if (BaseCommentsManager.Instance.CurrentVideoCaptureManager != null)
            {
                Destroy(BaseCommentsManager.Instance.CurrentVideoCaptureManager.gameObject);
            }
            if (BaseCommentsManager.Instance.CurrentAudioCaptureManager != null)
            {
                Destroy(BaseCommentsManager.Instance.CurrentAudioCaptureManager.gameObject);
            }
        }

        public override void InitialiseComments()
        {
            base.InitialiseComments();

            _commentsPanel.Initialise(_commentsVM);
            // The panel starts hidden after being initialised.
            _commentsPanel.SetPanelIsShowing(false);
        }

        public void DisplayRecordingErrorPanel()
        {
            _commentsPanel.ErrorPanel.ShowError("Recording Error", "Recording Error Message", true);
        }

        public void TakeScreenshot()
        {
            // SetImageData runs once the capture object reports that the image was recorded.
            ApplicationManager.Instance.MediaCaptureManager.RecordImage().OnImageRecorded += SetImageData;
        }

        protected override Vector3 ModelHitPosition => _gazeManager.Hit.point;
        protected override Transform ModelHitTransform => _gazeManager.Hit.transform;

        protected override bool IsPointerOnModel => _gazeManager.IsOnHologram;

        /// <summary>
        /// A point 2 units in front of the camera, converted into the assembly root's local space.
        /// </summary>
        protected override Vector3 DefaultModelPosition => AssemblyManager.Instance.Root.transform.InverseTransformPoint(_cam.position + _cam.forward * 2f);
        protected override Vector3 DefaultUserPosition => AssemblyManager.Instance.Root.transform.InverseTransformPoint(_cam.position);
        /// <summary>
        /// Camera rotation relative to the root; with an unrotated root this equals the camera's
        /// own euler angles.
        /// </summary>
        protected override Vector3 DefaultUserRotation =>
            (Quaternion.Inverse(AssemblyManager.Instance.Root.transform.rotation) * _cam.rotation).eulerAngles;


        protected override void UpdatePartSelectMode(bool isEnabled)
        {
            base.UpdatePartSelectMode(isEnabled);

            if (isEnabled)
            {
                // Only the enabling case is handled here; switching the mode off leaves this
                // callback as the base set it.
                ApplicationManager.Instance.OnGazeEnterMeshNode = ComponentGazeEnter;
            }
        }

        protected override void UpdatePartAttachMode(bool isEnabled)
        {
            base.UpdatePartAttachMode(isEnabled);

            if (isEnabled)
            {
                ApplicationManager.Instance.OnGazeEnterMeshNode = ComponentGazeEnter;
            }
        }

        protected override void UpdateStickyNoteMode(bool isEnabled)
        {
            base.UpdateStickyNoteMode(isEnabled);

            if (isEnabled)
            {
                ApplicationManager.Instance.OnGazeEnterMeshNode = ComponentGazeEnter;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The view model's GameObject is destroyed together with this manager.
            Destroy(_commentsVM.gameObject);

            if (CurrentAudioCaptureManager != null)
            {
                Destroy(CurrentAudioCaptureManager);
            }

            if (CurrentVideoCaptureManager != null)
            {
                Destroy(CurrentVideoCaptureManager);
            }

            // The panel is torn down last, after the capture managers.
            _commentsPanel.DestroyPanel();
        }
    }
}
