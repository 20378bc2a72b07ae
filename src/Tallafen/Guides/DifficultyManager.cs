using UnityEngine;

namespace Tallafen.Guides
{
    /// <summary>
    /// The level the running guide is followed at.
    /// </summary>
    public class DifficultyManager : MonoBehaviour
    {
        public static DifficultyManager Instance { get; private set; }

        public GuideDifficulty Difficulty { get; set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
