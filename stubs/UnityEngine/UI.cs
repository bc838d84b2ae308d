// Stand-in for Unity's UI package (UnityEngine.UI), its events (UnityEngine.Events) and the event system
// interfaces (UnityEngine.EventSystems): state and events only. Clicks and drags are delivered by the host
// (UnityHost.Host) the way the EventSystem delivers them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Inspector (persistent) listeners run first and survive Instantiate, re-targeted at the copies;
    /// listeners added at runtime run after them and are not copied.
    /// </summary>
    public abstract class UnityEventBase
    {
        internal readonly List<(Delegate call, object[] args)> persistent = new List<(Delegate, object[])>();
        private protected readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() => calls.Clear();

        private protected void Dispatch(object[] args)
        {
            foreach (var p in persistent.ToArray())
            {
                if (p.call.Target is Object target && target == null) continue;
                Run(p.call, p.args ?? args);
            }
            // Runtime listeners run here even when their target is a destroyed object; Unity skips
            // destroyed targets for these, as it does for inspector listeners.
            foreach (Delegate d in calls.ToArray()) Run(d, args);
        }

        private static void Run(Delegate d, object[] args)
        {
            try
            {
                d.DynamicInvoke(args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal UnityEventBase CloneFor(IDictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (call, args) in persistent)
            {
                bool moved = call.Target is Object target && map.ContainsKey(target);
                copy.persistent.Add((moved ? Delegate.CreateDelegate(call.GetType(), map[(Object)call.Target], call.Method) : call, args));
            }
            return copy;
        }
    }

    /// <summary>
    /// Has no RemoveListener here, while Unity's UnityEvent has one; only the one-argument event
    /// can drop a single runtime listener.
    /// </summary>
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => Dispatch(Array.Empty<object>());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) => Dispatch(new object[] { arg0 });
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        /// <summary>
        /// Screen position; with an overlay canvas it equals the world position.
        /// </summary>
        public Vector2 position;
        public Vector2 delta;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;
        public Camera pressEventCamera;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public bool raycastTarget = true;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>
        /// Interactable only when every CanvasGroup above it is too.
        /// </summary>
        internal bool IsInteractable()
        {
            if (!m_Interactable || !isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// Reacts to any pointer click; Unity's Button reacts only to the left button, a field this
        /// PointerEventData lacks.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool m_IsOn = true;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) isOn = !isOn;
        }
    }

    /// <summary>
    /// Values stay within 0..1; onValueChanged fires only when the value changes and not from
    /// SetValueWithoutNotify.
    /// </summary>
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            // Always clamps to 0..1; Unity clamps to minValue..maxValue, which only default to 0
            // and 1.
            float clamped = Mathf.Clamp01(input);
            if (clamped == m_Value) return;
            m_Value = clamped;
            if (notify) onValueChanged.Invoke(clamped);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }
}
