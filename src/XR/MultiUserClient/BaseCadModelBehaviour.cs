/*
 * Keeps a model container's local transform in step across a multi-user session, and starts model
 * loading once an experience license is confirmed. When this client is hosting and has authority,
 * Update samples the container every sixth frame. It sends position, Euler rotation and x scale
 * through SetTransformServerRpc only if they differ from the last values sent. Otherwise values
 * arriving through SetTransform become targets, and the container eases toward them each frame,
 * with scale handled by the overridable UpdateScale. Update does nothing until Initialise supplies
 * the container.
 */
using UnityEngine;
using Unity.Netcode; // added to prevent compile issues with net v1.4.0 upgrade
using XR.External;
using XRServer;

namespace XR.MultiUserClient
{
    public class BaseCadModelBehaviour : MonoBehaviour, ICADModel
    {
        /// <summary>
        /// Reads through to the network behaviour fetched in Awake; this object holds no selection
        /// of its own.
        /// </summary>
        public string SelectedComponent { get { return _modelNetworkBehaviour.SelectedComponent; } }

        /// <summary>
        /// Only when this is true and the object also has authority does Update send the transform;
        /// in every other case it follows the received targets.
        /// </summary>
        public bool IsHosting { get; set; }

        /// <summary>
        /// Frames between checks on the sending side; with 6, a change goes out at most once every
        /// six frames.
        /// </summary>
        private const int UPDATE_FRAMES = 6;
        /// <summary>
        /// Countdown to the next check; starting at 1 means the first eligible Update frame already
        /// checks.
        /// </summary>
        private int _updateFrame = 1;

        private CADModelNetworkBehaviour _modelNetworkBehaviour;

        protected Transform _modelContainer;
        /// <summary>
        /// Targets a following client eases toward; scale starts at unit size and rotation at
        /// identity until SetTransform supplies values.
        /// </summary>
        protected Vector3 _position;
        protected Quaternion _rotation = Quaternion.identity;
        protected Vector3 _scale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// SmoothDamp velocity state, kept between frames so the damping stays continuous.
        /// </summary>
        private Vector3 _positionVel = Vector3.zero;
        private Vector3 _scaleVel = Vector3.zero;

        /// <summary>
        /// Values from the last RPC, compared at each check so an unchanged transform produces no
        /// call.
        /// </summary>
        private Vector3 _lastPositionSent = Vector3.zero;
        private Vector3 _lastRotationSent = Vector3.zero;
        private float _lastScaleSent = 0f;

        /// <summary>
        /// Takes the container's current local position and rotation as the first targets, so a
        /// following client does not pull it toward the origin before any update arrives.
        /// </summary>
        public void Initialise(Transform modelContainer)
        {
            _modelContainer = modelContainer;
            _position = _modelContainer.localPosition;
            _rotation = _modelContainer.localRotation;
        }

        /// <summary>
        /// Sends the selection request to the server instead of selecting locally.
        /// </summary>
        public void SelectComponent(string instanceName)
        {
            _modelNetworkBehaviour.ComponentSelectServerRpc(instanceName);
        }

        /// <summary>
        /// Clears the loaded flag, then runs the license check and load as a coroutine after
        /// converting the experience type to the external enum.
        /// </summary>
        public void LoadModel(ExperienceType tallafenType, string[] additionalExperienceIds, string modelId, string tallafenId, bool useLayoutHeightOffset)
        {
            ApplicationManager.Instance.SetEverythingLoaded(false);
            StartCoroutine(LoadModelIfLicensed(tallafenType.FromXRServerType(), additionalExperienceIds, modelId, tallafenId, useLayoutHeightOffset));
        }

        private System.Collections.IEnumerator LoadModelIfLicensed(XR.External.EMainExperienceType tallafenType, string[] additionalExperienceIds, string modelID, string tallafenId, bool useLayoutHeightOffset)
        {
            // NoExperience needs no license and skips straight to loading.
            if(tallafenType != XR.External.EMainExperienceType.NoExperience)
            {
                Debug.Log($"[CadModel] checking out license for {tallafenType}...");
                yield return StartCoroutine(XR.General.BaseLicensingManager.Instance.CheckFeatureLicenseByExperience(tallafenType));
                // On a failed check the error panel is shown with the session exit as its callback
                // and the coroutine stops, so no model is loaded and no state is requested.
                if(!XR.General.BaseLicensingManager.Instance.IsValid)
                {
                    MultiUserManager.Instance.ShowErrorPanelMessage(
                        "Experience License Check",
                        XR.General.BaseLicensingManager.Instance.Error,
                        false,
                        MultiUserManager.Instance.ExitSession);
                    yield break;
                }
                Debug.Log("[CadModel] ...got license - loading model " + modelID + "...");
            }

            // Each extra id must be a valid Guid string, or the Guid constructor throws and ends
            // the coroutine; a null or empty array yields an empty list.
            System.Collections.Generic.List<System.Guid> additiveExperience = new System.Collections.Generic.List<System.Guid>();
            if (additionalExperienceIds != null && additionalExperienceIds.Length > 0)
            {
                for(int i = 0; i < additionalExperienceIds.Length; ++i)
                    additiveExperience.Add(new System.Guid(additionalExperienceIds[i]));
            }

            // Model loading runs as its own coroutine and is not awaited, so the experience start
            // and state request below proceed straight away.
            LoadModel(modelID, additiveExperience);

            if (NetworkClientMain.Instance.ExperienceBehaviour != null)
            {
                NetworkClientMain.Instance.ExperienceBehaviour.StartExperience(tallafenType, tallafenId, useLayoutHeightOffset);
            }
            else
            {
                System.Console.WriteLine("[CadModel] LoadModelIfLicensed: NetworkClientMain.Instance.ExperienceBehaviour is null");
            }
            // Environment state is requested for every experience type except Layout, and no
            // request is made at all when the model id is null or empty.
            bool requestEnvironment = tallafenType != XR.External.EMainExperienceType.Layout;
            if (NetworkClientMain.Instance != null && !string.IsNullOrEmpty(modelID))
                NetworkClientMain.Instance.RequestState(requestEnvironment);
            yield return null;
        }

