// Stand-in for UnityEngine.EventSystems.ExecuteEvents and EventTrigger: handlers run on the target's live components; a host pointer click or hover plays the pointer's enter/exit, down, up and click.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The pointer gesture below stands in for Unity's raycasting input module: the object passed
    /// in is the target, checked only by UIState.Reachable, with no ray hit needed.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static readonly EventFunction<IPointerEnterHandler> s_Enter = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerExitHandler> s_Exit = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerDownHandler> s_Down = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerUpHandler> s_Up = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerClickHandler> s_Click = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<ISelectHandler> s_Select = (h, d) => h.OnSelect(d);
        static readonly EventFunction<IDeselectHandler> s_Deselect = (h, d) => h.OnDeselect(d);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => s_Enter;
        public static EventFunction<IPointerExitHandler> pointerExitHandler => s_Exit;
        public static EventFunction<IPointerClickHandler> pointerClickHandler => s_Click;
        public static EventFunction<ISelectHandler> selectHandler => s_Select;
        public static EventFunction<IDeselectHandler> deselectHandler => s_Deselect;

        // The objects under the pointer, innermost first.
        static List<GameObject> s_Hovered = new List<GameObject>();

        static bool Live(Component c) => c != null && (c is Behaviour b ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (!(data is T t)) throw new ArgumentException("Invalid type: " + data?.GetType() + " passed to event expecting " + typeof(T));
            return t;
        }

        // A fresh pointer event for pointerEnter or pointerClick (the host's hover and click) plays the whole pointer gesture.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (eventData is PointerEventData p && !p.inSequence)
            {
                if ((object)functor == (object)s_Enter) return Gesture(target, p, false);
                if ((object)functor == (object)s_Click) return Gesture(target, p, true);
            }
            return Run(target, eventData, functor);
        }

        static bool Run<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = new List<T>();
            foreach (var c in target.GetComponents<Component>())
                if (c is T h && Live(c)) handlers.Add(h);
            foreach (var h in handlers)
            {
                if (h is Component c && !Live(c)) continue;
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogError(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>
        /// Exits go to previously hovered objects outside the target's parent chain, then enters
        /// run from the outermost ancestor inward to each newly hovered object; on hover the target
        /// gets an enter again even when already hovered, where Unity sends none for an unchanged
        /// enter target. A click then sends down up the hierarchy, up to the pressed object, and
        /// click to the nearest click handler only when it is that object or nothing took the down;
        /// unlike Unity's press handling, selection never changes.
        /// </summary>
        static bool Gesture(GameObject target, PointerEventData p, bool click)
        {
            if (!UIState.Reachable(target)) return false;
            p.inSequence = true;
            try
            {
                var chain = new List<GameObject>();
                for (var t = target.transform; t != null; t = t.parent) chain.Add(t.gameObject);
                bool any = false;
                foreach (var old in s_Hovered)
                    if (old != null && !chain.Contains(old)) { Run(old, p, s_Exit); p.hovered.Remove(old); }
                var before = s_Hovered;
                s_Hovered = chain;
                p.pointerEnter = target;
                for (int i = chain.Count - 1; i >= 0; i--)
                {
                    var g = chain[i];
                    if (before.Contains(g) && !(g == target && !click)) continue;
                    if (!p.hovered.Contains(g)) p.hovered.Add(g);
                    any |= Run(g, p, s_Enter);
                }
                if (!click) return any;

                p.eligibleForClick = true;
                p.clickCount = 1;
                p.clickTime = Time.unscaledTime;
                p.pressPosition = p.position;
                p.rawPointerPress = target;
                var press = ExecuteHierarchy(target, p, s_Down) ?? GetEventHandler<IPointerClickHandler>(target);
                p.pointerPress = press;
                if (press != null) any |= Run(press, p, s_Up);
                var clickTarget = GetEventHandler<IPointerClickHandler>(target);
                if (clickTarget != null && (press == null || clickTarget == press)) any |= Run(clickTarget, p, s_Click);
                p.eligibleForClick = false;
                p.pointerPress = null;
                p.rawPointerPress = null;
                return any;
            }
            finally { p.inSequence = false; }
        }

        /// <summary>
        /// Sends an exit to each remembered hovered object and forgets them, so the next gesture
        /// starts with nothing hovered.
        /// </summary>
        internal static void ClearPointer()
        {
            var old = s_Hovered;
            s_Hovered = new List<GameObject>();
            if (old.Count == 0) return;
            var p = new PointerEventData(EventSystem.current) { inSequence = true };
            foreach (var g in old) if (g != null) Run(g, p, s_Exit);
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null) return false;
            foreach (var c in go.GetComponents<Component>()) if (c is T && Live(c)) return true;
            return false;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler,
        IScrollHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
            set => m_Delegates = value;
        }

        void Fire(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Fire(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Fire(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Fire(EventTriggerType.PointerClick, eventData);
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => Fire(EventTriggerType.InitializePotentialDrag, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Fire(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Fire(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Fire(EventTriggerType.EndDrag, eventData);
        public virtual void OnDrop(PointerEventData eventData) => Fire(EventTriggerType.Drop, eventData);
        public virtual void OnScroll(PointerEventData eventData) => Fire(EventTriggerType.Scroll, eventData);
        public virtual void OnUpdateSelected(BaseEventData eventData) => Fire(EventTriggerType.UpdateSelected, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Fire(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Fire(EventTriggerType.Deselect, eventData);
        public virtual void OnMove(AxisEventData eventData) => Fire(EventTriggerType.Move, eventData);
        public virtual void OnSubmit(BaseEventData eventData) => Fire(EventTriggerType.Submit, eventData);
        public virtual void OnCancel(BaseEventData eventData) => Fire(EventTriggerType.Cancel, eventData);
    }
}
