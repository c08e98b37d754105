/*
 * Bullet that destroys itself on a tank after damaging its enabled BaseTank. Walls use up
 * countContactWithWalls. Once it drops below zero, or on any rock, the bullet stops and is
 * destroyed 0.7 s later; otherwise the stored velocity is reapplied. Every collision spawns the
 * explosion effect when GameManager provides one.
 */
using UnityEngine;

public class BulletPower : Bullet
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
        {
            BaseTank[] tanks = collision.gameObject.GetComponents<BaseTank>();
            BaseTank currentTank = null;
            for (int i = 0; i < tanks.Length; i++)
            {
                if (tanks[i].enabled)
                {
                    currentTank = tanks[i];
                }
            }
            if (currentTank) currentTank.TakeDamage(damage, this);
            Destroy(gameObject);
        }
        else
        {
            if (collision.gameObject.tag == "Wall")
            {
                // With a count of 1, the first wall leaves 0 and the bullet continues; the second
                // gives -1 and stops it.
                countContactWithWalls--;
            }

            if (countContactWithWalls < 0 || collision.gameObject.tag == "Rock")
            {                
                rigBody.velocity = Vector3.zero;
                
                Destroy(gameObject, 0.7f);
            }
            else
            {
                rigBody.velocity = currentVelocity;
            }
        }

        if (GameManager.instance && GameManager.instance.prefabEffectExplosionDamage)
        {
            GameObject eff = Instantiate(GameManager.instance.prefabEffectExplosionDamage, transform.position, Quaternion.Euler(90, 0, 0));
            Destroy(eff, 2f);
        }
    }
}
