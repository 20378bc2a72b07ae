using UnityEngine;

namespace XR.Measurement
{
    /// <summary>
    /// The measurements taken on the shown model: its rulers.
    /// </summary>
    public class BaseMeasurementBehaviour : MonoBehaviour
    {
        public static BaseMeasurementBehaviour Instance { get; private set; }

        /// <summary>
        /// Removes every ruler at once.
        /// </summary>
        public virtual void ForceClearAllRulers()
        {
            foreach (RulerLine ruler in FindObjectsOfType<RulerLine>())
            {
                Destroy(ruler.gameObject);
            }
        }

        public void RemoveAllMeasurements() => ForceClearAllRulers();

        protected virtual void Awake()
        {
            Instance = this;
        }
    }
}
