using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Homing bullet with a fixed lifetime. Update moves it toward target at speed units per second,
/// keeping its own height, and calls FindTarget while it has none. For bullets not on the
/// BulletHero layer, FindTarget picks GameManager.hero or ends the bullet when there is none.
/// LifeTimer ends it after lifeDuration seconds, and any collision damages an enabled BaseTank and
/// ends it; LifeEnd spawns the explosion effect and destroys the object.
/// </summary>
public class BulletTarget : BaseBullet
{
    private Transform target;

    public float speed = 4f;
    public float maxHeight = 4f;
    public float forwardLenght = 2f;
    public float lifeDuration = 5f;

    private Vector3 finishPosition;

    private void Start()
    {
        target = null;
        // Started in Start so the lifetime counts from the bullet's first frame.
        StartCoroutine(LifeTimer());
    }

    public IEnumerator LifeTimer()
    {
        float startTime = Time.time;
        // E.g. started at time 10 with lifeDuration 5, it waits until Time.time reaches 15.
        while (startTime + lifeDuration > Time.time)
        {
            yield return null;
        }
        LifeEnd();
    }

    private void Update()
    {
        if (target)
        {            
            Vector3 pos = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
            // Keeping y stops the bullet from climbing or sinking toward the target.
            pos.y = transform.position.y;
            transform.position = pos;
        }
        else
        {
            FindTarget();
        }        
    }

    private void FindTarget()
    {
        if (gameObject.layer == LayerMask.NameToLayer("BulletHero"))
        {
        }
        else
        {
            if (GameManager.hero)
            {
                target = GameManager.hero.transform;
            }
            if (!target)
            {
                LifeEnd();
            }
        }
    }    

    public override void Shoot(Vector3 position)
    {        
        // The position argument is ignored; the target comes from FindTarget.
        FindTarget();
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
        }

        LifeEnd();
    }

    private void LifeEnd()
    {
        if (GameManager.instance && GameManager.instance.prefabEffectExplosionDamage)
        {
            GameObject eff = Instantiate(GameManager.instance.prefabEffectExplosionDamage, transform.position, Quaternion.Euler(90, 0, 0));
            Destroy(eff, 2f);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Lerps linearly to position over timeToMove seconds, then calls Shoot to start homing on the
    /// hero.
    /// </summary>
    public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove)
    {
        Vector3 currentPos = transform.position;
        float t = 0f;
        while (t < 1)
        {
            t += Time.deltaTime / timeToMove;
            Vector3 vv = Vector3.Lerp(currentPos, position, t);
            transform.position = vv;
            yield return null;
        }
        if (GameManager.hero)
        {
            Shoot(GameManager.hero.transform.position);
        }
    }
}
