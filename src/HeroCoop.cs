/*
 * Drives a networked co-op player tank built on HeroTank. Each frame it finds the nearest enemy
 * that a raycast can see and aims the turret at it. Damage, firing, weapon changes, death and
 * resurrection go out as Photon RPCs to all clients, so every copy applies the same change. The
 * owning client (view.isMine) starts those RPCs, and OnPhotonSerializeView streams its position
 * and movement to the other copies. When the room is not full, or the other player leaves, the
 * copy that is not the local hero hands control to a BotTank on the same object.
 */
using UnityEngine;

public class HeroCoop : HeroTank
{
    /// <summary>
    /// Assigned in Start. ResurrectionCoop and Weapon also send RPCs to this tank through it.
    /// </summary>
    public PhotonView view;
    public GameObject shining;

    [SerializeField] private SkinnedMeshRenderer meshRenderer;
    /// <summary>
    /// Swapped onto the mesh by OtherPlayer, so the partner's tank looks different from the local
    /// one.
    /// </summary>
    [SerializeField] private Texture otherPlayerTexture;

    /// <summary>
    /// Layers the aiming ray tests. The first object hit must also be tagged Enemy to count as a
    /// target.
    /// </summary>
    public LayerMask maskEnemyTanksLayer;
    /// <summary>
    /// On remote copies, a received position at least this far away is snapped to. Anything closer
    /// is approached by at most synchDistance per packet. With the defaults, 3 units off snaps,
    /// while 1 unit off moves 0.2.
    /// </summary>
    [SerializeField]
    private float hardsetDistance = 2f;
    [SerializeField]
    private float synchDistance = 0.2f;
    
    
    public void OtherPlayer()
    {
        meshRenderer.material.mainTexture = otherPlayerTexture;
    }

    /// <summary>
    /// Casts up to 100 units from startPos toward endPos. The result is true only when the first
    /// hit on the mask is tagged Enemy, so anything else on those layers that is hit first hides
    /// the enemy. With no hit, hit.transform is null and the result is false.
    /// </summary>
    private bool IsRayCastEnemyTank(Vector3 startPos, Vector3 endPos)
    {       
        RaycastHit hit;
        Physics.Raycast(startPos, endPos - startPos, out hit, 100.0f, maskEnemyTanksLayer);

        if (hit.transform && hit.transform.tag == "Enemy")
            return true;

        return false;
    }

    protected override void Update()
    {
        // Vector3.zero means no target found yet, both inside the loop and in the check after it.
        Vector3 closerEnemyPos = Vector3.zero;
        foreach (var enemy in GameManager.instance.enemies)
        {
            // Scanning stops at the first destroyed (null) entry, so enemies listed after it are
            // not considered this frame.
            if (!enemy)
                break;

            Vector3 startPos = spawnerBulletTransform.position;
            Vector3 realEnemyPos = enemy.transform.position;
            // Flattening the enemy's height to muzzle height keeps the ray horizontal.
            realEnemyPos.y = startPos.y;


            bool isTankExists = IsRayCastEnemyTank(startPos, realEnemyPos);
            if(isTankExists)
            {
                if(closerEnemyPos == Vector3.zero)
                {
                    closerEnemyPos = enemy.transform.position;
                }
                else
                {
                    // Candidates are compared by full 3D distance from the tank itself, not from
                    // the muzzle.
                    float distToEnenmy = Vector3.Distance(transform.position, enemy.transform.position);
                    float distToCloser = Vector3.Distance(transform.position, closerEnemyPos);

                    if(distToEnenmy < distToCloser)
                    {
                        closerEnemyPos = enemy.transform.position;
                    }
                }

            }
        }

        if (closerEnemyPos != Vector3.zero)
        {
            // CalculateAngleTower takes screen coordinates like a touch, so the target is
            // projected first. Passing needShoot false only aims and does not fire.
            Vector2 enemyTouchPos = Camera.main.WorldToScreenPoint(closerEnemyPos);
            CalculateAngleTower(enemyTouchPos, false);
        }

        base.Update();
    }

