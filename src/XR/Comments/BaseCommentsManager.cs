using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using XR.Assembly;
using XR.External;
using XR.General;
using XR.MediaCapture;

namespace XR.Comments
{
    /// <summary>
    /// The comments of the shown model: where a new comment goes (the placement modes, the part
    /// pointed at, the user's viewpoint), its capture, its upload to the model server, the listing
    /// and the comments placed on the model.
    /// </summary>
    public abstract class BaseCommentsManager : MonoBehaviour
    {
        [SerializeField] protected CommentsPanel _commentsPanel;
        [SerializeField] protected CommentsViewModel _commentsVM;
        [SerializeField] private PlacedCommentAttachPoint _placedCommentPrefab;
        [SerializeField] private PlacedCommentAttachPoint _stickyNotePrefab;
        [SerializeField] private float _placedCommentsScale = 1f;

        protected Transform _cam;

        private readonly List<PlacedCommentAttachPoint> _placedComments = new List<PlacedCommentAttachPoint>();
        private bool _ignoreSelections = true;
        private bool _isPartSelectMode, _isPartAttachMode, _isStickyNoteMode;
        private string _selectedComponent;
        private SessionComment _capturedComment;
        private Texture2D _capturedImage;
        private PlacedCommentAttachPoint _draftNote;
        private bool _hasComments;
        private bool _hasInitialised;
        private OutlineEffect _highlight;

        public static BaseCommentsManager Instance { get; private set; }

        public VideoCaptureManager CurrentVideoCaptureManager { get; private set; }
        public AudioCaptureManager CurrentAudioCaptureManager { get; private set; }

        public bool HasPlacedComments => _placedComments.Count > 0;

        /// <summary>
        /// Whether the shown model's last listing had comments.
        /// </summary>
        public bool HasComments => _hasComments;

        /// <summary>
        /// The view model, once the comments are initialised.
        /// </summary>
        public CommentsViewModel CommentsViewModel => _hasInitialised ? _commentsVM : null;

        /// <summary>
        /// The size of the comments placed on the model.
        /// </summary>
        public float PlacedCommentsScale
        {
            get { return _placedCommentsScale; }
            set
            {
                _placedCommentsScale = value;
                _placedComments.ForEach(placed => placed.transform.localScale = Vector3.one * value);
            }
        }

        protected abstract Vector3 ModelHitPosition { get; }
        protected abstract Transform ModelHitTransform { get; }
        protected abstract bool IsPointerOnModel { get; }
        protected abstract Vector3 DefaultModelPosition { get; }
        protected abstract Vector3 DefaultUserPosition { get; }
        protected abstract Vector3 DefaultUserRotation { get; }

        private static Transform Root => AssemblyManager.Instance.Root.transform;

        /// <summary>
        /// The model's top node: comments name their component by its path from there.
        /// </summary>
        private static Transform Top => AssemblyManager.Instance.RootNode.transform;

        /// <summary>
        /// The panel comes alive hidden, so that it is there for the session to initialise.
        /// </summary>
        public void PreparePanelInstance()
        {
            _commentsPanel.gameObject.SetActive(true);
            _commentsPanel.SetPanelIsShowing(false);
        }

        /// <summary>
        /// Links the view model to the panel and this manager, and follows the placement modes.
        /// </summary>
        public virtual void InitialiseComments()
        {
            _hasInitialised = true;
            _cam = Camera.main.transform;
            _commentsVM.Initialise((CommentsManager)this, _commentsPanel);
            ApplicationManager.Instance.CommentsModeChanged -= OnCommentsModeChanged;
            ApplicationManager.Instance.CommentsModeChanged += OnCommentsModeChanged;
        }

        public virtual void ClearData()
        {
            RemovePlacedComments();
            _selectedComponent = null;
            _capturedComment = null;
        }

        public string ExtractLastName(string path) => path.Substring(path.LastIndexOf('/') + 1);

        public string RemoveLastComponentFromPath(string path) => path.LastIndexOf('/') < 0 ? path : path.Substring(0, path.LastIndexOf('/'));

        /// <summary>
        /// While selections are ignored, the part pointed at is not taken as the comment's part.
        /// </summary>
        public void IgnoreSelections(bool ignore) => _ignoreSelections = ignore;

