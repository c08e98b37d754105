/*
 * Feeds the hero tank a movement direction every frame, from this joystick in touch mode and
 * otherwise from the Horizontal and Vertical input axes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveJoystick : BaseJoystick {
    Vector2 axisMove = Vector2.zero;
	// Use this for initialization
	void Start () {
        // This Start hides the base method, so calling base.Start() keeps the handler setup.
        base.Start();
	}
	
	// Update is called once per frame
	void Update () {
        if (GameManager.hero)
        {
            if (OthersManager.IsTouchControl())
            {
                GameManager.hero.MoveTo(axisMove);
            }
            else
            {
                GameManager.hero.MoveTo(new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")));
            }
        }
	}

    public override void TouchBegan(PointerEventData data)
    {
        // Pressing moves the knob to the finger at once, so movement starts without waiting for a
        // drag.
        OnDrag(data);
    }

    public override void TouchMoved(PointerEventData data, Vector2 axis)
    {
        axisMove = axis;
    }

    public override void TouchEnded(PointerEventData data,Vector3 pos)
    {
        axisMove = Vector2.zero;
    }
}
