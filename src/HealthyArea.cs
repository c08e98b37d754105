/*
 * Healing zone: while a Hero-tagged collider other than its parent stays inside, it heals up to
 * giveHealth, capped at the missing amount, then waits giveDelay seconds via Invoke before healing
 * again.
 */
using UnityEngine;

public class HealthyArea : MonoBehaviour
{
    [SerializeField]
    float giveDelay = 0.5f;
    [SerializeField]
    int giveHealth = 30;

    /// <summary>
    /// Shared by every hero in the zone, so one heal pauses healing for all of them.
    /// </summary>
    bool readyGiveHealth = true;

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject != null && other.tag == "Hero" && transform.parent.gameObject != other.gameObject && readyGiveHealth)
        {
            var hero = other.GetComponent<HeroCoop>();

            if (hero.countHealth < hero.maxCountHealth)
            {
                int genHealth = Mathf.Min(giveHealth, hero.maxCountHealth - hero.countHealth);

                hero.TakeDamage(-genHealth, null);
                readyGiveHealth = false;

                Invoke("Ready", giveDelay);
            }
        }
    }

    private void Ready()
    {
        readyGiveHealth = true;
    }
}