        /// <summary>
        /// Keeps where the comment goes and who makes it, as they are at the moment of the capture:
        /// on the selected part, attached where the pointer hits the part, or as a sticky note
        /// there; off the model, 2 units in front of the user.
        /// </summary>
        public void CaptureUserAndPointer()
        {
            bool onModel = IsPointerOnModel;
            string placement = _isPartAttachMode && onModel ? "AttachedToPart" : _isStickyNoteMode ? "StickyNote" : _selectedComponent != null ? "PartSelected" : "Free";
            string component = Top.name;
            if ((placement == "AttachedToPart" || placement == "StickyNote") && onModel)
            {
                component = PathOf(ModelHitTransform);
            }
            else if (placement == "PartSelected")
            {
                component = _selectedComponent;
            }
            _capturedComment = new SessionComment
            {
                ComponentInstanceId = component,
                PlacementType = placement,
                Author = Environment.UserName,
                Position = onModel ? Root.InverseTransformPoint(ModelHitPosition) : DefaultModelPosition,
                UserPosition = DefaultUserPosition,
                UserRotation = DefaultUserRotation
            };
        }

        public void StartAudioRecording() => CurrentAudioCaptureManager = ApplicationManager.Instance.MediaCaptureManager.RecordAudio();

        public void StartVideoRecording() => CurrentVideoCaptureManager = ApplicationManager.Instance.MediaCaptureManager.RecordVideo();

        public void StopRecording()
        {
            if (CurrentAudioCaptureManager != null)
            {
                CurrentAudioCaptureManager.StopRecording();
            }
            if (CurrentVideoCaptureManager != null)
            {
                CurrentVideoCaptureManager.StopRecording();
            }
        }

        /// <summary>
        /// A text comment as a sticky note is written on a note placed where it goes.
        /// </summary>
        public void StartTextComment()
        {
            if (_capturedComment.PlacementType == "StickyNote")
            {
                _draftNote = Place(_capturedComment);
                _draftNote.GetComponentInChildren<BaseStickyNoteComment>().SetInputFieldFocused();
            }
        }

        /// <summary>
        /// Drops what was captured for the comment: the part selected, the sticky note being
        /// written.
        /// </summary>
        public void DiscardComment()
        {
            _selectedComponent = null;
            if (_draftNote != null)
            {
                Destroy(_draftNote.gameObject);
            }
            _capturedImage = null;
        }

        /// <summary>
        /// Uploads the comment captured with its text, or its sticky note's, and its media; the
        /// listing shows it once the upload is complete.
        /// </summary>
        public void SubmitComment(CommentType type, string text)
        {
            SessionComment comment = _capturedComment;
            comment.CommentType = type;
            comment.Text = _draftNote != null ? _draftNote.GetComponentInChildren<BaseStickyNoteComment>().Text : text;
            byte[] media = null;
            switch (type)
            {
                case CommentType.Picture:
                    media = _capturedImage.EncodeToPNG();
                    break;
                case CommentType.Audio:
                    media = File.ReadAllBytes(CurrentAudioCaptureManager.FilePath);
                    break;
                case CommentType.Video:
                    media = File.ReadAllBytes(CurrentVideoCaptureManager.FilePath);
                    break;
            }
            DiscardComment();
            StartCoroutine(Upload(WebClientManager.Instance.UploadCommentAsync(AssemblyManager.Instance.Id, comment, media)));
        }

        /// <summary>
        /// Fetches the shown model's comments, gives them to the listing with the model's name, and
        /// places those attached to parts and the sticky notes.
        /// </summary>
        public void RequestComments(Action<SessionComment[], string> listComments)
        {
            StartCoroutine(FetchComments(listComments));
        }

        /// <summary>
        /// The picture, audio or video of a comment, from the server.
        /// </summary>
        public Task<byte[]> GetCommentMediaAsync(SessionComment comment) => WebClientManager.Instance.GetCommentMediaAsync(AssemblyManager.Instance.Id, comment.Id);

        /// <summary>
        /// The model and experience of this session as saved on the server, where its comments
        /// are; none for a session never saved.
        /// </summary>
        public async Task<CommentedModelResult> GetCommentedModelAsync()
        {
            (SessionData[] sessions, string error) = await WebClientManager.Instance.GetSavedSessionsAsync(true, System.Threading.CancellationToken.None);
            SessionData session = Array.Find(sessions ?? new SessionData[0], saved => saved.name == MultiUserGlobalData.SessionName);
            return session == null ? new CommentedModelResult() : new CommentedModelResult { modelId = session.modelId, experienceName = session.experienceName };
        }

