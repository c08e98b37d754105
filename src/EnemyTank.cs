/*
 * Runs a wandering enemy tank that turns its tower toward the hero every frame. It only passes the
 * shooting flag while a raycast reaches the hero. Move picks a new random heading whenever the
 * tank slows down or has covered a randomly chosen distance.
 */
using UnityEngine;

public class EnemyTank : BaseTank
{
    /// <summary>
    /// Looked up once in StartInit. Every later step does nothing if it is missing.
    /// </summary>
    private HeroTank target;

    public LayerMask maskWithoutEnemy;
    private Vector3 startPosAfterChangeMove;
    public float minMoveDistanceForChangeDirection = 2;
    public float maxMoveDistanceForChangeDirection = 3;
    private float distanceForChangeDirection;

    protected override void StartInit()
    {
        target = FindObjectOfType<HeroTank>();

        base.StartInit();
    }

    void FixedUpdate()
    {
        UpdateTankPosition();
    }

    void Update()
    {
        base.Update();

        Move();

        if (target)
        {
            // The tower turns toward the target either way. Only the true flag depends on line of
            // sight.
            if (IsAccessShoot())CalculateAngleTower(Camera.main.WorldToScreenPoint(target.transform.position), true);
            else CalculateAngleTower(Camera.main.WorldToScreenPoint(target.transform.position), false);
        }
    }

    private bool IsAccessShoot()
    {
        if (target)
        {
            RaycastHit hit;
            // Rays are flattened to the horizontal plane and aimed at two points on the hero, so a
            // hero that is only partly covered can still be seen.
            Vector3 dir1 = new Vector3(target.checkHit1.position.x - spawnerBulletTransform.position.x, 0, target.checkHit1.position.z - spawnerBulletTransform.position.z);
            Vector3 dir2 = new Vector3(target.checkHit2.position.x - spawnerBulletTransform.position.x, 0, target.checkHit2.position.z - spawnerBulletTransform.position.z);
            // The first collider hit within 100 units on maskWithoutEnemy must carry the Hero tag.
            if (Physics.Raycast(spawnerBulletTransform.position, dir1, out hit, 100, maskWithoutEnemy) && hit.transform.tag == "Hero")return true;
            if (Physics.Raycast(spawnerBulletTransform.position, dir2, out hit, 100, maskWithoutEnemy) && hit.transform.tag == "Hero")return true;
        }

        return false;
    }

    private void Move()
    {
        // Checks for a slow speed, under 60% of moveForce (for example under 3 when moveForce is
        // 5), or a leg longer than distanceForChangeDirection. A stopped or blocked tank therefore
        // turns at once, and so does a tank on its first frame.
        if(rigBody.velocity.magnitude < moveForce * 0.6 || Vector3.Distance(startPosAfterChangeMove, transform.position) > distanceForChangeDirection)ChangeDirection();
    }

    private void ChangeDirection()
    {
        startPosAfterChangeMove = transform.position;

        distanceForChangeDirection = Random.Range(minMoveDistanceForChangeDirection, maxMoveDistanceForChangeDirection);
        // Each axis is drawn separately from -1 to 1.
        MoveTo(new Vector2(Random.Range(-1f,1f), Random.Range(-1f, 1f)));
    }
}
