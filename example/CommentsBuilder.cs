/*
 * Builds the comments feature on the given canvas and menu and returns its manager. The panel is
 * assembled page by page: listing, record type choice, start and in-progress recording, review and
 * settings. Each page is stored on the panel through Set by field name. Its dialogs are taken from
 * objects that must already be on the canvas. Two prefabs for comments placed in the scene and the
 * spectating setup are made alongside. The listing is built before the review page because accept
 * and reject call into it.
 */
using General;
using TMPro;
using Theorem.InteractionMenu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using XR.Comments;
using XR.General;
using XR.Menus;
using XR.MultiUserClient;
using XR.ProductionLayout;
using static Inspector;

/// <summary>
/// Builds the session's comments as the scene file would: the manager and view model, the panel
/// (its window with the review and record tabs, the listing, the record type and placement
/// choices, the recording and review pages, the settings), the comments placed on the model and
/// the sticky notes, the menu's Comments control and microphone row, and the spectating of a
/// comment's author. The panel is left inactive for the session to prepare.
/// </summary>
public static class CommentsBuilder
{
    public static CommentsManager Build(Transform canvas, Transform menu)
    {
        // Set's first argument is evaluated before its third, so the Miscellaneous row exists
        // before menu.Find looks it up to hold the microphone toggle.
        Set(Ui("Miscellaneous", menu, 300f, -250f).AddComponent<MenuRowMiscellaneous>(), "_microphoneToggle", Ui("Microphone", menu.Find("Miscellaneous")).AddComponent<Toggle>());
        CommentsViewModel viewModel = new GameObject("CommentsViewModel").AddComponent<CommentsViewModel>();
        foreach (string type in new[] { "Picture", "Video", "Audio", "Text" })
        {
            // Builds each field name from the type: "Picture" fills _pictureSprite, "Text" fills
            // _textSprite.
            Set(viewModel, "_" + type.ToLowerInvariant() + "Sprite", new Sprite { name = type });
        }

        GameObject panelObject = Ui("CommentsPanel", canvas, -400f, 0f);
        // The panel object is deactivated before its components are added, so Unity does not wake
        // them until the object is first activated.
        panelObject.SetActive(false);
        CommentsPanel panel = panelObject.AddComponent<CommentsPanel>();
        GameObject window = Ui("Window", panel.transform);
        Set(panel, "_window", window);
        // The Comments button sits on the menu, not in the window, and shows the panel.
        Set(panel, "_openControl", Button("Comments", menu, 300f, -200f, "Comments", () => panel.SetPanelIsShowing(true)));
        GameObject blocking = Ui("Blocking", window.transform);
        blocking.SetActive(false);
        Set(panel, "_blockingPanel", blocking);
        ButtonBehaviour reviewTab = Button("ReviewTab", window.transform, -100f, 250f, "Review", panel.OnReviewPageTabButtonPressed);
        Set(panel, "_reviewPageTabButton", reviewTab);
        Set(panel, "_reviewPageTabImage", reviewTab.gameObject.AddComponent<Image>());
        Set(panel, "_recordPageTabImage", Button("RecordTab", window.transform, 0f, 250f, "Record", panel.OnRecordPageTabButtonPressed).gameObject.AddComponent<Image>());
        Button("Settings", window.transform, 100f, 250f, "Settings", panel.OnSettingsButtonPressed);
        Button("Close", window.transform, 200f, 250f, "Close", () => panel.SetPanelIsShowing(false));
        // The canvas must already hold children named QuestionDialog and ProgressPanel with these
        // view models. Otherwise Find returns null and GetComponent throws.
        Set(panel, "_questionDialog", canvas.Find("QuestionDialog").GetComponent<QuestionDialogViewModel>());
        Set(panel, "_progressPanel", canvas.Find("ProgressPanel").GetComponent<ProgressPanelViewModel>());
        Set(panel, "_errorPanel", ViewerScene.ErrorPanel(panel.transform));

        // BuildListing also sets the listing page on the panel itself.
        CommentsListingInterface listing = BuildListing(window.transform, panel);
        BuildSelectRecordType(window.transform, panel, viewModel);
        GameObject start = Ui("StartRecording", window.transform);
        Set(panel, "_startRecordingPage", start);
        Set(panel, "_startRecordingCommentTypeIndicatorImage", Ui("Icon", start.transform).AddComponent<Image>());
        Set(panel, "_startRecordingHintText", Label("Hint", start.transform, ""));
        CommentsRecordingInterface recording = Ui("Recording", window.transform).AddComponent<CommentsRecordingInterface>();
        Set(recording, "_recordingBar", Ui("Bar", recording.transform).AddComponent<Image>());
        Set(recording, "_commentTypeIndicatorImage", Ui("Icon", recording.transform).AddComponent<Image>());
        Set(recording, "_recordingHintText", Label("Hint", recording.transform, ""));
        Button("Stop", recording.transform, 0f, -100f, "Stop", recording.OnStopRecordingButtonPressed);
        Set(panel, "_recordingInProgressPage", recording);
        Set(panel, "_reviewCommentPage", BuildReview(window.transform, viewModel, listing));
        Set(panel, "_commentsSettingsPanel", BuildSettings(window.transform));

        CommentsManager manager = new GameObject("CommentsManager").AddComponent<CommentsManager>();
        Set(manager, "_commentsPanel", panel);
        Set(manager, "_commentsVM", viewModel);
        Set(manager, "_placedCommentPrefab", PlacedCommentPrefab(false));
        Set(manager, "_stickyNotePrefab", PlacedCommentPrefab(true));
        BuildSpectate(canvas);
        return manager;
    }

