/*
 * Boss enemy that keeps BaseEnemyTank's wandering and shooting but uses its own physics step,
 * which sets the walking animation and velocity like BaseTank.UpdateTankPosition but with no
 * engine sound and no turning of the body toward the move direction.
 */
using UnityEngine;

public class Boss : BaseEnemyTank
{
    void FixedUpdate()
    {
        UpdateTankPosition();
    }

    void UpdateTankPosition()
    {
        if (animator)
        {
            if (!isSleepMove && moveVec != Vector3.zero)
            {
                animator.speed = animSpeedCorrector;
                animator.SetBool("Walking", true);
            }
            else
            {
                animator.speed = 1;
                animator.SetBool("Walking", false);
            }
        }

        if (isSleepMove)
        {
            rigBody.velocity = Vector3.zero;
            return;
        }

        // Same length cap as the base: the input is shortened to maxForce before scaling by
        // moveForce.
        if (moveVec.magnitude > maxForce)
        {
            moveVec = Vector3.MoveTowards(Vector3.zero, moveVec, maxForce);
        }

        rigBody.velocity = moveVec * moveForce;
    }
}
