/*
 * Keeps one menu instance whose visibility follows the guides manager's author mode. Start caches
 * the manager, subscribes to its mode-change event, applies the UI scale and hides the menu.
 * OnDestroy removes the subscription. The StartGuide coroutine waits until the end of the frame,
 * then syncs visibility with the current mode and initialises the media panel.
 */
using Tallafen.Guides.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tallafen.Guides.UI
{
    public class AuthorMenu : HandheldMenu
    {
        public static AuthorMenu Instance { get; private set; }
        private GuidesManager _guidesManager;

        public void SetScale(float scale)
        {
            if (PlatformHandler.IsVR)
            {
                // The scale setting is in millimetres: a UIScale of 2 gives a localScale of 0.002
                // on every axis.
                GetComponent<RectTransform>().localScale = Vector3.one * scale / 1000f; // Turns mm to m
            }
        }

        private IEnumerator StartGuide()
        {
            // Waits until the end of the frame before reading IsAuthorMode and initialising the
            // media panel.
            yield return new WaitForEndOfFrame();
            SetMenuActive(_guidesManager.IsAuthorMode);

            MediaPanel.Instance.Initialise();
        }

        private void OnModeChange()
        {
            SetMenuActive(_guidesManager.IsAuthorMode);
        }

        private void Awake()
        {
            // The instance is set in Awake so other components can read it from their Start.
            Instance = this;
        }

        private void Start()
        {
            _guidesManager = GuidesManager.Instance;

            _guidesManager.OnModeChange += OnModeChange;

            SetScale(GuidesSettings.Instance.UIScale);
            // The first SetMenuActive call also shows the default panel (see
            // HandheldMenu.SetMenuActive), so the menu starts hidden but with a panel chosen.
            SetMenuActive(false);
        }

        private void OnDestroy()
        {
            _guidesManager.OnModeChange -= OnModeChange;
        }
    }
}
