/*
 * Destroying this point removes its parent ruler, found once in Awake, passing false to Remove.
 */
using UnityEngine;
namespace XR.Measurement
{
    public class RulerAttachPoint : MonoBehaviour
    {
        private RulerLine _ruler;
        private void Awake()
        {
            _ruler = GetComponentInParent<RulerLine>();
        }
        private void OnDestroy()
        {
            _ruler.Remove(false);
        }
    }
}
