/*
 * Networked boss tank. Every copy picks the nearest hero and aims at it, but only the PhotonView
 * owner calls Move, applies velocity in FixedUpdate and decides when to shoot and take damage.
 * Shots and damage go out as RPCs to all clients, so each copy fires the same bullet and loses the
 * same health. Position and move vector are streamed from the owner; receivers snap or step toward
 * that position, then apply the move vector through UpdateTankPosition.
 */
using UnityEngine;

public class EnemyBossCoop : BaseEnemyTank
{
    private PhotonView view;
    /// <summary>
    /// Filled once in Start, so heroes spawned later are not in the array.
    /// </summary>
    private GameObject[] Heros;

    /// <summary>
    /// A received position at least this far away replaces the local one; closer ones are
    /// approached by at most synchDistance per message. With 2 and 0.2, a 3-unit gap snaps and a
    /// 1-unit gap shrinks to 0.8.
    /// </summary>
    [SerializeField]
    private float hardsetDistance = 2f;
    [SerializeField]
    private float synchDistance = 0.2f;

    private void Start()
    {
        view = GetComponent<PhotonView>();

        StartInit();
        Heros = GameObject.FindGameObjectsWithTag("Hero");
    }

    private void FixedUpdate()
    {
        if (view.isMine)
            UpdateTankPosition();
    }

    // Update is called once per frame
    private void Update()
    {
        base.Update();

        foreach (var hero in Heros)
        {
            // A destroyed hero is skipped; the heroes after it are still considered.
            if (hero == null)
                continue;

            // The target changes only when there is none yet or this hero is strictly closer.
            if (targetHero == null || Vector3.Distance(transform.position, targetHero.transform.position) > Vector3.Distance(transform.position, hero.transform.position))
                targetHero = hero.GetComponent<HeroTank>();
        }

        if (view.isMine)
            Move();

        if (targetHero)
        {
            // Every copy updates lastShoot, but only the owner's CalculateAngleTower turns the
            // shot into an RPC; other copies just aim.
            if (IsAccessShoot() && Time.time > lastShoot + shootDelay)
            {
                CalculateAngleTower(Camera.main.WorldToScreenPoint(targetHero.transform.position), true);
                lastShoot = Time.time;
            }
            else
                CalculateAngleTower(Camera.main.WorldToScreenPoint(targetHero.transform.position));
        }
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        Vector3 moveVectorCent = moveVec;
        Vector3 position = transform.position;

        // Serialize writes the locals when sending and overwrites them when reading, so both
        // values are read in the order they are written.
        stream.Serialize(ref moveVectorCent);
        stream.Serialize(ref position);

        if (stream.isReading)
        {
            if (Vector3.Distance(transform.position, position) >= hardsetDistance)
                transform.position = position;
            else
                transform.position = Vector3.MoveTowards(transform.position, position, synchDistance);

            moveVec = moveVectorCent;
            UpdateTankPosition();
        }
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        if (view.isMine)
            view.RPC("NeedDamage", PhotonTargets.All, damage);
    }

    [PunRPC]
    void NeedDamage(int damage)
    {
        base.TakeDamage(damage, null);
    }

    public override void CalculateAngleTower(Vector2 touchPos, bool needShoot = false)
    {
        if (view.isMine && needShoot)
        {
            var pos = (Vector2)Camera.main.WorldToScreenPoint(transform.position);
            // The direction is sent as a screen-space difference from the owner's camera, so
            // receivers rebuild the same tower angle instead of using their own view.
            var subtraction = touchPos - pos;

            view.RPC("NeedShoot", PhotonTargets.All, subtraction);
        }
        else
            base.CalculateAngleTower(touchPos);
    }

    [PunRPC]
    void NeedShoot(Vector2 sub)
    {
        // Atan2 measures from the screen x axis and the minus 90 measures from up instead; a
        // difference of (0, 10) gives 90 - 90 = 0 degrees.
        angleTower = Mathf.Atan2(sub.y, sub.x) * Mathf.Rad2Deg - 90;
        UpdateTowerRotation();

        AddBullet(Vector2.zero);
    }

    protected void UpdateTankPosition()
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

        // Returns before clamping, so a sleeping tank stays still whatever its move vector holds.
        if (isSleepMove)
        {
            rigBody.velocity = Vector3.zero;
            return;
        }

        // MoveTowards from zero by maxForce keeps the direction but caps the length at maxForce;
        // velocity is that vector scaled by moveForce.
        if (moveVec.magnitude > maxForce)
            moveVec = Vector3.MoveTowards(Vector3.zero, moveVec, maxForce);

        if (rigBody)
            rigBody.velocity = moveVec * moveForce;
    }
}
