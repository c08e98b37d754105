/*
 * Drone enemy that aims at GameManager.hero every frame and asks to fire whenever a line of sight
 * exists, without the shootDelay check; the base reload slots still limit how often it fires. Its
 * AddBullet spawns a single BulletLaser at the spawner aimed at the cached hero instead of one
 * bullet per spawner child.
 */
using UnityEngine;

public class Dron : BaseEnemyTank
{
    new void Update()
    {
        base.Update();

        Move();

        if (GameManager.hero)
        {
            if (IsAccessShoot())
            {
                CalculateAngleTower(Camera.main.WorldToScreenPoint(GameManager.hero.transform.position), true);
            }
            else
            {
                CalculateAngleTower(Camera.main.WorldToScreenPoint(GameManager.hero.transform.position), false);
            }
        }
    }

    public override void AddBullet(Vector3 position)
    {
        // bulletPrefab must be a BulletLaser for the cast to produce an object.
        BulletLaser bulletLaser = Instantiate(bulletPrefab, spawnerBulletTransform.position, spawnerBulletTransform.rotation) as BulletLaser;
        // The laser is aimed at the cached hero; the position argument is not used.
        bulletLaser.Shoot(targetHero);

        try
        {
            spawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
        }
        catch
        {
        }

        PlayShotAnimation();
    }
}
