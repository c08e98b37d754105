/*
 * Beam fired at the hero: Shoot stretches and centres the object between its start and the hero,
 * then destroys it after 1.5 s. The first collision damages an enabled BaseTank on a Hero-tagged
 * object and disables the box collider so later contacts are ignored. It then spawns the damage
 * effect and starts HideLaser to narrow the beam.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletLaser : BaseBullet
{
    [SerializeField]
    private GameObject prefabEffectLaserDamage;

    [SerializeField]
    private float hideSpeed = 15f;

    public void Shoot(HeroTank targetHero)
    {
        Vector3 end = new Vector3(targetHero.transform.position.x, transform.position.y, targetHero.transform.position.z);
        transform.LookAt(end);
        // Length is distance minus 2: a hero 10 units away gives z scale 8, and the object then
        // moves 5 units to the midpoint.
        transform.localScale = new Vector3(1.5f, 1f, Vector3.Distance(transform.position, end) - 2f);
        transform.position = Vector3.MoveTowards(transform.position, end, Vector3.Distance(transform.position, end) / 2f);

        Destroy(gameObject, 1.5f);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Hero")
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

        gameObject.GetComponent<BoxCollider>().enabled = false;

        if (prefabEffectLaserDamage)
        {
            GameObject eff = Instantiate(prefabEffectLaserDamage, collision.contacts[0].point, Quaternion.Euler(90, 0, 0));
            Destroy(eff, 2f);
        }

        StartCoroutine(HideLaser());
    }

    private IEnumerator HideLaser()
    {
        while(transform.localScale.x > 0f)
        {
            // Each frame moves x a fraction hideSpeed * deltaTime toward 0, e.g. 0.25 at 60 fps.
            transform.localScale = new Vector3(Mathf.Lerp(transform.localScale.x, 0f, hideSpeed * Time.deltaTime), transform.localScale.y, transform.localScale.z);                    
            yield return null;
        }
    }

}
