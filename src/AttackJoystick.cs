/*
 * Joystick that aims the hero's tower through BaseJoystick's touch callbacks. Dragging turns the
 * tower toward the hero's screen position plus the knob's offset without firing, and a touch
 * released without any drag fires. For Curve and FireBall bullets the aim marker transformAim2 is
 * placed along its local negative x axis at a distance set by stick deflection, and taps fire at
 * that marker instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AttackJoystick : BaseJoystick {

    protected HeroTank heroTank;
    protected bool isMoved;

	// Use this for initialization
	void Start () {
        heroTank = FindObjectOfType<HeroTank>();
        // heroTank is found before base.Start so the RefreshTransformAim call after it can use it.
        base.Start();
        RefreshTransformAim(Vector2.zero);
    }

    public override void TouchBegan(PointerEventData data)
    {
        isMoved = false;
    }

    public override void TouchMoved(PointerEventData data, Vector2 axis)
    {
        isMoved = true;

        Vector3 posOnScreen = Camera.main.WorldToScreenPoint(heroTank.transform.position);
        heroTank.CalculateAngleTower(posOnScreen + centerJoystick.rectTransform.localPosition, false);

        RefreshTransformAim(axis);
    }

    public override void TouchEnded(PointerEventData data, Vector3 pos)
    {
        if (!isMoved)
        {
            Vector3 posOnScreen = Camera.main.WorldToScreenPoint(heroTank.transform.position);
            if (heroTank.typeBullet == HeroTank.TypeBullets.Curve || heroTank.typeBullet == HeroTank.TypeBullets.FireBall)
            {
                heroTank.CalculateAngleTower(Camera.main.WorldToScreenPoint(heroTank.transformAim2.position), true);
            }
            else
            {
                heroTank.CalculateAngleTower(posOnScreen + pos, true);
            }
        }
    }

    private void RefreshTransformAim(Vector2 axis)
    {
        if (heroTank.typeBullet == HeroTank.TypeBullets.Curve || heroTank.typeBullet == HeroTank.TypeBullets.FireBall)
        {
            // Minimum distance is 3: axis magnitude 0.5 gives 10, while 0.1 gives 2 and is raised
            // to 3.
            float magnitude = Mathf.Max(3f, axis.magnitude * 20f);
            heroTank.transformAim2.localPosition = new Vector3(-magnitude, 0f, 0f);
        }
    }

}