    private void Start()
    {
        Invoke(nameof(CheckBotGame), 1);

        view = GetComponent<PhotonView>();
        StartInit();

        // Only the owner sends the RPC, so health is doubled exactly once on every client instead
        // of once per client.
        if (LevelProgressManager.instance && LevelProgressManager.instance.isDoubleHealth)
            if (view.isMine)
                view.RPC(nameof(DoubleHealth), PhotonTargets.All);
    }
    
    [PunRPC]
    private void DoubleHealth()
    {
        // Both values are doubled so the health ratio stays the same: 5/10 becomes 10/20.
        maxCountHealth*= 2;
        countHealth *= 2;

    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The same Serialize calls both write and read. When writing, these locals carry this
        // tank's values out. When reading, they are overwritten with the values received.
        Vector3 Move = moveVec;
        Vector3 Pos = transform.position;

        stream.Serialize(ref Move);
        stream.Serialize(ref Pos);

        if (stream.isReading)
        {
            if(Vector3.Distance(transform.position, Pos) >= hardsetDistance)
            {
                transform.position = Pos;
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, Pos, synchDistance);
            }
            
            moveVec = Move;
        }
    }

    /// <summary>
    /// Only the owner's copy turns a hit into the NeedDamage RPC. Hits seen on other copies are
    /// ignored, so one hit lowers health once on all clients.
    /// </summary>
    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        if (view.isMine)
        {
            view.RPC(nameof(NeedDamage), PhotonTargets.All, damage);
        }
    }

    [PunRPC]
    private void Death()
    {
        // Unity defers Destroy to the end of the frame, so the owner's game-over call below still
        // runs.
        Destroy(gameObject);
        if (view.isMine && GameManager.instance)
        {
            GameManager.instance.StartShowGameOver();
        }
    }

    [PunRPC]
    private void Ressurection()
    {
        // Revives at half of max health using integer division: a max of 5 gives 2.
        countHealth = maxCountHealth/2;
        moveVec = Vector2.zero;
        gameObject.SetActive(true);

        if (isHero)
        {
            if (GameManager.instance && gameObject.activeInHierarchy)
            {
                if (view.isMine)
                {
                    GameManager.instance.RefreshHealthBar(((float)countHealth / (float)maxCountHealth) * 100);
                }
                else
                {
                    GameManager.instance.RefreshHealthBar2P(((float)countHealth / (float)maxCountHealth) * 100);
                }
            }
        }

        // The world-space bar is 0.7 wide at full health. For example, 10/20 health gives a width
        // of 0.35.
        if (healthBar != null)
            healthBar.localScale = new Vector3((float)countHealth / (float)maxCountHealth * 0.7f, healthBar.localScale.y, healthBar.localScale.z);
    }

    /// <summary>
    /// Photon calls this when another player leaves. On the copy that is not the local hero,
    /// BotTank takes over with this tank's health and weapon, and disabling this component stops
    /// its Update.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (GameManager.hero != gameObject.GetComponent<HeroTank>())
        {
            var bot = gameObject.GetComponent<BotTank>();

            bot.enabled = true;
            bot.countHealth = countHealth;
            bot.NewWeapon(typeBullet, countBulletsIndependent, reloadDuration);
            enabled = false;
        }
    }

    private void CheckBotGame()
    {
        // A room below its player limit means the partner never joined, so every HeroCoop except
        // the local hero is switched to its BotTank.
        if (PhotonNetwork.room.MaxPlayers != PhotonNetwork.room.PlayerCount)
        {
            HeroCoop[] heroes = FindObjectsOfType<HeroCoop>();

            for (int i = 0; i < heroes.Length; i++)
            {
                if (GameManager.hero != heroes[i])
                {
                    heroes[i].GetComponent<BotTank>().enabled = true;
                    heroes[i].enabled = false;
                }
            }

        }
    }

    [PunRPC]
    private void NeedDamage(int damage)
    {
        // Returns when the object is inactive, or when health is already below zero and this
        // component is disabled (&& binds tighter than ||).
        if (countHealth < 0 && !enabled || !gameObject.activeSelf)
            return;

        countHealth -= damage;

        if (isHero)
        {
            if (GameManager.instance && gameObject.activeInHierarchy)
            {
                // The owner, while enabled, updates the main health bar. Every other case,
                // including the remote copy, updates the second player's bar.
                if (view.isMine && enabled)
                {
                    GameManager.instance.RefreshHealthBar(((float)countHealth / (float)maxCountHealth) * 100); 
                }
                else
                {
                    GameManager.instance.RefreshHealthBar2P(((float)countHealth / (float)maxCountHealth) * 100);
                }
            }
        }
        if (healthBar != null)
            healthBar.localScale = new Vector3((float)countHealth / (float)maxCountHealth * 0.7f, healthBar.localScale.y, healthBar.localScale.z);

        // A dead tank is deactivated, not destroyed, so the Ressurection RPC can reactivate it.
        // The owner also spawns a networked ResCircle at the tank's x and z at a fixed height and
        // links it to this tank. The circle later sends either Ressurection or Death.
        if (countHealth <= 0)
        {
            gameObject.SetActive(false);

            if (isHero && view.isMine)
            {
                var position = new Vector3(transform.position.x, -0.54f, transform.position.z);
                var tankAndCircle = PhotonNetwork.Instantiate("ResCircle", position, new Quaternion(), 0);
                var circle = tankAndCircle.GetComponent<ResurrectionCoop>();
                circle.tank = this;
            }

            if (GameManager.instance)
            {
                // The effect uses the tank's x and z but keeps the prefab's own height, and it is
                // removed after 2 seconds.
                GameObject Effect_Dead = Instantiate(GameManager.instance.prefabEffectDead, transform.position, GameManager.instance.prefabEffectDead.transform.rotation);
                Effect_Dead.transform.position = new Vector3(Effect_Dead.transform.position.x, GameManager.instance.prefabEffectDead.transform.position.y, Effect_Dead.transform.position.z);
                Destroy(Effect_Dead, 2f);
                
                if (SoundManager.instance)
                {
                    SoundManager.instance.Explosion();
                }
            }

            if (GameManager.instance)
            {
                GameManager.instance.AddStickmanRagdoll(transform.position);
            }
        }
        else if(damage > 0)
        {
            // The hit sound plays only for positive, non-fatal damage, and only when the saved
            // sound setting is on.
            if(OthersManager.instance && OthersManager.instance.info.isSound && SoundManager.instance)
            {
                SoundManager.instance.PlaySound(hitSound, 0.6f);
            }
        }
    }

    [PunRPC]
    public void NewWeapon(TypeBullets typeBullet, int CBIndependent, float RDuration)
    {
        this.typeBullet = typeBullet;
        countBulletsIndependent = CBIndependent;
        reloadDuration = RDuration;

        if (view.isMine)
            MenuInGame.RefreshBulletIcon();
        else
            MenuInGame.RefreshBulletIcon2P(typeBullet);
    }

    public override void CalculateAngleTower(Vector2 touchPos, bool needShoot)
    {
        // Inactive tanks do not aim, and only the owner acts. Firing goes through the NeedShoot
        // RPC, carrying the screen offset from tank to touch, so every copy turns the tower the
        // same way. Aiming without firing stays local.
        if (!gameObject.activeSelf)
            return;

        if (view.isMine)
        {
            if (needShoot)
            {
                Vector2 myPosition = Camera.main.WorldToScreenPoint(transform.position);
                var subtraction = touchPos - myPosition;

                view.RPC(nameof(NeedShoot), PhotonTargets.All, subtraction);
            }
            else
            {
                base.CalculateAngleTower(touchPos, needShoot);
            }
        }
        
    }

    [PunRPC]
    private void NeedShoot(Vector2 sub)
    {
        // Atan2 measures from the +x axis, and subtracting 90 measures from the up axis. An offset
        // of (0,1) gives 0 degrees, and (1,0) gives -90.
        angleTower = Mathf.Atan2(sub.y, sub.x) * Mathf.Rad2Deg - 90;

        UpdateTowerRotation();
        Shoot(Vector2.zero);
    }
}
