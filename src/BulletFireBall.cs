/*
 * Physics-driven lobbed bullet. Shoot applies one AddForce aimed at the target with an upward
 * part, and FixedUpdate adds a steady extra downward force each physics step. Hitting a tank
 * damages its enabled BaseTank and explodes at once; hitting anything else shows a hit effect and
 * explodes delayBoom seconds later.
 */
using UnityEngine;

public class BulletFireBall : BaseBullet
{
    public GameObject explosionPrefab;
    private Vector3 finishPosition;
    private bool waitDestroy = false;
    protected Coroutine fly;

    public float speed = 6f;
    public float height = 2f;
    public float delayBoom = 5f;

    public override void SetLayer(bool isHero)
    {
        if (isHero)
        {
            gameObject.layer = LayerMask.NameToLayer("BulletHero");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("BulletEnemy");
        }
    }

    public override void Shoot(Vector3 position)
    {
        Vector3 direction = position - transform.position;
        Vector3 force = new Vector3(0f, height, 0);
        float distance = Vector3.Distance(transform.position, position);

        // Divides by the larger horizontal component so that it becomes ±1 and the other keeps its
        // ratio: direction (4, 0, 2) gives x = 1, z = 0.5.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.z))
        {
            force.x = Mathf.Sign(direction.x);
            force.z = direction.z / Mathf.Abs(direction.x);
        }
        else
        {
            force.z = Mathf.Sign(direction.z);
            force.x = direction.x / Mathf.Abs(direction.z);
        }
        // Scales by speed, distance and height: with the defaults and distance 5, (1, 2, 0.5)
        // becomes (60, 120, 30).
        force *= speed * distance * force.y;
        GetComponent<Rigidbody>().AddForce(force);           
    }

    private void FixedUpdate()
    {
        RotateBullet();
        // Constant downward force of speed * height, 12 with the defaults.
        GetComponent<Rigidbody>().AddForce(new Vector3(0, -speed * height, 0));       
    }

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
            Boom();
        }
        else
        {
            // Each such contact schedules another Boom; the first one to run destroys the bullet.
            Invoke("Boom", delayBoom);

            if (GameManager.instance)
            {
                GameObject eff = Instantiate(GameManager.instance.prefabEffectNormalDamage, transform.position, Quaternion.identity);
                Destroy(eff, 1f);
            }
        }
    }

    private void Boom()
    {
        if (explosionPrefab)
        {
            GameObject GO = Instantiate(explosionPrefab);
            GO.transform.parent = null;
            GO.transform.rotation = Quaternion.identity;
            GO.transform.position = new Vector3(transform.position.x, GO.transform.position.y, transform.position.z);
            // The explosion takes the bullet's hero or enemy layer.
            GO.layer = gameObject.layer;
        }

        Destroy(gameObject);
    }
}
