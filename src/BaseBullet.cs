using UnityEngine;

/// <summary>
/// Base for all bullets. The layer set in SetLayer decides which side it collides with.
/// </summary>
public class BaseBullet : MonoBehaviour
{
    public int damage = 1;
    public Transform rotateView;

    public bool isExplosionDamage;
    //use to rotate the bullet sprite according to flight
    Vector3 prevPosition;

    private void Awake()
    {
        // Seeding with the spawn position makes the first direction zero, so the initial rotation
        // is kept.
        prevPosition = transform.position;
    }
    /// <summary>
    /// SetLayer by friendly fire to hero and enemys
    /// </summary>
    public virtual void SetLayer(bool isHero)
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

    public virtual void Shoot(Vector3 position)
    {
        
    }

    void FixedUpdate()
    {
        //Bullet has a graphical component in the shape of a rectangle (not a rod of light),
        //therefore in moving it is required to rotate
        RotateBullet();
    }
      
    /// <summary>
    /// Faces the bullet along its movement since the last physics step. A zero move is skipped
    /// because it has no direction.
    /// </summary>
    public void RotateBullet()
    {
        Vector3 dir = transform.position - prevPosition;

        if (dir != Vector3.zero)
        {
            Quaternion q = Quaternion.LookRotation(dir);
            transform.localRotation = q;
        }

        prevPosition = transform.position;
    }

    public void AddEffectShotWall()
    {
        if (GameManager.instance && GameManager.instance.prefabEffectNormalDamage)
        {
            GameObject curEff = Instantiate(GameManager.instance.prefabEffectNormalDamage, transform.position, Quaternion.identity);
            // Each wall-hit effect is removed after 1 second.
            Destroy(curEff, 1f);
        }
    }
}
