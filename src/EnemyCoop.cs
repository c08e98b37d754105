/*
 * Networked enemy tank. Each copy picks the nearest active hero and aims at it, while only the
 * PhotonView owner calls Move and decides shots and damage. Shots and damage are broadcast as RPCs
 * so all copies fire and lose health together. Receivers take position and move vector from the
 * owner's stream, snapping when far off and stepping toward it otherwise.
 */
using UnityEngine;

public class EnemyCoop : BaseEnemyTank
{
    private PhotonView view;
    private GameObject[] Heros;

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

    // Update is called once per frame
    private void Update()
    {
        base.Update();

        foreach (var hero in Heros)
        {
            // A destroyed or inactive hero is skipped; the heroes after it are still considered.
            if (hero == null || !hero.gameObject.activeSelf)
                continue;

            // The target is replaced when it is missing, inactive or farther than this hero, so a
            // deactivated target is dropped as soon as any active hero is found.
            if (targetHero == null || !targetHero.gameObject.activeSelf ||
                Vector3.Distance(transform.position, targetHero.transform.position) > Vector3.Distance(transform.position, hero.transform.position))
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

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        Vector3 moveVectorCent = moveVec;
        Vector3 position = transform.position;

        stream.Serialize(ref moveVectorCent);
        stream.Serialize(ref position);

        if (stream.isReading)
        {
            if (Vector3.Distance(transform.position, position) >= hardsetDistance)
                transform.position = position;
            else
                transform.position = Vector3.MoveTowards(transform.position, position, synchDistance);

            // The received move vector is only stored here; it is not pushed into the body.
            moveVec = moveVectorCent;
        }
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        // Only the owner turns a hit into an RPC, so hits seen by other copies are dropped and
        // each owner-side hit is applied on every client.
        if (view.isMine)
            view.RPC("NeedDamage", PhotonTargets.All, damage);
    }

    [PunRPC]
    protected void NeedDamage(int damage)
    {
        base.TakeDamage(damage, null);
    }

    public override void CalculateAngleTower(Vector2 touchPos, bool needShoot = false)
    {
        if (view.isMine && needShoot)
        {
            var pos = (Vector2)Camera.main.WorldToScreenPoint(transform.position);
            // A screen-space difference from the owner's camera, so every copy rebuilds the
            // owner's aim rather than its own.
            var subtraction = touchPos - pos;

            view.RPC("NeedShoot", PhotonTargets.All, subtraction);
        }
        else
            base.CalculateAngleTower(touchPos);
    }

    [PunRPC]
    protected void NeedShoot(Vector2 sub)
    {
        // Atan2 measures from the screen x axis and the minus 90 measures from up; a difference of
        // (10, 0) gives 0 - 90 = -90 degrees.
        angleTower = Mathf.Atan2(sub.y, sub.x) * Mathf.Rad2Deg - 90;
        UpdateTowerRotation();

        // AddBullet is virtual; EnemyDronCoop replaces it with a laser aimed at the current
        // target.
        AddBullet(Vector2.zero);
    }
}
