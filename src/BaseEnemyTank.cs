/*
 * Drives an AI enemy tank on top of BaseTank: it wanders in random directions and turns its tower
 * toward the hero, firing when it can. StartInit caches the hero from GameManager and starts the
 * shot timer before the base setup runs. Each Update runs the base reload and tower step, then
 * Move, then aims at the hero's screen position and fires only when a raycast reaches the hero and
 * shootDelay has passed. Movement alternates between a pause of delayMoveDuration and a run that
 * ends when the tank slows or covers a random distance.
 */
using UnityEngine;

public class BaseEnemyTank : BaseTank
{
    /// <summary>
    /// Layers the line-of-sight rays may hit; a shot counts as clear only if the first thing hit is
    /// tagged Hero.
    /// </summary>
    public LayerMask maskWithoutEnemy;

    protected Vector3 startPosAfterChangeMove;
    /// <summary>
    /// Random run length drawn in ChangeDirection; once the tank is farther than this from
    /// startPosAfterChangeMove, Move stops it.
    /// </summary>
    protected float distanceForChangeDirection;

    //region Race
    public float delayMoveDuration;

    //endregion

    public float minMoveDistanceForChangeDirection = 2;
    public float maxMoveDistanceForChangeDirection = 3;

    [SerializeField]
    protected float aimDistance = 20;

    [SerializeField]
    protected float shootDelay = 0.5f;

    //region Private
    protected float lastShoot;
    protected HeroTank targetHero;
    //endregion

    protected override void StartInit()
    {
        // Starting the timer at the current time makes the first shot wait at least shootDelay.
        lastShoot = Time.time;
        if (GameManager.hero)
        {
            targetHero = GameManager.hero;
        }
        else
        {
            Debug.Log("No Hero");
        }
        base.StartInit();
    }

    void FixedUpdate()
    {
        UpdateTankPosition();
    }

    new void Update()
    {
        // Runs the base step first so reload timers count down and the tower follows the body
        // before aiming.
        base.Update();

        Move();

        if (targetHero)
        {
            // Two gates here: line of sight and shootDelay; the shot itself still needs a free
            // reload slot in BaseTank.Shoot. Example: last shot at 3.0 s with shootDelay 0.5, the
            // next attempt is allowed after 3.5 s.
            if (IsAccessShoot() && Time.time > lastShoot + shootDelay)
            {
                // CalculateAngleTower works in screen space, so the hero's world position is
                // converted first.
                CalculateAngleTower(Camera.main.WorldToScreenPoint(targetHero.transform.position), true);
                lastShoot = Time.time;
            }
            else
            {
                // Without a shot the tower still tracks the hero every frame.
                CalculateAngleTower(Camera.main.WorldToScreenPoint(targetHero.transform.position), false);
            }
        }
    }

    /// <summary>
    /// Casts two rays from the bullet spawner toward the hero's two check points, flattened to the
    /// horizontal plane and limited to aimDistance. Either ray whose first hit is tagged Hero makes
    /// it true. This parameterless overload is separate from BaseTank.IsAccessShoot(bool), which
    /// checks reload slots.
    /// </summary>
    protected virtual bool IsAccessShoot()
    {
        if (targetHero)
        {
            RaycastHit hit;
            Vector3 forward1 = new Vector3(targetHero.checkHit1.position.x - spawnerBulletTransform.position.x, 0,
                targetHero.checkHit1.position.z - spawnerBulletTransform.position.z);
            Vector3 forward2 = new Vector3(targetHero.checkHit2.position.x - spawnerBulletTransform.position.x, 0,
                targetHero.checkHit2.position.z - spawnerBulletTransform.position.z);
            if (Physics.Raycast(spawnerBulletTransform.position, forward1, out hit, aimDistance, maskWithoutEnemy) && hit.transform.tag == "Hero" ||
                Physics.Raycast(spawnerBulletTransform.position, forward2, out hit, aimDistance, maskWithoutEnemy) && hit.transform.tag == "Hero")
            {
                return true;
            }
        }
        return false;
    }

    protected void Move()
    {
        if (isSleepMove)
        {
            return;
        }
        if (moveForce <= 0)
        {
            return;
        }
        // Stops when speed falls under 60% of moveForce, for example when blocked (moveForce 5
        // gives a threshold of 3), or when the run distance is exceeded.
        if (rigBody.velocity.magnitude < moveForce * 0.6 ||
            Vector3.Distance(startPosAfterChangeMove, transform.position) > distanceForChangeDirection)
        {
            // Setting the flag before Invoke makes later Updates return early, so only one
            // ChangeDirection is scheduled per pause.
            isSleepMove = true;
            Invoke("ChangeDirection", delayMoveDuration);
        }
    }

    /// <summary>
    /// Ends the pause, resets the run origin and length, and picks a random input with each
    /// component in -1..1. Example: (0.5, -0.8) becomes moveVec (0.8, 0, 0.5) through MoveTo, and
    /// UpdateTankPosition caps its length at maxForce.
    /// </summary>
    protected virtual void ChangeDirection()
    {
        isSleepMove = false;
        startPosAfterChangeMove = transform.position;
        distanceForChangeDirection = Random.Range(minMoveDistanceForChangeDirection, maxMoveDistanceForChangeDirection);
        MoveTo(new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)));
    }
}
