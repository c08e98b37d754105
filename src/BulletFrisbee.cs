/*
 * Bouncing bullet built on Bullet, using its rigBody, currentVelocity and countContactWithWalls.
 * Shoot only schedules Boom after delayBoom. Tanks, barrels and rocks end it at once, while other
 * surfaces reflect it until the contact count drops below zero. Every collision also spawns a 1.5
 * times larger hit effect, removed after 1 s.
 */
using UnityEngine;

public class BulletFrisbee : Bullet
{
    [SerializeField]
    private GameObject prefabBoom;

    [SerializeField]
    private GameObject prefabHitWall;

    public float delayBoom = 3f;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
        {
            // Takes the first BaseTank component, without the enabled check the other bullets use.
            BaseTank tank = collision.gameObject.GetComponent<BaseTank>();
            tank.TakeDamage(damage, this);
            Boom();
        }
        else if (collision.gameObject.tag == "Barrel" || collision.gameObject.tag == "Rock")
        {
            Boom();
        }
        else
        {
            countContactWithWalls--;
            if (countContactWithWalls < 0)
            {
                rigBody.velocity = Vector3.zero;

                transform.GetComponentInChildren<SpriteRenderer>().enabled = false;
                Boom();
            }
            else
            {
                // Reflects about the first contact normal: (1, 0, -1) against normal (0, 0, 1)
                // becomes (1, 0, 1).
                currentVelocity = Vector3.Reflect(currentVelocity, collision.contacts[0].normal);
                rigBody.velocity = currentVelocity;
            }
        }

        GameObject GO = Instantiate(prefabHitWall, transform.position, Quaternion.identity);
        Transform[] childs = GO.GetComponentsInChildren<Transform>();
        foreach (Transform item in childs)
        {
            item.localScale = item.localScale * 1.5f;
        }
        Destroy(GO, 1f);
    }

    public override void Shoot(Vector3 position)
    {
        Invoke("Boom", delayBoom);
    }

    private void Boom()
    {
        // prefabBoom is detached before Destroy so the explosion object outlives the bullet.
        prefabBoom.transform.SetParent(null);
        prefabBoom.SetActive(true);
        Destroy(this.gameObject);
    }
}
