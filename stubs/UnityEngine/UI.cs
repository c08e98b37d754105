// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: plain widget state; EventTrigger runs its entries when a pointer event is handed to it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(data);
        }

        /// <summary>
        /// Only PointerDown, PointerUp and Drag entries can run here, so PointerEnter, PointerExit
        /// and PointerClick entries never fire, unlike Unity's EventTrigger.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData data) { Execute(EventTriggerType.PointerDown, data); }
        public virtual void OnPointerUp(PointerEventData data) { Execute(EventTriggerType.PointerUp, data); }
        public virtual void OnDrag(PointerEventData data) { Execute(EventTriggerType.Drag, data); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour { }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Setting isOn here fires no onValueChanged event, unlike Unity's Toggle.
        /// </summary>
        public bool isOn;
    }
}
