/*
 * Reports a one-time pointer-down tap to a callback under a given name. The listener is attached
 * to an EventTrigger on the same object, and only when touch control is active. The first tap
 * disables the component and invokes Callback with myName. Any later tap fails the enabled check
 * and is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TapCallback : MonoBehaviour
{
    public Action<string> Callback;
    public string myName;

    private void Start()
    {
        if (OthersManager.IsTouchControl())
        {
            // Expects an EventTrigger component to already exist on this object.
            EventTrigger eventTrigger = GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((data) => OnPointerDown((PointerEventData)data));
            eventTrigger.triggers.Add(entry);
        }
    }

    /// <summary>
    /// Tutorial calls this right after AddComponent, which is before Start runs, so Callback is set
    /// before any tap can arrive.
    /// </summary>
    public void SetValues(Action<string> callback, string name)
    {
        Callback = callback;
        myName = name;
    }
    
    public void OnPointerDown(PointerEventData data)
    {
        // Disabling a component does not detach the EventTrigger listener, so this check is what
        // limits the callback to a single call.
        if (this.enabled)
        {
            this.enabled = false;
            Callback(myName);
        }
    }
}
