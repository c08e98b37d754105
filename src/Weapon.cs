/*
 * A weapon pickup box. The master client draws a weighted-random index from chances and broadcasts
 * it, so every copy gets the same bullet type, ammo count and reload time and shows the matching
 * sprite. When a Hero-tagged collider owned by this client touches it and that tank still has
 * OneBounce bullets, the weapon goes to the player's HeroCoop by RPC, or directly to the bot tank.
 * The box is then destroyed over the network, leaving a pickup effect on each copy.
 */
using UnityEngine;

public class Weapon : MonoBehaviour 
{
    private HeroTank.TypeBullets typeBullet;
    [SerializeField]
    private HeroTank.TypeBullets[] bullets;
    [SerializeField]
    private int[] chances;
    [SerializeField]
    private int[] countBulletsIndependents;
    [SerializeField]
    private float[] reloadDurations;

    private int countBulletsIndependent;
    private float reloadDuration;

    [SerializeField]
    private SpriteRenderer spriteBox;
    [SerializeField]
    private Sprite spriteTriple;
    [SerializeField]
    private Sprite spritePower;
    [SerializeField]
    private Sprite spriteMachineGun;
    [SerializeField]
    private Sprite spriteFrisbee;

    [SerializeField]
    private GameObject prefabPickUpFx;

    private PhotonView view;

    private void Start()
	{
        view = GetComponent<PhotonView>();

        if (PhotonNetwork.isMasterClient)
        {
            int totalRate = 0;
            foreach (var chance in chances)
            {
                totalRate += chance;
            }

            // With chances {1,3}, the total is 4: a roll of 0 picks index 0 (25%), and 1-3 picks
            // index 1. A zero total sends no RPC.
            int randomValue = Random.Range(0, totalRate);
            int start = 0;
            for (int i = 0; i < chances.Length; i++)
            {
                start += chances[i];
                if (randomValue < start)
                {
                    view.RPC(nameof(SetWeapon), PhotonTargets.All, i);
                    break;
                }
            }
        }

    }

    [PunRPC]
    private void SetWeapon(int value)
    {
        typeBullet = bullets[value];
        countBulletsIndependent = countBulletsIndependents[value];
        reloadDuration = reloadDurations[value];

        // Bullet types without a case keep the box's current sprite.
        switch (typeBullet)
        {
            case HeroTank.TypeBullets.Triple:
                spriteBox.sprite = spriteTriple;
                break;
            case HeroTank.TypeBullets.Power:
                spriteBox.sprite = spritePower;
                break;
            case HeroTank.TypeBullets.MachineGun:
                spriteBox.sprite = spriteMachineGun;
                break;
            case HeroTank.TypeBullets.Frisbee:
                spriteBox.sprite = spriteFrisbee;
                break;
        }
    }
	
	private void OnTriggerEnter(Collider other)
	{
        // Only the client owning the touching tank acts, so each touch gives exactly one pickup.
        if (other.gameObject != null && other.tag == "Hero" && other.GetComponent<PhotonView>().isMine)
        {
            // An object that is GameManager's botTank gets the weapon by a direct BotTank call
            // instead of an RPC.
            if (GameManager.instance.botTank == null || other.gameObject != GameManager.instance.botTank.gameObject)
            {
                HeroCoop heroCoop = other.GetComponent<HeroCoop>();
                if (heroCoop.typeBullet == HeroTank.TypeBullets.OneBounce)
                {
                    heroCoop.view.RPC(nameof(HeroCoop.NewWeapon), PhotonTargets.All, typeBullet, countBulletsIndependent, reloadDuration);
                    // Ownership is taken so this client can network-destroy the box.
                    view.TransferOwnership(PhotonNetwork.player);
                    PhotonNetwork.Destroy(gameObject);
                }
            }
            else
            {
                BotTank bot = other.GetComponent<BotTank>();
                if (bot.typeBullet == HeroTank.TypeBullets.OneBounce)
                {
                    bot.NewWeapon(typeBullet, countBulletsIndependent, reloadDuration);
                    PhotonNetwork.Destroy(gameObject);
                }
            }
        }
	}

    private void OnDestroy()
    {
        // Runs on each copy when the box is destroyed.
        GameObject pickUpFx = Instantiate(prefabPickUpFx, transform.position, prefabPickUpFx.transform.rotation);
        Destroy(pickUpFx, 1.5f);
    }

}
