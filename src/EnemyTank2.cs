/*
 * Changes the enemy's rules for shooting and for the path of its bullets.
 */
using UnityEngine;

public class EnemyTank2 : BaseEnemyTank
{
    protected override bool IsAccessShoot()
    {
        // Range is the only test, with no line-of-sight check.
        float dist = Vector3.Distance(transform.position, targetHero.transform.position);
        if (dist <= aimDistance)return true;

        return false;
    }

    public override void AddBullet(Vector3 position)
    {
        BaseBullet bullet = Instantiate(bulletPrefab, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
        bullet.SetLayer(isHero);
        // Aims at the hero's current position and ignores the position argument.
        bullet.Shoot(targetHero.transform.position);

        try
        {
            // If there is no particle system, the NullReferenceException is swallowed so the shot
            // still completes.
            spawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
        }
        catch { }

        PlayShotAnimation();
    }
}
