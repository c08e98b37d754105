/*
 * Networked health pickup. When a hero owned by this client enters the trigger below full health,
 * it is healed by giveHealthPercent of its maximum, capped at the missing amount, and the pickup
 * is destroyed across the network. GameManager's bot tank is healed through BotTank instead of
 * HeroCoop. A pickup effect spawns where the object is destroyed.
 */
using UnityEngine;

public class Healthy : MonoBehaviour
{
    [SerializeField]
    GameObject prefabPickUpFx;

    private PhotonView view;
    [SerializeField]
    private int giveHealthPercent = 50;

    private void Start()
    {
        view = GetComponent<PhotonView>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the client that owns the hero acts, so the pickup is consumed once instead of by
        // every copy.
        if (other.gameObject != null && other.tag == "Hero")
            if (other.GetComponent<PhotonView>().isMine)
            {
                if (GameManager.instance.botTank == null || other.gameObject != GameManager.instance.botTank.gameObject)
                {
                    var hero = other.GetComponent<HeroCoop>();

                    // At full health nothing happens and the pickup stays.
                    if (hero.countHealth < hero.maxCountHealth)
                    {
                        // With 50 percent, max 120 and current 100 this is min(60, 20) = 20;
                        // healing is a negative TakeDamage.
                        int genHealth = Mathf.Min((int)((giveHealthPercent / 100f) * hero.maxCountHealth), hero.maxCountHealth - hero.countHealth);
                        hero.TakeDamage(-genHealth, null);

                        // Taking ownership first lets this client call PhotonNetwork.Destroy even
                        // when another player owns the pickup.
                        view.TransferOwnership(PhotonNetwork.player);
                        PhotonNetwork.Destroy(gameObject);
                    }
                }
                else
                {
                    var bot = other.GetComponent<BotTank>();

                    if (bot.countHealth < bot.maxCountHealth)
                    {
                        int genHealth = Mathf.Min((int)((giveHealthPercent / 100f) * bot.maxCountHealth), bot.maxCountHealth - bot.countHealth);
                        bot.TakeDamage(-genHealth, null);
                        view.TransferOwnership(PhotonNetwork.player);
                        PhotonNetwork.Destroy(gameObject);
                    }
                }
            }
    }

    private void OnDestroy()
    {
        var obj = GameObject.Instantiate(prefabPickUpFx, transform.position, prefabPickUpFx.transform.rotation);
        // The effect removes itself after 1.5 seconds.
        Destroy(obj, 1.5f);
    }
}
