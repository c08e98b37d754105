/*
 * Makes a mine that explodes when a hero, enemy or barrel touches it, when an explosion hits it,
 * or after a timed delay.
 */
using UnityEngine;

public class Mine : MonoBehaviour, ExplosionListener
{

    public GameObject explosionPrefab;

    // Use this for initialization
    void Start()
    {

    }



    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Hero" || col.gameObject.tag == "Enemy" || col.gameObject.tag == "Barrel")
        {
            Boom();
        }
    }

    public void ExplosionDamage(int damage)
    {
        Boom();
    }

    void Boom()
    {
        // Covers a timed Invoke that fires after the mine was already destroyed by another
        // trigger.
        if (!this)
            return;

        if (explosionPrefab)
        {
            Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        }

        Destroy(gameObject);
    }

    public void StartTimerBoom(float delay)
{
    Invoke("Boom", delay);
}

}
