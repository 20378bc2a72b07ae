// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// selection, navigation by position, clicks and events, with no drawing.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// A parameterless callback.
    /// </summary>
    public delegate void UnityAction();

    /// <summary>
    /// The listeners of an event; a copy made by Instantiate calls the clone's objects, as the
    /// target and as an argument (a listener given its argument is a call with the objects it holds).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> _calls = new List<Delegate>();

        public void RemoveAllListeners() => _calls.Clear();

        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy._calls = _calls.ConvertAll(call => call.Target == null ? call : Delegate.CreateDelegate(call.GetType(), Remapped(call.Target, map), call.Method));
            return copy;
        }

        private static object Remapped(object target, Dictionary<Object, Object> map)
        {
            if (target is Object engineObject)
            {
                return map.TryGetValue(engineObject, out Object mapped) ? mapped : target;
            }
            if (target == null || !target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                return target;
            }
            object held = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            foreach (FieldInfo field in held.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                field.SetValue(held, Remapped(field.GetValue(held), map));
            }
            return held;
        }
    }

    /// <summary>
    /// A callback with one argument.
    /// </summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// An event with one argument.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _calls.ToArray())
            {
                call(arg0);
            }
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
    /// Receives the pointer entering it.
    /// </summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>
    /// Receives the pointer leaving it.
    /// </summary>
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>
    /// Receives the pointer letting go of it.
    /// </summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>
    /// The kinds of event an event trigger passes on.
    /// </summary>
    public enum EventTriggerType
    {
        PointerUp
    }

    /// <summary>
    /// Passes the pointer events it receives to the calls set for them, as the inspector sets them.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerUpHandler
    {
        /// <summary>
        /// The calls for one kind of event.
        /// </summary>
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        /// <summary>
        /// An event that carries the event's data.
        /// </summary>
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [SerializeField] private List<Entry> _triggers = new List<Entry>();

        public List<Entry> triggers => _triggers;

        public void OnPointerUp(PointerEventData eventData) => _triggers.FindAll(entry => entry.eventID == EventTriggerType.PointerUp).ForEach(entry => entry.callback.Invoke(eventData));
    }

    /// <summary>
    /// Told when it becomes the selection.
    /// </summary>
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    /// <summary>
    /// Told when it stops being the selection.
    /// </summary>
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    /// <summary>
    /// Base of the input modules, which turn input into UI events.
    /// </summary>
    public abstract class BaseInputModule : MonoBehaviour
    {
    }

    /// <summary>
    /// The mouse and keyboard input module: it knows the object under the pointer.
    /// </summary>
    public class StandaloneInputModule : BaseInputModule
    {
        protected GameObject GetCurrentFocusedGameObject() => EventSystem.current?._pointerOver;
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
        internal GameObject _pointerOver;

        public static EventSystem current { get; set; }

        public bool sendNavigationEvents { get; set; } = true;

        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        public GameObject currentSelectedGameObject => _selected;

        /// <summary>
        /// True while the pointer is over an active UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => _pointerOver != null && _pointerOver.activeInHierarchy;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);

        /// <summary>
        /// Tells the old selection that it is deselected and the new one that it is selected.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selected == selected)
            {
                return;
            }
            GameObject previous = _selected;
            _selected = selected;
            BaseEventData eventData = pointer ?? new BaseEventData(this);
            foreach (IDeselectHandler handler in previous != null ? previous.GetComponents<IDeselectHandler>() : new IDeselectHandler[0])
            {
                handler.OnDeselect(eventData);
            }
            foreach (ISelectHandler handler in selected != null ? selected.GetComponents<ISelectHandler>() : new ISelectHandler[0])
            {
                handler.OnSelect(eventData);
            }
        }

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

namespace UnityEngine
{
    /// <summary>
    /// How a canvas is drawn.
    /// </summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    /// <summary>
    /// The root of a UI: its RectTransform spans the screen.
    /// </summary>
    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode _renderMode;
        [SerializeField] private int _sortingOrder;

        public RenderMode renderMode
        {
            get { return _renderMode; }
            set { _renderMode = value; }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set { _sortingOrder = value; }
        }

        /// <summary>
        /// The camera of a camera-space canvas; none for a screen overlay.
        /// </summary>
        public Camera worldCamera { get; set; }

        /// <summary>
        /// Nothing to update: the stand-in keeps no drawn state.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    /// <summary>
    /// Fades and blocks the UI under it.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        /// <summary>
        /// Whether the pointer can reach the controls under it.
        /// </summary>
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>
    /// Screen and UI rectangle conversions.
    /// </summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// The point of the rectangle's plane under a screen point, in the rectangle's local space:
        /// on an overlay canvas (no camera) screen pixels are world units.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.rotation * Vector3.forward;
                float along = Vector3.Dot(normal, ray.direction);
                if (Math.Abs(along) < 1e-6f)
                {
                    localPoint = Vector2.zero;
                    return false;
                }
                world = ray.origin + ray.direction * (Vector3.Dot(normal, rect.position - ray.origin) / along);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Scales a canvas to the screen; the stand-in's canvases keep a scale of 1.
    /// </summary>
    public class CanvasScaler : MonoBehaviour
    {
    }

    /// <summary>
    /// Lays out UI; the stand-in has no layout, so sizes stay as they are set.
    /// </summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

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
        public Sprite sprite { get; set; }

        /// <summary>
        /// How much of a filled image shows, from 0 to 1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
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

        /// <summary>
        /// Interactable unless a CanvasGroup above it is not.
        /// </summary>
        public virtual bool IsInteractable()
        {
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
            {
                if (group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return _interactable;
        }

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

namespace UnityEngine.UI
{
    /// <summary>
    /// An on/off switch: a click flips it and tells onValueChanged.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// The event of a toggle change.
        /// </summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;
        [SerializeField] private ToggleEvent _onValueChanged = new ToggleEvent();
        [SerializeField] private ToggleGroup _group;

        public ToggleEvent onValueChanged => _onValueChanged;

        public ToggleGroup group
        {
            get { return _group; }
            set { _group = value; }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    if (value && _group != null)
                    {
                        _group.NotifyToggleOn(this);
                    }
                    _onValueChanged.Invoke(value);
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value) => _isOn = value;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>
    /// Toggles of which one at most is on: one turned on turns the others off (all may be off).
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in FindObjectsOfType<Toggle>())
            {
                if (other != toggle && other.group == this)
                {
                    other.isOn = false;
                }
            }
        }
    }

    /// <summary>
    /// A handle dragged along a range: a change of value tells onValueChanged.
    /// </summary>
    public class Slider : Selectable
    {
        /// <summary>
        /// The event of a value change.
        /// </summary>
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged => _onValueChanged;

        public float minValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public float value
        {
            get { return _value; }
            set
            {
                float clamped = Mathf.Clamp(value, _minValue, _maxValue);
                if (clamped != _value)
                {
                    _value = clamped;
                    _onValueChanged.Invoke(clamped);
                }
            }
        }

        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp(input, _minValue, _maxValue);
    }
}
