/*
 * Networked curve-moving enemy built on EnemyTank2. Each copy picks the nearest active hero and
 * aims, while only the PhotonView owner calls Move, updates physics in FixedUpdate and decides
 * shots and damage. Shots and damage are broadcast as RPCs to all clients. Receivers take position
 * and move vector from the owner's stream and apply the move vector through UpdateTankPosition.
 */
using UnityEngine;

public class EnemyCurveCoop : EnemyTank2
{
    private PhotonView view;
    private GameObject[] Heros;

    /// <summary>
    /// A received position at least this far away is set directly; closer ones move at most
    /// synchDistance per message toward it, so a 1-unit gap shrinks to 0.8.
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
        // Physics is driven only on the owner; other copies apply motion when a stream update
        // arrives.
        if (view.isMine)
            UpdateTankPosition();
    }

    private void Update()
    {
        base.Update();

        foreach (var hero in Heros)
        {
            // A destroyed or inactive hero is skipped; the heroes after it are still considered.
            if (hero == null || !hero.gameObject.activeSelf)
                continue;

            // The target is replaced when it is missing, inactive or farther than this hero.
            if (targetHero == null || !targetHero.gameObject.activeSelf || Vector3.Distance(transform.position, targetHero.transform.position) > Vector3.Distance(transform.position, hero.transform.position))
                targetHero = hero.GetComponent<HeroTank>();
        }

        if (view.isMine)
            Move();

        if (targetHero)
        {
            // lastShoot advances on every copy, but only the owner's CalculateAngleTower sends the
            // shot RPC.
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

        // Serialize writes when sending and overwrites the locals when reading, so the read order
        // matches the write order.
        stream.Serialize(ref moveVectorCent);
        stream.Serialize(ref position);

        if (stream.isReading)
        {
            if (Vector3.Distance(transform.position, position) >= hardsetDistance)
                transform.position = position;
            else
                transform.position = Vector3.MoveTowards(transform.position, position, synchDistance);

            moveVec = moveVectorCent;
            // Applies the received move vector right away, so a copy moves between updates instead
            // of only jumping.
            UpdateTankPosition();
        }
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        // Only the owner's hits become an RPC, so each one is applied once on every client.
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
            // A screen-space difference from the owner's camera, so every copy rebuilds the
            // owner's aim.
            var subtraction = touchPos - pos;

            view.RPC("NeedShoot", PhotonTargets.All, subtraction);
        }
        else
            base.CalculateAngleTower(touchPos);
    }

    [PunRPC]
    void NeedShoot(Vector2 sub)
    {
        // For a difference of (0, 10), Atan2 gives 90 and the result is 0 degrees.
        angleTower = Mathf.Atan2(sub.y, sub.x) * Mathf.Rad2Deg - 90;
        UpdateTowerRotation();

        AddBullet(Vector2.zero);
    }
}
