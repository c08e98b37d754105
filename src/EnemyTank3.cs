/*
 * Fires a three-bullet spread instead of a single shot.
 */
using UnityEngine;

public class EnemyTank3 : BaseEnemyTank
{
    public float angleVariance = 5f;
    public override void AddBullet(Vector3 position)
    {
        Vector3 rotation = spawnerBulletTransform.eulerAngles;

        for (int i = 0; i < 3; i++)
        {
            // i = 0, 1, 2 gives yaw offsets of +5, 0 and -5 degrees when angleVariance is 5. Every
            // bullet heads for the same target position.
            Quaternion newRotation = Quaternion.Euler(rotation.x, rotation.y - angleVariance * (i - 1), rotation.z);
            BaseBullet bullet = Instantiate(bulletPrefab, spawnerBulletTransform.position, newRotation);

            bullet.SetLayer(isHero);
            bullet.Shoot(position);

            PlayShotAnimation();
        }
    }
}