    /// <summary>
    /// The listing: its header, three comment buttons, paging, refresh, and what shows when there
    /// are no comments.
    /// </summary>
    private static CommentsListingInterface BuildListing(Transform window, CommentsPanel panel)
    {
        // The listing holds three review buttons at y 50, 0 and -50 (100 − 50·i for i = 1 to 3),
        // with Back, Refresh and Next on the row at y -200.
        CommentsListingInterface listing = Ui("Listing", window).AddComponent<CommentsListingInterface>();
        Set(listing, "_headerText", Label("Header", listing.transform, ""));
        GameObject buttons = Ui("Comments", listing.transform);
        Set(listing, "_commentReviewButtonsParent", buttons);
        for (int i = 1; i <= 3; i++)
        {
            ReviewButton(CommentReviewButtonObject("Comment" + i, buttons.transform, 100f - 50f * i));
        }
        Set(listing, "_pageBackButton", Button("Back", listing.transform, -100f, -200f, "Back", listing.OnPageBackButtonPressed));
        Set(listing, "_pageNextButton", Button("Next", listing.transform, 100f, -200f, "Next", listing.OnPageNextButtonPressed));
        Button("Refresh", listing.transform, 0f, -200f, "Refresh", listing.OnRefreshButtonPressed);
        // The empty-listing indicator is stored as its GameObject, so it can be shown or hidden as
        // a whole.
        Set(listing, "_noCommentsIndicator", Label("NoComments", listing.transform, "No comments").gameObject);
        Set(panel, "_commentsListingPage", listing);
        return listing;
    }

    /// <summary>
    /// The record tab's first page: the four types of comment and the three placement toggles.
    /// </summary>
    private static void BuildSelectRecordType(Transform window, CommentsPanel panel, CommentsViewModel viewModel)
    {
        // The four type buttons sit at x -150, -50, 50 and 150 and call the view model directly.
        // The placement toggles below call the panel.
        GameObject select = Ui("SelectType", window);
        Set(panel, "_selectRecordTypePage", select);
        Button("Picture", select.transform, -150f, 100f, "Picture", viewModel.PictureComment);
        Button("Video", select.transform, -50f, 100f, "Video", viewModel.VideoComment);
        ButtonBehaviour audio = Button("Audio", select.transform, 50f, 100f, "Audio", viewModel.AudioComment);
        // The audio button's icon is stored along with two sprites for whether audio comments are
        // available.
        Set(panel, "_audioButtonIconImage", Ui("Icon", audio.transform).AddComponent<Image>());
        Set(panel, "_audioCommentAvailableSprite", new Sprite { name = "Microphone" });
        Set(panel, "_audioCommentUnavailableSprite", new Sprite { name = "No Microphone" });
        Button("Text", select.transform, 150f, 100f, "Text", viewModel.TextComment);
        Set(panel, "_partSelectToggle", PlacementToggle("PartSelect", select.transform, -100f, panel.OnPartSelectToggleChanged));
        Set(panel, "_partAttachToggle", PlacementToggle("PartAttach", select.transform, 0f, panel.OnPartAttachToggleChanged));
        Set(panel, "_stickyNoteToggle", PlacementToggle("StickyNote", select.transform, 100f, panel.OnStickyNoteToggleChanged));
    }

    /// <summary>
    /// Makes a toggle at x on the row at y 0. It calls the given handler on change and adds an
    /// InteractionMenuToggle linked back to that toggle, which is returned.
    /// </summary>
    private static InteractionMenuToggle PlacementToggle(string name, Transform parent, float x, UnityAction<bool> changed)
    {
        Toggle toggle = Ui(name, parent, x, 0f).AddComponent<Toggle>();
        toggle.onValueChanged.AddListener(changed);
        return Set(toggle.gameObject.AddComponent<InteractionMenuToggle>(), "_linkedToggle", toggle);
    }

