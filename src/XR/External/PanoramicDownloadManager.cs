/*
 * Downloads the package of PanoramaPackageFileContainer through the web client on a worker thread,
 * writes it to PackagePath, and reports success in the log or failure in the error display. Both
 * properties must be set before ForceStart. Instance refers to the last component that woke.
 */
using System.Collections;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace XR.External
{
    /// <summary>
    /// Downloads a panorama's package from the model server to its path in the cache.
    /// </summary>
    public class PanoramicDownloadManager : MonoBehaviour
    {
        public static PanoramicDownloadManager Instance { get; private set; }

        public string PackagePath { get; set; }

        public CADFile PanoramaPackageFileContainer { get; set; }

        public void ForceStart()
        {
            StartCoroutine(Download());
        }

        private IEnumerator Download()
        {
            // The values are copied to locals so the worker uses those set at start, even if the
            // properties change meanwhile.
            CADFile file = PanoramaPackageFileContainer;
            string path = PackagePath;
            Task download = Task.Run(async () =>
            {
                byte[] package = await WebClientManager.Instance.GetModelFileAsync(file.Id, CancellationToken.None);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                await File.WriteAllBytesAsync(path, package);
            });
            yield return new WaitUntil(() => download.IsCompleted);
            if (download.IsCompletedSuccessfully)
            {
                Debug.Log("Panorama package downloaded to " + path);
            }
            else
            {
                // Task.Run wraps the failure in an AggregateException; the first inner message is
                // shown under the file's name.
                ApplicationManager.Instance.ErrorDisplay.ShowError(file.Name, "Failed to download file:\n" + download.Exception.InnerException.Message);
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
