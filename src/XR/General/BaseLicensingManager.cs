using System;
using System.Collections;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using XR.External;

namespace XR.General
{
    /// <summary>
    /// Asks the licence server whether this machine may use a feature.
    /// </summary>
    public class BaseLicensingManager : MonoBehaviour
    {
        private static readonly HttpClient _client = new HttpClient();

        [SerializeField] private string _licenceServerUrl;

        public static BaseLicensingManager Instance { get; private set; }

        private readonly System.Collections.Generic.HashSet<EFeatureType> _licensedFeatures = new System.Collections.Generic.HashSet<EFeatureType>();

        public bool IsValid { get; private set; }

        /// <summary>
        /// Whether a check found this machine licensed to follow guides, and to author them.
        /// </summary>
        public bool GuidesOperatorLicense => _licensedFeatures.Contains(EFeatureType.GuidesOperator);
        public bool GuidesAuthorLicense => _licensedFeatures.Contains(EFeatureType.GuidesAuthor);

        /// <summary>
        /// Whether a check found this machine licensed to read and write comments.
        /// </summary>
        public bool CommentsLicense => _licensedFeatures.Contains(EFeatureType.Comments);

        public string Error { get; private set; }

        /// <summary>
        /// Runs until the server answers; then IsValid and Error hold its answer.
        /// </summary>
        public IEnumerator CheckFeatureLicense(EFeatureType feature)
        {
            IsValid = false;
            Task<string> check = _client.GetStringAsync(_licenceServerUrl.TrimEnd('/') + "/licence/" + feature);
            yield return new WaitUntil(() => check.IsCompleted);
            try
            {
                JsonElement answer = JsonDocument.Parse(check.Result).RootElement;
                IsValid = answer.GetProperty("IsValid").GetBoolean();
                if (IsValid)
                {
                    _licensedFeatures.Add(feature);
                }
                Error = IsValid ? null : answer.GetProperty("Error").GetString();
            }
            catch (Exception e)
            {
                Error = "The licence server could not be asked: " + (e.InnerException ?? e).Message;
            }
        }

        /// <summary>
        /// Forgets the last check's error, and gives it.
        /// </summary>
        public string ClearError()
        {
            string error = Error;
            Error = null;
            return error;
        }

        /// <summary>
        /// Checks the feature an experience needs: snapshots are the product build, a layout the
        /// production layout, the rest visualisation.
        /// </summary>
        public IEnumerator CheckFeatureLicenseByExperience(EMainExperienceType experience)
        {
            EFeatureType feature = experience == EMainExperienceType.Snapshots ? EFeatureType.ProductBuild : experience == EMainExperienceType.Layout ? EFeatureType.ProductionLayout : EFeatureType.Visualization;
            return CheckFeatureLicense(feature);
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
