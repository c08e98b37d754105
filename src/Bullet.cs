/*
 * Moves a bullet by physics along its right axis and keeps its speed from decaying. Update
 * measures the first speed and restores it whenever the speed drops below 70 percent. On a
 * collision, tanks take damage and the bullet stops; barrels and rocks stop it; anything else
 * makes it bounce until countContactWithWalls runs out. Every collision spawns a hit effect.
 */
using UnityEngine;

public class Bullet : BaseBullet
{
    public float speed = 6;
    protected Rigidbody rigBody;
    protected Vector3 currentVelocity;
    [SerializeField]
    private GameObject individualPrefabHitWall;
    /// <summary>
    /// Number of bounces allowed. With 1, the first wall reflects the bullet (count 0) and the
    /// second stops it (count −1).
    /// </summary>
    public int countContactWithWalls = 1;

    /// <summary>
    /// Zero means "not measured yet"; the first Update stores the launch speed here.
    /// </summary>
    private float startBulletSpeed;

    void Start()
    {
        rigBody = GetComponent<Rigidbody>();
        currentVelocity = transform.right * speed;
        rigBody.velocity = currentVelocity;
    }

    public void Update()
    {
        if (startBulletSpeed == 0)
            startBulletSpeed = rigBody.velocity.magnitude;

        float currentBulletSpeed = rigBody.velocity.magnitude;

        // For example, with a start speed of 6 the threshold is 4.2, so a bullet slowed to 4 is
        // pushed back to 6 in its current direction.
        if (currentBulletSpeed < startBulletSpeed * 0.7)
        {
            rigBody.velocity = rigBody.velocity.normalized * startBulletSpeed;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
        {
            BaseTank[] allTanks = collision.gameObject.GetComponents<BaseTank>();
            BaseTank enabledTank = null;
            for (int i = 0; i < allTanks.Length; i++)
            {
                //Needed because BotTank consists from two component and enabled only one of them
                if (allTanks[i].enabled)
                {
                    // Keeps the last enabled component when several are enabled.
                    enabledTank = allTanks[i];
                }
            }
            if (enabledTank)
            {
                enabledTank.TakeDamage(damage, this);
            }
            rigBody.velocity = Vector3.zero;
            transform.GetComponentInChildren<SpriteRenderer>().enabled = false;
            // Stops the bullet, hides its sprite and removes the object 0.3 s later.
            Destroy(gameObject, 0.3f);
        }
        else if (collision.gameObject.tag == "Barrel" || collision.gameObject.tag == "Rock")
        {
            rigBody.velocity = Vector3.zero;
            transform.GetComponentInChildren<SpriteRenderer>().enabled = false;
            Destroy(gameObject, 0.3f);
        }
        else
        {
            countContactWithWalls--;
            if (countContactWithWalls < 0)
            {
                rigBody.velocity = Vector3.zero;
                transform.GetComponentInChildren<SpriteRenderer>().enabled = false;
                Destroy(gameObject, 0.3f);
            }
            else
            {
                // Reflects the stored launch velocity, not the velocity after the impact, so each
                // bounce keeps full speed.
                currentVelocity = Vector3.Reflect(currentVelocity, collision.contacts[0].normal);
                rigBody.velocity = currentVelocity;
            }
        }

        // Runs after every branch, so tank hits, barrels and walls all spawn an effect, using the
        // bullet's own prefab when one is set.
        if (individualPrefabHitWall)
        {
            GameObject eftDamage = Instantiate(individualPrefabHitWall, transform.position, Quaternion.identity);
            Destroy(eftDamage, 1f);
        }
        else
        {
            AddEffectShotWall();
        }
    }
}