        /// <summary>
        /// Outlines the component the presenter selected, by its name.
        /// </summary>
        public void SetHighlight(string instanceName)
        {
            RemoveHighlight();
            Transform component = AssemblyManager.Instance.RootNode == null ? null : Array.Find(Top.GetComponentsInChildren<Transform>(), node => node.name == instanceName);
            if (component != null)
            {
                _highlight = OutlineEffect.Ensure(component.gameObject);
                _highlight.enabled = true;
            }
        }

        public void RemoveHighlight()
        {
            if (_highlight != null)
            {
                _highlight.enabled = false;
            }
        }

        protected void SetImageData(Texture2D image)
        {
            _capturedImage = image;
            _commentsVM.ReviewPictureComment(image);
        }

        /// <summary>
        /// In part-select mode, the part the pointer enters is the comment's part.
        /// </summary>
        protected void ComponentGazeEnter(IGazeEnterExitHandler handler)
        {
            if (!_ignoreSelections && _isPartSelectMode && handler is Component component)
            {
                _selectedComponent = PathOf(component.transform);
            }
        }

        protected virtual void UpdatePartSelectMode(bool isEnabled) => _isPartSelectMode = isEnabled;

        protected virtual void UpdatePartAttachMode(bool isEnabled) => _isPartAttachMode = isEnabled;

        protected virtual void UpdateStickyNoteMode(bool isEnabled) => _isStickyNoteMode = isEnabled;

        protected virtual void Awake()
        {
            Instance = this;
        }

        protected virtual void OnDestroy()
        {
            if (ApplicationManager.Instance != null)
            {
                ApplicationManager.Instance.CommentsModeChanged -= OnCommentsModeChanged;
            }
        }

        private void OnCommentsModeChanged()
        {
            UpdatePartSelectMode(ApplicationManager.Instance.IsCommentsPartSelectMode);
            UpdatePartAttachMode(ApplicationManager.Instance.IsCommentsPartAttachMode);
            UpdateStickyNoteMode(ApplicationManager.Instance.IsCommentsStickyNoteMode);
        }

        private IEnumerator Upload(Task<SessionComment> upload)
        {
            yield return new WaitUntil(() => upload.IsCompleted);
            if (upload.IsFaulted)
            {
                _commentsPanel.ProgressPanel.SetProgress(1f);
                _commentsPanel.ErrorPanel.ShowError("Comment Upload Error", upload.Exception.InnerException.Message);
            }
            else
            {
                _commentsVM.NotifyCommentUploadCompleted(upload.Result.Id);
            }
        }

        private IEnumerator FetchComments(Action<SessionComment[], string> listComments)
        {
            string model = Top.name;
            Task<SessionComment[]> fetch = WebClientManager.Instance.GetCommentsAsync(AssemblyManager.Instance.Id, model);
            yield return new WaitUntil(() => fetch.IsCompleted);
            if (fetch.IsFaulted)
            {
                Debug.LogWarning("Comments listing error: " + fetch.Exception.InnerException.Message);
                yield break;
            }
            RemovePlacedComments();
            _hasComments = fetch.Result.Length > 0;
            foreach (SessionComment comment in fetch.Result)
            {
                if (comment.PlacementType == "AttachedToPart" || comment.PlacementType == "StickyNote")
                {
                    PlacedCommentAttachPoint placed = Place(comment);
                    placed.GetComponentInChildren<BasePlacedComment>().Show(comment, ExtractLastName(RemoveLastComponentFromPath(comment.ComponentInstanceId)));
                    _placedComments.Add(placed);
                }
            }
            listComments(fetch.Result, model);
        }

        /// <summary>
        /// A placed comment at the comment's point, on its part, which it goes with.
        /// </summary>
        private PlacedCommentAttachPoint Place(SessionComment comment)
        {
            Transform part = comment.ComponentInstanceId.Contains("/") ? Top.Find(comment.ComponentInstanceId.Substring(Top.name.Length + 1)) : Top;
            PlacedCommentAttachPoint placed = Instantiate(comment.PlacementType == "StickyNote" ? _stickyNotePrefab : _placedCommentPrefab, part != null ? part : Top);
            placed.transform.position = Root.TransformPoint(comment.Position);
            placed.transform.localScale = Vector3.one * _placedCommentsScale;
            return placed;
        }

        private void RemovePlacedComments()
        {
            _placedComments.ForEach(placed => Destroy(placed.gameObject));
            _placedComments.Clear();
        }

        private static string PathOf(Transform part)
        {
            string path = part.name;
            for (Transform node = part; node != Top && node.parent != null; node = node.parent)
            {
                path = node.parent.name + "/" + path;
            }
            return path;
        }
    }
}
