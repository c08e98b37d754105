/*
 * Lobbed bullet moved by a coroutine rather than physics forces. Shoot sets a finish point at
 * least 2 units away and starts MoveToPosition for distance / speed seconds, following the ground
 * line with a sine-shaped height. Any collision damages an enabled tank if one was hit and calls
 * EndMoveToPosition, which spawns the explosion, stops the flight, sets waitDestroy and destroys
 * the bullet 0.5 s later. During that window waitDestroy makes further collisions do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletCurve : BaseBullet
{
    public GameObject explosionPrefab;
    private Vector3 finishPosition;
    protected bool waitDestroy = false;
    protected Coroutine fly;

    public float speed = 6f;
    public float maxHeight = 4f;

    public override void SetLayer(bool isHero)
    {
        if (isHero)
        {
            gameObject.layer = LayerMask.NameToLayer("BulletHeroCurve");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("BulletEnemyCurve");
        }
    }

    public override void Shoot(Vector3 position)
    {
        finishPosition = position;

        float distance = Vector3.Distance(transform.position, finishPosition);
        // Too-close targets are pushed out along the same horizontal direction, keeping the
        // target's y: a target 1 unit away becomes 2 units away.
        float minimalDistance = 2f;
        if (distance < minimalDistance)
        {
            distance = minimalDistance;
            Vector3 dir = finishPosition - transform.position;
            float angleXZ = Mathf.Atan2(dir.z, dir.x);
            finishPosition = new Vector3(transform.position.x + Mathf.Cos(angleXZ) * distance,
                                         finishPosition.y,
                                         transform.position.z + Mathf.Sin(angleXZ) * distance);
        }

        // E.g. 6 units at speed 6 gives a 1 second flight to the finish point.
        fly = StartCoroutine(MoveToPosition(transform, finishPosition, (distance / speed)));
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (waitDestroy)
        {
            return;
        }

        if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
        {
            // If several BaseTank components are enabled, the last one takes the damage.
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

        EndMoveToPosition();
    }

    public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove)
    {
        Vector3 currentPos = transform.position;
        float t = 0f;

        // t reaches 1 at the finish point and runs on to 1.5, continuing past it along the same
        // line.
        while (t < 1.5f)
        {
            t += Time.deltaTime / timeToMove;

            Vector3 vv;
            if (t < 1)
            {
                vv = Vector3.Lerp(currentPos, position, t);
            }
            else
            {
                // (position - currentPos) + position is the point as far beyond the finish as the
                // start was before it.
                vv = Vector3.Lerp(position, (position - currentPos) + position, t - 1);
            }
            
            // Height peaks at t = 0.5, is zero at t = 1 and goes negative after, reaching
            // -maxHeight at t = 1.5.
            vv.y += Mathf.Sin(t * Mathf.PI) * maxHeight;
            transform.position = vv;

            yield return null;
        }
    }

    public virtual void EndMoveToPosition()
    {
        if (explosionPrefab)
        {
            GameObject explosion = Instantiate(explosionPrefab);
            explosion.transform.parent = null;
            explosion.transform.rotation = Quaternion.identity;
            explosion.transform.position = new Vector3(transform.position.x, explosion.transform.position.y, transform.position.z);
            if (LayerMask.LayerToName(gameObject.layer) == "BulletHeroCurve")
            {
                explosion.layer = LayerMask.NameToLayer("BulletHero");
            }            
        }      

        StopCoroutine(fly);
        waitDestroy = true;
        Destroy(gameObject, 0.5f);
    }

}
