using UnityEngine;

namespace TheoremDesktop.InteractionSystem
{
    /// <summary>
    /// The desktop player: its transform is where the player's feet are.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public static Player Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
