/*
 * Shows one page of session comments on a fixed set of review buttons, with back and next paging
 * and a count in the header. Initialise must run first: it stores the owning CommentsPanel and
 * collects the buttons, and every later refresh depends on both. SetComments replaces the list and
 * resets to the first page, and SetPageActive redraws whenever the page becomes visible. Selecting
 * a button, refreshing, accepting or rejecting all pass straight back to the CommentsPanel, which
 * owns the comment state.
 */
using General;
using System;
using TMPro;
using UnityEngine;
using XR.External;
using XR.UI;

namespace XR.Comments
{
    public class CommentsListingInterface : MonoBehaviour
    {
        /// <summary>
        /// When false, SetPageActive leaves this object's active state alone and only redraws the
        /// buttons.
        /// </summary>
        [SerializeField] bool _activateWithPage = true;

        [SerializeField]
        private TMP_Text _headerText;

        [SerializeField]
        private GameObject _commentReviewButtonsParent;

        [SerializeField]
        private BaseTSButton _pageBackButton, _pageNextButton;

        [SerializeField]
        private GameObject _noCommentsIndicator;

        private SessionComment[] _comments;
        /// <summary>
        /// Collected once from _commentReviewButtonsParent, including inactive children; their
        /// count is the page size.
        /// </summary>
        private CommentReviewButton[] _commentReviewButtons;

        private CommentsPanel _commentsPanel;

        private int _commentPage;

        private bool _hasInitialised;

        /// <summary>
        /// Repeat calls are ignored, so the buttons keep the first panel and view model they were
        /// given.
        /// </summary>
        public void Initialise(CommentsPanel commentsPanel)
        {
            if (!_hasInitialised)
            {
                _commentsPanel = commentsPanel;

                _commentReviewButtons = _commentReviewButtonsParent.GetComponentsInChildren<CommentReviewButton>(true);

                foreach (CommentReviewButton commentReviewButton in _commentReviewButtons)
                {
                    // Each button reports a click through CommentSelected, which forwards non-null
                    // comments to the panel.
                    commentReviewButton.Initialise(commentsPanel.CommentsVM, CommentSelected);
                }

                _hasInitialised = true;
            }
        }

        public void SetPageActive(bool active)
        {
            if (_activateWithPage)
            {
                gameObject.SetActive(active);
            }

            if (active)
            {
                UpdateCommentButtons();
            }
        }

        public void CommentSelected(SessionComment comment)
        {
            if (comment != null)
            {
                _commentsPanel.RequestComment(comment);
            }
        }

        public void SetComments(SessionComment[] sessionComments, string componentName)
        {
            bool hasComments = sessionComments != null && sessionComments.Length > 0;

            _comments = sessionComments;
            // A new list always starts on the first page.
            _commentPage = 0;

            // The header is the last name of componentName, plus the count in brackets when there
            // are comments, e.g. "Name (3)".
            _headerText.text =
                BaseCommentsManager.Instance.ExtractLastName(componentName) + 
                (hasComments ? $" ({sessionComments.Length})" : string.Empty);

            // The button area and the no-comments indicator are shown exactly opposite to each
            // other.
            _commentReviewButtonsParent.SetActive(hasComments);
            _noCommentsIndicator.SetActive(!hasComments);

            if (hasComments)
            {
                UpdateCommentButtons();
            }
        }

        private void UpdateCommentButtons()
        {
            // Before Initialise there are no buttons, so nothing is drawn.
            if (_commentReviewButtons == null || _commentReviewButtons.Length == 0)
            {
                return;
            }

            try
            {
                int numCommentButtons = _commentReviewButtons.Length;
                // Example with 4 buttons and 10 comments: page 1 gives offset 4 and 6 remaining,
                // so comments 4 to 7 fill all buttons and next stays enabled; page 2 gives offset
                // 8 and 2 remaining, so comments 8 and 9 are shown and buttons 2 and 3 are hidden.
                int commentOffset = numCommentButtons * _commentPage;
                int numRemainingComments = _comments == null ? 0 : _comments.Length - commentOffset;

                for (int i = 0; i < numRemainingComments && i < numCommentButtons; i++)
                {
                    SessionComment comment = _comments[i + commentOffset];

                    string componentName = comment.ComponentInstanceId;
                    // For these two placement types the last path segment is removed first, so the
                    // label names the element one level up.
                    if (comment.PlacementType == "AttachedToPart" || comment.PlacementType == "StickyNote")
                    {
                        componentName = BaseCommentsManager.Instance.RemoveLastComponentFromPath(componentName);
                    }

                    _commentReviewButtons[i].Show(comment, BaseCommentsManager.Instance.ExtractLastName(componentName));
                }

                // Buttons past the last comment on this page are hidden.
                for (int i = numRemainingComments; i < numCommentButtons; i++)
                {
                    _commentReviewButtons[i].Hide();
                }

                _pageBackButton.interactable = _commentPage > 0;
                // Next is enabled only while more comments remain than one page holds.
                _pageNextButton.interactable = numRemainingComments > numCommentButtons;
            }
            catch (Exception exc)
            {
                // Any failure while filling the page is logged as a warning, and the page is left
                // as far as it got.
                Debug.LogWarning($"Comment Entries error: {exc.Message}");
            }
        }

        public void OnPageBackButtonPressed()
        {
            _commentPage--;
            UpdateCommentButtons();
        }

        public void OnPageNextButtonPressed()
        {
            _commentPage++;
            UpdateCommentButtons();
        }

        public void OnRefreshButtonPressed()
        {
            // The panel reloads the listing and keeps the current page number.
            _commentsPanel.RefreshCommentsListing(retainPageNumber: true);
        }

        public void OnRejectButtonPressed()
        {
            _commentsPanel.CommentRejected();
        }

        public void OnAcceptButtonPressed()
        {
            _commentsPanel.CommentAccepted();
        }
    }
}
