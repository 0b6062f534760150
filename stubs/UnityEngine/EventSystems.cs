// Stand-in for Unity: UnityEngine.EventSystems, with pointer events delivered by the console player (plain C#, not the real engine).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>The scene's event system: EventSystem.current is the live, enabled one most recently enabled.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> Enabled = new List<EventSystem>();

        GameObject _selected;

        public static EventSystem current
        {
            get
            {
                for (int i = Enabled.Count - 1; i >= 0; i--)
                {
                    if (!Enabled[i].IsDestroyed)
                    {
                        return Enabled[i];
                    }
                }
                return null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            _selected = selected;
        }

        void OnEnable()
        {
            World.RemoveReference(Enabled, this);
            Enabled.Add(this);
        }

        void OnDisable()
        {
            World.RemoveReference(Enabled, this);
        }

        internal static void Reset() => Enabled.Clear();
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Drop = 6,
        Scroll = 7,
        UpdateSelected = 8,
        Select = 9,
        Deselect = 10,
        Move = 11,
        InitializePotentialDrag = 12,
        BeginDrag = 13,
        EndDrag = 14,
        Submit = 15,
        Cancel = 16,
    }

    /// <summary>
    /// Calls its entries' callbacks for pointer events. The console player delivers the events by calling
    /// OnPointerEnter, OnPointerExit, OnPointerDown, OnPointerUp and OnPointerClick.
    /// </summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        List<Entry> _delegates;

        public List<Entry> triggers
        {
            get => _delegates ?? (_delegates = new List<Entry>());
            set => _delegates = value;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);

        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);

        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
