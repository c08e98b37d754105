/*
 * Networked two-barrel turret with no Move call and no position stream. Every copy retargets the
 * nearest active hero and aims; the PhotonView owner decides shots and damage and sends them as
 * RPCs to all copies. Each shot alternates barrels by toggling isSpawner1 before firing.
 */
using UnityEngine;

public class EnemyTurelCoop : BaseEnemyTank
{
    public Transform spawnerBulletTransform2;
    public ParticleSystem shotAnimationParticle2;

    /// <summary>
    /// Starts true and is toggled before each shot, so the first shot uses spawnerBulletTransform
    /// and the second uses spawnerBulletTransform2.
    /// </summary>
    private bool isSpawner1 = true;

    private PhotonView view;
    private GameObject[] Heros;

    private void Start()
    {
        view = GetComponent<PhotonView>();

        StartInit();
        Heros = GameObject.FindGameObjectsWithTag("Hero");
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
            // A screen-space difference from the owner's camera, so receivers rebuild the owner's
            // aim.
            var subtraction = touchPos - pos;

            view.RPC("NeedShoot", PhotonTargets.All, subtraction);
        }
        else
            base.CalculateAngleTower(touchPos);
    }

    [PunRPC]
    void NeedShoot(Vector2 sub)
    {
        // A difference of (-10, 0) gives Atan2 180, minus 90, so 90 degrees.
        angleTower = Mathf.Atan2(sub.y, sub.x) * Mathf.Rad2Deg - 90;
        UpdateTowerRotation();

        AddBullet(Vector2.zero);
    }

    public void PlayShotAnimation2()
    {
        // Second-barrel counterpart of PlayShotAnimation: kick-back, its own particle if assigned,
        // and the sound only when OthersManager has sound enabled.
        TowerKickBack();

        if (shotAnimationParticle2)
            shotAnimationParticle2.Play();

        if (OthersManager.instance != null && OthersManager.instance.info.isSound && SoundManager.instance)
            SoundManager.instance.PlaySound(shootSound, 1f);
    }

    public override void AddBullet(Vector3 position)
    {
        // Each copy toggles once per NeedShoot it runs.
        isSpawner1 = !isSpawner1;
        var spawner = spawnerBulletTransform;

        if (isSpawner1)
        {
            spawner = spawnerBulletTransform2;
            PlayShotAnimation2();
        }
        else
        {
            // A spawner with no child ParticleSystem throws here; the empty catch lets the shot
            // still fire.
            try
            {
                spawner.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch { }

            PlayShotAnimation();
        }

        var bullet = Instantiate(bulletPrefab, spawner.position, spawner.rotation);

        // The layer follows isHero, so the bullet collides as an enemy's or a hero's shot.
        bullet.SetLayer(isHero);
        bullet.Shoot(position);
    }
}
