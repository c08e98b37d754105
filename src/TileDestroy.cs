/*
 * Runs a destructible tile with 2 health. It loses health from colliding BaseBullet objects and
 * from ExplosionDamage calls through the ExplosionListener interface. At zero or below it removes
 * its parent object and spawns a short explosion effect.
 */
using UnityEngine;

public class TileDestroy : MonoBehaviour, ExplosionListener
{
    private int health = 2;
    private Collider col;

    void Start()
    {
        col = GetComponent<Collider>();
    }

    void OnCollisionEnter(Collision coll)
    {
        if (coll.gameObject.tag == "Bullet")
        {
            BaseBullet b = coll.gameObject.GetComponent<BaseBullet>();

            if (b)
            {
                SetDamageTile(b.damage);
            }
        }
    }

    private void SetDamageTile(int damage)
    {
        // For example, two bullets of damage 1 or one bullet of damage 2 destroy the tile.
        health -= damage;

        if (health <= 0)
        {
            DestroyTile();
        }
    }

    private void DestroyTile()
    {
        // Disabling the collider first stops further collisions before the deferred Destroy takes
        // effect at the end of the frame.
        col.enabled = false;
        Destroy(transform.parent.gameObject);

        if (GameManager.instance && GameManager.instance.prefabEffectExplodeBox)
        {
            // The effect is rotated -90 degrees on X and removed after 1 second.
            GameObject obj = Instantiate(GameManager.instance.prefabEffectExplodeBox, transform.position, Quaternion.Euler(-90, 0, 0));
            Destroy(obj, 1);
        }
    }

    public void ExplosionDamage(int damage)
    {
        SetDamageTile(damage);
    }
}
