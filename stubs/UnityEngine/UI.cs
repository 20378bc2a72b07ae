// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// selection, navigation by position, clicks and events, with no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// A parameterless callback.
    /// </summary>
    public delegate void UnityAction();

    /// <summary>
    /// The listeners of an event; a copy made by Instantiate calls the clone's objects.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> _calls = new List<Delegate>();

        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy._calls = _calls.ConvertAll(call =>
                call.Target is Object target && map.TryGetValue(target, out Object mapped)
                    ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method)
                    : call);
            return copy;
        }
    }

    /// <summary>
    /// An event with no arguments.
    /// </summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => _calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in _calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Marker of the UI event handler interfaces.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>
    /// Receives a pointer click.
    /// </summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// Data of a UI event.
    /// </summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>
    /// Data of a pointer event.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// <summary>
    /// Holds the UI selection; the last one enabled is the current one.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private GameObject _selected;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject => _selected;

        public void SetSelectedGameObject(GameObject selected) => _selected = selected;

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// A visible UI element with a colour.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    /// <summary>
    /// A UI image.
    /// </summary>
    public class Image : Graphic
    {
    }

    /// <summary>
    /// A UI control that can be selected and navigated to: its neighbours are found by position.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public virtual bool IsInteractable() => _interactable;

        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        public Selectable FindSelectableOnDown() => FindSelectable(Vector3.down);

        public Selectable FindSelectableOnRight() => FindSelectable(Vector3.right);

        public Selectable FindSelectableOnUp() => FindSelectable(Vector3.up);

        public Selectable FindSelectableOnLeft() => FindSelectable(Vector3.left);

        /// <summary>
        /// The enabled, interactable selectable that lies in the direction and is nearest and best
        /// aligned with it: the highest projection over squared distance wins.
        /// </summary>
        private Selectable FindSelectable(Vector3 direction)
        {
            Selectable best = null;
            float bestScore = 0f;
            foreach (GameObject root in EngineHost.Roots())
            {
                foreach (Selectable other in root.GetComponentsInChildren<Selectable>())
                {
                    Vector3 offset = other.transform.position - transform.position;
                    float along = Vector3.Dot(direction, offset);
                    if (other == this || !other.enabled || !other.IsInteractable() || along <= 0f)
                    {
                        continue;
                    }
                    float score = along / offset.sqrMagnitude;
                    if (score > bestScore)
                    {
                        best = other;
                        bestScore = score;
                    }
                }
            }
            return best;
        }
    }

    /// <summary>
    /// A push button: a click invokes onClick when it is active and interactable.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// The event of a button click.
        /// </summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => _onClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }
}