    /// <summary>
    /// The review page: back, spectate, header and icon; the text field, the picture, the audio
    /// and the video; accept and reject.
    /// </summary>
    private static CommentsReviewInterface BuildReview(Transform window, CommentsViewModel viewModel, CommentsListingInterface listing)
    {
        GameObject page = Ui("Review", window);
        // The page starts hidden.
        page.SetActive(false);
        CommentsReviewInterface review = page.AddComponent<CommentsReviewInterface>();
        Set(review, "_backButton", Button("Back", page.transform, -200f, 200f, "Back", viewModel.PageBack).gameObject);
        ButtonBehaviour spectateButton = Button("Spectate", page.transform, 200f, 200f, "View", review.OnSpectateButtonPressed);
        SpectateCommentButton spectate = spectateButton.gameObject.AddComponent<SpectateCommentButton>();
        // Looks up a child named Label holding a TextMeshProUGUI on the button that was just made.
        Set(spectate, "spectateCommentButtonText", spectateButton.transform.Find("Label").GetComponent<TextMeshProUGUI>());
        Set(spectate, "spectateCommentButtonImage", spectateButton.gameObject.AddComponent<Image>());
        Set(spectate, "startSpectateIcon", new Sprite { name = "Eye" });
        Set(spectate, "stopSpectateIcon", new Sprite { name = "Stop" });
        Set(review, "_spectateCommentButton", spectate);
        Set(review, "_headerText", Label("Header", page.transform, ""));
        Set(review, "_commentTypeIndicatorImage", Ui("Icon", page.transform, -150f, 200f).AddComponent<Image>());
        Set(review, "_dictateTextButton", Button("Dictate", page.transform, 200f, 0f, "Dictate"));
        GameObject text = Ui("Text", page.transform, 0f, -100f);
        // The input field is added before InputFieldBehaviour, so the field is present when the
        // behaviour is attached.
        text.AddComponent<TMP_InputField>();
        Set(review, "_commentText", text.AddComponent<InputFieldBehaviour>());
        Set(review, "_pictureDisplay", Ui("Picture", page.transform).AddComponent<Image>());
        Set(review, "_audioDisplay", Ui("Audio", page.transform).AddComponent<AudioSource>());
        VideoPlaybackViewModel video = Ui("Video", page.transform).AddComponent<VideoPlaybackViewModel>();
        Set(video, "_videoPlayer", video.gameObject.AddComponent<VideoPlayer>());
        Set(video, "_initialPlayOverlay", Button("PlayOverlay", video.transform, 0f, 0f, "Play", video.OnPlayPauseButtonPressed).gameObject);
        // The play/pause control lives under the hover handler, which is given it as its only
        // managed object. The overlay button calls the same play/pause method.
        EnableOtherOnHover hoverMenu = Ui("HoverMenu", video.transform).AddComponent<EnableOtherOnHover>();
        Set(hoverMenu, "_managedObjects", new[] { Button("PlayPause", hoverMenu.transform, 0f, -50f, "Play/Pause", video.OnPlayPauseButtonPressed).gameObject });
        Set(video, "_playbackHoverMenu", hoverMenu);
        Set(review, "_videoDisplay", video);
        GameObject acceptReject = Ui("AcceptReject", page.transform, 0f, -200f);
        Set(review, "_acceptRejectButtons", acceptReject);
        // Accept and reject go to the listing, not the review page. Only Accept is kept as a
        // field.
        Set(review, "_acceptButton", Button("Accept", acceptReject.transform, -50f, 0f, "Accept", listing.OnAcceptButtonPressed));
        Button("Reject", acceptReject.transform, 50f, 0f, "Reject", listing.OnRejectButtonPressed);
        return review;
    }

    private static CommentsSettingsPanel BuildSettings(Transform window)
    {
        // Builds the settings page hidden at x 300, with a canvas group for the show toggles and
        // one for the size slider.
        GameObject panel = Ui("SettingsPanel", window, 300f, 0f);
        panel.SetActive(false);
        CommentsSettingsPanel settings = panel.AddComponent<CommentsSettingsPanel>();
        Set(settings, "_showTogglesCanvasGroup", Ui("ShowToggles", panel.transform).AddComponent<CanvasGroup>());
        GameObject size = Ui("Size", panel.transform, 0f, -50f);
        Set(settings, "_sliderCanvasGroup", size.AddComponent<CanvasGroup>());
        Slider slider = size.AddComponent<Slider>();
        // Placed comments scale from 0.5 to 3, and each move of the slider goes to
        // SetPlacedCommentsScale.
        slider.minValue = 0.5f;
        slider.maxValue = 3f;
        slider.onValueChanged.AddListener(settings.SetPlacedCommentsScale);
        Set(settings, "_placedCommentsSizeSlider", slider);
        Button("Back", panel.transform, 0f, -100f, "Back", settings.OnBackButtonPressed);
        return settings;
    }

