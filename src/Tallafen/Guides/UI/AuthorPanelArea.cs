using System.Linq;
using UnityEngine;
using XR.Assembly;

namespace Tallafen.Guides.UI
{
    /// <summary>
    /// An area of the author menu shown only while the highlighted object is of the types it is
    /// for.
    /// </summary>
    public abstract class AuthorPanelArea : MonoBehaviour
    {
        [SerializeField] private GuideObjectType[] _shownFor;

        public bool IsVisible => gameObject.activeSelf;

        /// <summary>
        /// Told after the author menu has taken the newly highlighted object.
        /// </summary>
        public virtual void LateNewObjectHighlighted(GuidesObject guidesObject, CADNode cadNode) => gameObject.SetActive(_shownFor.Contains(guidesObject.ObjectType));

        /// <summary>
        /// Hidden until an object it is for is highlighted.
        /// </summary>
        protected virtual void Start() => gameObject.SetActive(false);
    }
}
