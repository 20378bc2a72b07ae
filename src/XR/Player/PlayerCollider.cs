/*
 * Publishes the last-woken instance, and the Collider on that instance's GameObject, through
 * static properties assigned in Awake.
 */
using UnityEngine;

namespace XR.Player
{
    /// <summary>
    /// Exposes the player's collider
    /// </summary>
    public class PlayerCollider : MonoBehaviour
    {
        public static PlayerCollider Instance { get; private set; }

        public Collider Collider { get; private set; }

        private void Awake()
        {
            Instance = this;
            Collider = GetComponent<Collider>();
        }
    }
}
