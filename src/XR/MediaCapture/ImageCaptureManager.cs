using System;
using System.Collections;
using UnityEngine;

namespace XR.MediaCapture
{
    /// <summary>
    /// Takes a picture of the screen once the frame is drawn, and tells who waits for it.
    /// </summary>
    public class ImageCaptureManager : MonoBehaviour
    {
        public event Action<Texture2D> OnImageRecorded;

        private IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            OnImageRecorded?.Invoke(ScreenCapture.CaptureScreenshotAsTexture());
        }
    }
}
