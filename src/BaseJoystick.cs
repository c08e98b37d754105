/*
 * Turns pointer input on a UI joystick into a normalized direction for subclasses. Start records
 * the knob's resting screen position and the usable radius, then, only in touch-control mode,
 * registers drag, pointer-down and pointer-up handlers on the object's EventTrigger. OnDrag keeps
 * the knob inside that radius and passes TouchMoved an axis whose components lie in -1..1.
 * OnPointerUp snaps the knob back and reports the last local knob position to TouchEnded.
 * Subclasses react by overriding the three empty Touch hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BaseJoystick : MonoBehaviour {

    public Image centerJoystick;
    protected RectTransform rectTransform;
    Vector2 startCenterPosition;
    Vector3 lastCenterPosition;
    float maxRadius;

	/// <summary>
	/// Public so a subclass's own Start can call base.Start(); in touch-control mode this object
	/// needs an EventTrigger component for the entries to be added.
	/// </summary>
	public void Start () {
        rectTransform = GetComponent<RectTransform>();
        startCenterPosition = centerJoystick.rectTransform.position;
        lastCenterPosition = Vector2.zero;
        // Half the background width times its world scale, so the radius is in the same screen
        // units as pointer positions; width 200 at scale 0.5 gives 50.
        maxRadius = rectTransform.sizeDelta.x * rectTransform.lossyScale.x / 2;
        if (OthersManager.IsTouchControl())
        {
            var myEvent = GetComponent<EventTrigger>();
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Drag;
                entry.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
                myEvent.triggers.Add(entry);
            }
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerDown;
                entry.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
                myEvent.triggers.Add(entry);
            }
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerUp;
                entry.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
                myEvent.triggers.Add(entry);
            }
        }
	}
	
    public void OnDrag(PointerEventData data) 
    {
        Vector3 axis = data.position - startCenterPosition;
        float radiusAngle = Mathf.Atan2(axis.y, axis.x);
        // The knob's distance from its rest point is capped at maxRadius: with maxRadius 50 and
        // the pointer 80 to the right, the knob stops 50 to the right and the axis is (1, 0).
        float distance = Mathf.Min(Vector2.Distance(startCenterPosition, data.position), maxRadius);

        centerJoystick.rectTransform.position = new Vector2(Mathf.Cos(radiusAngle) * distance, Mathf.Sin(radiusAngle) * distance) + startCenterPosition;

        Vector2 axisScale = new Vector2(centerJoystick.rectTransform.position.x - startCenterPosition.x, centerJoystick.rectTransform.position.y - startCenterPosition.y) / maxRadius;

        // Stored in local space, unlike the screen-space positions used above; this is the value
        // later handed to TouchEnded.
        lastCenterPosition = centerJoystick.rectTransform.localPosition;
        TouchMoved(data, axisScale);
    }

    public void OnPointerDown(PointerEventData data)
    {
        TouchBegan(data);
    }

    public void OnPointerUp(PointerEventData data)
    {
        centerJoystick.rectTransform.position = startCenterPosition;

        TouchEnded(data, lastCenterPosition);
    }

    public virtual void TouchBegan(PointerEventData data)
    {}

    public virtual void TouchMoved(PointerEventData data, Vector2 axis)
    {}

    public virtual void TouchEnded(PointerEventData data, Vector3 pos)
    {}
}