    /// <summary>
    /// A comment placed on a part: its point, and the comment with its button and its pop-up; a
    /// sticky note's comment also has its text field.
    /// </summary>
    private static PlacedCommentAttachPoint PlacedCommentPrefab(bool isStickyNote)
    {
        // Both prefabs share one layout: an attach point whose Comment child holds the comment,
        // its review button and a hidden pop-up. A sticky note uses StickyNoteComment with an
        // input field, and a plain comment uses BasePlacedComment.
        GameObject point = new GameObject(isStickyNote ? "StickyNote" : "PlacedComment");
        EngineHost.MakePrefab(point);
        PlacedCommentAttachPoint attachPoint = point.AddComponent<PlacedCommentAttachPoint>();
        GameObject comment = Child("Comment", point.transform);
        BasePlacedComment placed;
        if (isStickyNote)
        {
            GameObject field = Ui("Field", comment.transform);
            field.AddComponent<TMP_InputField>();
            placed = Set(comment.AddComponent<StickyNoteComment>(), "_inputField", field.AddComponent<InputFieldBehaviour>());
        }
        else
        {
            placed = comment.AddComponent<BasePlacedComment>();
        }
        GameObject button = CommentReviewButtonObject("Button", comment.transform, 0f);
        // Placed comments use the PlacedCommentReviewButton subtype, wired the same way as the
        // listing's buttons.
        Set(placed, "_reviewButton", ReviewButton<PlacedCommentReviewButton>(button));
        PlacedCommentPopUpHandler popUpHandler = button.AddComponent<PlacedCommentPopUpHandler>();
        GameObject popUp = Ui("PopUp", comment.transform, 0f, 50f);
        Label("Label", popUp.transform, "Open the comment");
        popUp.SetActive(false);
        Set(popUpHandler, "_popUp", popUp);
        Set(popUpHandler, "_popUpPanel", popUp.AddComponent<DraggableAnnotationHandler>());
        // Set returns the attach point, so the finished prefab root is returned with its comment
        // linked.
        return Set(attachPoint, "_attachedComment", placed);
    }

    /// <summary>
    /// Makes a clickable row at y holding a Button, an empty Label child and an Icon image at x
    /// -100. ReviewButton later finds those children by these names.
    /// </summary>
    private static GameObject CommentReviewButtonObject(string name, Transform parent, float y)
    {
        GameObject button = Ui(name, parent, 0f, y);
        button.AddComponent<Button>();
        Label("Label", button.transform, "");
        Ui("Icon", button.transform, -100f, 0f).AddComponent<Image>();
        return button;
    }

    /// <summary>
    /// Adds a review button of type T and makes its click call OnButtonPressed. It then finds the
    /// row's Label and Icon children, so the row must come from CommentReviewButtonObject or carry
    /// the same child names.
    /// </summary>
    private static T ReviewButton<T>(GameObject button) where T : CommentReviewButton
    {
        T review = button.AddComponent<T>();
        button.GetComponent<Button>().onClick.AddListener(review.OnButtonPressed);
        Set(review, "_labelText", button.transform.Find("Label").GetComponent<TMP_Text>());
        return Set(review, "_typeIcon", button.transform.Find("Icon").GetComponent<Image>());
    }

    /// <summary>
    /// The plain form used by the listing's three buttons.
    /// </summary>
    private static CommentReviewButton ReviewButton(GameObject button) => ReviewButton<CommentReviewButton>(button);

    /// <summary>
    /// The spectating of a comment's author: the camera it views through and the overlay that
    /// says whom it follows; the session's users.
    /// </summary>
    private static void BuildSpectate(Transform canvas)
    {
        // The connections manager is created on its own root object, and nothing here keeps a
        // reference to it.
        new GameObject("Connections").AddComponent<MultiUserConnectionsManager>();
        GameObject camera = new GameObject("SpectateCamera");
        EngineHost.MakePrefab(camera);
        // The camera starts disabled. The spectate component is given this object to create
        // cameras from.
        camera.AddComponent<Camera>().enabled = false;
        // The overlay at y 400 on the canvas shows spectating status through its Status label.
        GameObject overlay = Ui("SpectatingOverlay", canvas, 0f, 400f);
        MultiUserSpectate spectate = new GameObject("Spectate").AddComponent<MultiUserSpectate>();
        Set(spectate, "_spectateCameraPrefab", camera);
        Set(spectate, "_spectatingOverlayPanel", overlay);
        Set(spectate, "_spectateStatusText", Label("Status", overlay.transform, ""));
    }
}
