/*
 * Replaces itself with the explosion prefab at its position when a Bullet-tagged object hits it,
 * or when ExplosionDamage is called with any damage value.
 */
using UnityEngine;

public class Barrel : MonoBehaviour, ExplosionListener
{
	public GameObject explosionPrefab;

	void Start()
	{
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Bullet")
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
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
