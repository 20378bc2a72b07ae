/*
 * RefreshModels starts the web client's asynchronous model fetch and hands the task to a
 * coroutine. The coroutine polls the task once a frame, so the completion or error callback runs
 * on Unity's main thread. Instance is the last component of this type to wake. Set the callbacks
 * before the fetch finishes, because an unset callback is skipped.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using XR.External;

namespace XR.ModelSelect
{
    /// <summary>
    /// Refreshes the model listing from the model server, and tells when it is done or failed.
    /// </summary>
    public class BaseSelectableRefreshManager : MonoBehaviour
    {
        public static BaseSelectableRefreshManager Instance { get; private set; }

        public Action OnRefreshCompleteAction { get; set; }

        public Action<string, string, bool> OnRefreshErrorAction { get; set; }

        public void RefreshModels()
        {
            Task<CADFile[]> refresh = WebClientManager.Instance.GetModelsAsync();
            StartCoroutine(WaitForRefresh(refresh));
        }

        private System.Collections.IEnumerator WaitForRefresh(Task<CADFile[]> refresh)
        {
            // Polled each frame instead of awaited, so that the callbacks run on the main thread.
            yield return new WaitUntil(() => refresh.IsCompleted);
            if (refresh.IsFaulted)
            {
                // Only a faulted task reports an error. Any other finish, cancellation included,
                // invokes the completion action below.
                OnRefreshErrorAction?.Invoke("Model Refresh", refresh.Exception.InnerException.Message, false);
            }
            else
            {
                OnRefreshCompleteAction?.Invoke();
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