        /// <summary>
        /// A null or empty id loads nothing but still clears the loaded flag; any other id must
        /// parse as a Guid.
        /// </summary>
        private void LoadModel(string modelId, System.Collections.Generic.List<System.Guid> additiveExperience)
        {
            ApplicationManager.Instance.SetEverythingLoaded(false);
            if (!string.IsNullOrEmpty(modelId))
            {
                System.Guid guid = new System.Guid(modelId);
                StartCoroutine(MultiUserManager.Instance.LoadModel(guid, additiveExperience));
            }
        }

        /// <summary>
        /// Ignored when this object has authority, so the authoritative side keeps driving its own
        /// transform. The single scale is applied to all axes, e.g. 2 gives (2, 2, 2), and rotation
        /// arrives as Euler degrees.
        /// </summary>
        public void SetTransform(Vector3 position, Vector3 rotation, float scale)
        {
            if (!NetworkExtensions.HasAuthority(gameObject))
            {
                _position = position;
                _rotation = Quaternion.Euler(rotation);
                _scale.x = scale;
                _scale.y = scale;
                _scale.z = scale;
            }
        }

        public void RefreshTransform()
        {
            _modelNetworkBehaviour.RefreshTransform();
        }

        /// <summary>
        /// These four callbacks pass component visibility and selection events straight to
        /// ApplicationManager without keeping state here.
        /// </summary>
        public void ComponentHidden(string instanceName)
        {
            ApplicationManager.Instance.ComponentHidden(instanceName);
        }

        public void ComponentShown(string instanceName)
        {
            ApplicationManager.Instance.ComponentShown(instanceName);
        }

        public void ComponentAllShown()
        {
            ApplicationManager.Instance.ComponentAllShown();
        }

        public void ComponentSelected(string instanceName)
        {
            ApplicationManager.Instance.ComponentSelected(instanceName);
        }

        /// <summary>
        /// Eases the container scale toward _scale with a 0.1 s smoothing time while isScaling is
        /// true; hasTransformChanged is not read here and is passed on for overrides.
        /// </summary>
        protected virtual void UpdateScale(bool isScaling, bool hasTransformChanged)
        {
            if (isScaling)
            {
                _modelContainer.localScale = Vector3.SmoothDamp(
                    _modelContainer.localScale,
                    _scale,
                    ref _scaleVel,
                    0.1f);
            }
        }

        #region Unity functions

        /// <summary>
        /// Expects a CADModelNetworkBehaviour on the same GameObject for selection and transform
        /// calls.
        /// </summary>
        private void Awake()
        {
            _modelNetworkBehaviour = GetComponent<CADModelNetworkBehaviour>();
        }

        private void Update()
        {
            // Once disconnected the component disables itself, so Update stops until it is
            // re-enabled.
            if (!NetworkClientMain.Instance.IsConnected)
            {
                enabled = false;
                return;
            }
            if (_modelContainer == null)
            {
                return;
            }


            if (IsHosting && NetworkExtensions.HasAuthority(gameObject))
            {
                if (--_updateFrame == 0)
                {
                    _updateFrame = UPDATE_FRAMES;
                    Vector3 localPosition = _modelContainer.localPosition;
                    Vector3 localEulerAngles = _modelContainer.localEulerAngles;
                    // Only x is sent, so receivers rebuild a uniform scale from it.
                    float scale = _modelContainer.localScale.x; // assume the scale is cubic
                    // Vector3 equality in Unity allows a tiny tolerance, while the float scale
                    // comparison is exact.
                    if (localPosition != _lastPositionSent
                        || localEulerAngles != _lastRotationSent
                        || scale != _lastScaleSent)
                    {
                        _lastPositionSent = localPosition;
                        _lastRotationSent = localEulerAngles;
                        _lastScaleSent = scale;
                        _modelNetworkBehaviour.SetTransformServerRpc(localPosition, localEulerAngles, scale);
                    }
                }
            }
            else
            {
                // Computed before the container moves and handed to UpdateScale.
                bool hasTransformChanged = (_modelContainer.localPosition != _position
                    || _modelContainer.localRotation != _rotation
                    || _modelContainer.localScale != _scale);

                // Position uses SmoothDamp over about 0.1 s; rotation lerps by deltaTime*20 per
                // frame, e.g. at 60 fps about a third of the remaining angle, and below 20 fps t
                // reaches 1 and it snaps.
                _modelContainer.SetLocalPositionAndRotation(Vector3.SmoothDamp(
                        _modelContainer.localPosition,
                        _position,
                        ref _positionVel,
                        0.1f),
                    Quaternion.Lerp(
                        _modelContainer.localRotation,
                        _rotation,
                        Time.deltaTime * 20f));

                // Once the x scale is within 0.001 of the target, the container stops scaling.
                UpdateScale(Mathf.Abs(_modelContainer.localScale.x - _scale.x) > 0.001f, hasTransformChanged);
            }
        }
        #endregion
    }
}
