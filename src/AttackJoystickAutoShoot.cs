/*
 * Holding the stick fires every 0.5 s: TouchBegan schedules Shoot, Shoot reschedules itself, and
 * TouchEnded cancels the chain. Shots aim at the hero's screen position plus the last drag axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AttackJoystickAutoShoot : AttackJoystick {

    private Vector3 lastPos = Vector3.zero;

    public override void TouchBegan(PointerEventData data)
    {
        base.TouchBegan(data);
        Invoke("Shoot", 0.5f);
    }

    public override void TouchMoved(PointerEventData data, Vector2 axis)
    {
        base.TouchMoved(data, axis);
        // Starts at zero and keeps the last drag across touches.
        lastPos = axis;
    }

    public override void TouchEnded(PointerEventData data, Vector3 pos)
    {
        // Set before base.TouchEnded so its tap-to-fire branch is skipped; release only stops the
        // chain.
        isMoved = true;
        base.TouchEnded(data, pos);
        CancelInvoke("Shoot");
    }

    private void Shoot()
    {
        Vector3 posOnScreen = Camera.main.WorldToScreenPoint(heroTank.transform.position);
        if (heroTank.typeBullet == HeroTank.TypeBullets.Curve || heroTank.typeBullet == HeroTank.TypeBullets.FireBall)
        {
            heroTank.CalculateAngleTower(Camera.main.WorldToScreenPoint(heroTank.transformAim2.position), true);
        }
        else
        {
            heroTank.CalculateAngleTower(posOnScreen + lastPos, true);
        }
        Invoke("Shoot", 0.5f);
    }

}
