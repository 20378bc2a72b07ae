using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace XR.MetaData
{
    /// <summary>
    /// The metadata panel: the name of an item and the data the server holds on it.
    /// </summary>
    public class MetaDataManager : MonoBehaviour
    {
        [SerializeField] private GameObject _panel;
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _data;

        /// <summary>
        /// Shows the item's panel at once, and its data when the request answers.
        /// </summary>
        public void ShowData(string item, Func<Task<Dictionary<string, string>>> request)
        {
            _panel.SetActive(true);
            _title.text = item;
            _data.text = "Loading...";
            StartCoroutine(ShowWhenAnswered(request()));
        }

        public void Close() => _panel.SetActive(false);

        private IEnumerator ShowWhenAnswered(Task<Dictionary<string, string>> request)
        {
            yield return new WaitUntil(() => request.IsCompleted);
            _data.text = request.IsCompletedSuccessfully
                ? string.Join("\n", request.Result.Select(entry => entry.Key + ": " + entry.Value))
                : "No data: " + request.Exception.InnerException.Message;
        }
    }
}
