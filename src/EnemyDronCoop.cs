/*
 * Drone variant of EnemyCoop: each shot spawns a BulletLaser and fires it at the current target,
 * ignoring the position argument.
 */
using UnityEngine;

public class EnemyDronCoop : EnemyCoop
{
    public override void AddBullet(Vector3 position)
    {
        var bullet = Instantiate(bulletPrefab, spawnerBulletTransform.position, spawnerBulletTransform.rotation) as BulletLaser;

        bullet.Shoot(targetHero);

        try
        {
            spawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
        }
        catch { }

        PlayShotAnimation();
    }
}
