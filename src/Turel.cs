/*
 * Runs a turret enemy that alternates shots between two spawners, each with its own particle and
 * shot animation.
 */
using UnityEngine;

public class Turel : BaseEnemyTank
{
    /// <summary>
    /// Flipped before every shot. Starting from true, the first shot comes from
    /// spawnerBulletTransform and the second from spawnerBulletTransform2.
    /// </summary>
    private bool isSpawner1 = true;
    public Transform spawnerBulletTransform2;
    public ParticleSystem shotAnimationParticle2;

    public override void AddBullet(Vector3 position)
    {
        isSpawner1 = !isSpawner1;

        Transform spawner = spawnerBulletTransform;
        if (isSpawner1)
        {
            spawner = spawnerBulletTransform2;
            PlayShotAnimation2();
        }
        else
        {
            try
            {
                // A missing particle system is ignored.
                spawner.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch { }
            PlayShotAnimation();
        }

        BaseBullet bullet = Instantiate(bulletPrefab, spawner.position, spawner.rotation);

        bullet.SetLayer(isHero);
        bullet.Shoot(position);
    }

    public void PlayShotAnimation2()
    {
        TowerKickBack();
        if (shotAnimationParticle2)
        {
            shotAnimationParticle2.Play();
        }

        // Sound plays only when the settings allow it and a SoundManager exists.
        if (OthersManager.instance && OthersManager.instance.info.isSound && SoundManager.instance)
        {
            SoundManager.instance.PlaySound(shootSound, 1);
        }
    }
}
