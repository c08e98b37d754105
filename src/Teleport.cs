/*
 * Moves a Hero-tagged collider from this trigger to the linked teleport, keeping its height, and
 * plays particles and a sound at both ends. The arrival teleport marks ignoreTrigger so the object
 * is not sent straight back. It also starts a cooldown that blocks sending from there for
 * cooldownTime seconds. The bot tank goes through only if CanTeleport agrees, and any other
 * traveller tells the bot where the teleport happened.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public Teleport linkTeleport;
    public ParticleSystem particleIn;
    public ParticleSystem particleOut;
    public float cooldownTime = 1f;
    private bool cooldown;
    /// <summary>
    /// Set by the sending teleport so the enter event on arrival is skipped. It is then reset, so
    /// only that one entry is consumed.
    /// </summary>
    public bool ignoreTrigger;
    public AudioClip teleportSound;

    void Start()
    {

    }

    private void OnTriggerEnter(Collider col)
    {

        if (col.gameObject.tag == "Hero")
        {
            if (!ignoreTrigger)
            {
                TeleportIn(col);
            }
            ignoreTrigger = false;
        }

    }

    public void TeleportIn(Collider col)
    {
        if (linkTeleport && cooldown == false)
        {
            // GameManager.instance is dereferenced here without a check.
            if (GameManager.instance.botTank && col.gameObject == GameManager.instance.botTank.gameObject)
            {
                if (GameManager.instance.botTank.CanTeleport(transform.position))
                {
                    // The bot's agent is disabled before its transform is moved directly.
                    GameManager.instance.botTank.agent.enabled = false;
                }
                else
                {
                    return;
                }
            }

            col.gameObject.transform.position = new Vector3(linkTeleport.transform.position.x, col.gameObject.transform.position.y, linkTeleport.transform.position.z);
            linkTeleport.TeleportOut();
            if (GameManager.instance.botTank && col.gameObject != GameManager.instance.botTank.gameObject)
            {
                // Passes this entry teleport's position to the bot when another object teleports.
                GameManager.instance.botTank.SetTeleportPosition(transform.position);
            }
                if (SoundManager.instance) SoundManager.instance.PlaySound(teleportSound);

            particleIn.Clear();
            particleIn.Play();
        }

    }

    public void TeleportOut()
    {
        ignoreTrigger = true;

        particleOut.Clear();
        particleOut.Play();

        cooldown = true;
        // Only this receiving end goes on cooldown; the sender does not.
        Invoke("EndCooldown", cooldownTime);
    }

    private void EndCooldown()
    {
        cooldown = false;
    }

}
