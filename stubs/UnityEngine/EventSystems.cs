// Stand-in for Unity: UnityEngine.EventSystems, with pointer events delivered by the console player (plain C#, not the real engine).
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
    }

    /// <summary>
    /// Calls its entries' callbacks for pointer events. The console player delivers the events by calling
    /// OnPointerEnter, OnPointerExit and OnPointerDown.
    /// </summary>
    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback;
        }

        [SerializeField]
        List<Entry> _delegates;

        public List<Entry> triggers => _delegates ?? (_delegates = new List<Entry>());

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
