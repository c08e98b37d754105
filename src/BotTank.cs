/*
 * Drives an AI partner tank through a NavMeshAgent, reusing HeroTank for aiming, firing and
 * health. StartInit launches several coroutines (movement, teleport handling, weapon seeking,
 * shooting), which compete for the agent's destination. The shared flag isAgentDestinationHero
 * decides who owns it: while it is false, Movement stops steering toward the player. Update picks
 * the closest visible enemy into closestTarget, and Shooting turns the turret toward it and fires
 * at a fixed interval when a ray reaches it. On death the object is deactivated and a networked
 * resurrection circle is spawned, and Resurrection later reactivates the object and runs StartInit
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class BotTank : HeroTank
{
    /// <summary>
    /// Layers that the sight raycasts in IsVisualContact and FindClosestObject can hit; any such
    /// collider in front of an enemy blocks sight of it.
    /// </summary>
    [SerializeField]
    private LayerMask maskAutoAimRaycast;
    /// <summary>
    /// Layers collected by the OverlapSphere in FindClosestObject as candidate targets.
    /// </summary>
    [SerializeField]
    private LayerMask enemyLayer;
    [HideInInspector]
    public HeroCoop targetPlayerTank;
    [SerializeField]
    [Space]
    private float shootingDelay = 0.2f;
    [SerializeField]
    private float attackRange = Mathf.Infinity;
    [SerializeField]
    private float maxTimeWithoutShooting = 5f;
    public NavMeshAgent agent;
    /// <summary>
    /// Written only by LookForTarget; Update, Shooting, IsVisualContact and BotPush read it.
    /// </summary>
    Transform closestTarget;
    float timeFromLastShoot;
    /// <summary>
    /// Ordered queue of points; Teleportation always works on the first one and removes it once it
    /// is done.
    /// </summary>
    List<Vector3> teleportPositions = new List<Vector3>();
    /// <summary>
    /// True means Movement may retarget near the player. Teleportation, FindWeapon, TryToDodge,
    /// BotPush and the player-death branch set it false while they steer the agent, then set it
    /// back to true.
    /// </summary>
    bool isAgentDestinationHero = true;

    //Common method from base class, that called after all initializations, therefore can be used instead of Start()
    protected override void StartInit()
    {
        MenuInGame.botWazHere = true;
        StartCoroutine(Teleportation());
        StartCoroutine(Shooting());   
        animator.transform.localEulerAngles = Vector3.zero;
        HeroCoop[] bufPlayerArray = FindObjectsOfType<HeroCoop>();
        // Keeps the last HeroCoop that is not on this object; if there is none, targetPlayerTank
        // keeps its previous value.
        for (int i = 0; i < bufPlayerArray.Length; i++)
        {
            if (bufPlayerArray[i].gameObject != gameObject)
            {
                targetPlayerTank = bufPlayerArray[i];
            }
        }
        // Movement calls SetDestination at once, so the agent has to be enabled before that
        // coroutine starts.
        agent.enabled = true;
        StartCoroutine(Movement());
        // Only the first bot to start registers itself with GameManager.
        if (GameManager.instance.botTank == null)
        {
            GameManager.instance.botTank = this;
        }
        StartCoroutine(FindWeapon());
        this.GetComponent<HeroCoop>().OtherPlayer();
        base.StartInit();
    }

    IEnumerator FindWeapon()
    {
        // Checks the bullet type after half a second; the bot only goes looking for a pickup while
        // it still has the OneBounce type.
        yield return new WaitForSeconds(0.5f);
        if (typeBullet != TypeBullets.OneBounce)
        {
            yield break;
        }

        isAgentDestinationHero = false;
        // Every 2 seconds the bot heads for the first Weapon found. The loop stops when no Weapon
        // exists or when the type changes, for example through NewWeapon, and then hands control
        // back to Movement.
        while (typeBullet == TypeBullets.OneBounce)
        {
            Weapon[] arrayWeapons = FindObjectsOfType<Weapon>();
            if (arrayWeapons.Length > 0)
            {
                agent.SetDestination(arrayWeapons[0].transform.position);
            }
            else
            {
                break;
            }
            yield return new WaitForSeconds(2f);
        }
        isAgentDestinationHero = true;
    }

    public IEnumerator Movement()
    {
        while (true)
        {
            if (isAgentDestinationHero)
            {
                // Aims at a random point 6 + stoppingDistance away from the player so that the bot
                // hovers around the player instead of driving into them. For example, with a
                // stopping distance of 2 the point lies 8 units away.
                agent.SetDestination(targetPlayerTank.transform.position + Random.onUnitSphere * (6 + agent.stoppingDistance));
            }
            //Player killed
            if (targetPlayerTank != null)
            {
                if (!targetPlayerTank.gameObject.activeInHierarchy)
                {
                    // An inactive player counts as dead. The bot drives straight onto their
                    // position with a stopping distance of 0 and a mass of 100, which makes it
                    // harder to push, until the player is active again, and then restores both
                    // values.
                    isAgentDestinationHero = false;
                    float stpDist = agent.stoppingDistance;
                    agent.stoppingDistance = 0;
                    rigBody.mass = 100;
                    agent.SetDestination(targetPlayerTank.transform.position);
                    while (!targetPlayerTank.gameObject.activeInHierarchy)
                    {
                        yield return null;
                    }
                    agent.stoppingDistance = stpDist;
                    rigBody.mass = 1;
                    isAgentDestinationHero = true;
                }
            }
            // Retargets at a random interval between 0.2 and 1.5 seconds, so the destination keeps
            // shifting.
            yield return new WaitForSeconds(Random.Range(0.2f, 1.5f));
        }
    }

    //A registration method to telebort the bot in case he hit the obstacle
    public void SetTeleportPosition(Vector3 currentPosition)
    {
        // Appends without checking for duplicates, so a position registered twice is processed
        // twice.
        teleportPositions.Add(currentPosition);
    }

    //Moves bot to the registered teleport positions
    IEnumerator Teleportation()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.3f);
            // Handles one registered point per pass, always the first in the list, with stopping
            // distance 0 so the agent reaches it exactly.
            if (teleportPositions.Count > 0)
            {
                isAgentDestinationHero = false;
                agent.SetDestination(teleportPositions.First());
                float stpDist = agent.stoppingDistance;
                agent.stoppingDistance = 0;
                // This inner loop ends only when agent.enabled turns false. Until then, each time
                // the agent is within 0.1 of the point it waits 0.5 s, wanders to a random spot
                // within 3 units for 2 s, and heads back to the point.
                while (agent.enabled)
                {
                    if (agent.remainingDistance < 0.1f)
                    {
                        yield return new WaitForSeconds(0.5f);
                        if (agent.enabled)
                        {
                            agent.SetDestination(teleportPositions.First() + Random.onUnitSphere * 3.0f);
                            yield return new WaitForSeconds(2);
                            agent.SetDestination(teleportPositions.First());
                        }
                    }
                    yield return null;
                }
                // After the agent has been disabled, waits one physics step, turns the agent back
                // on, drops the point it just handled and restores the stopping distance and
                // player following.
                yield return new WaitForFixedUpdate();
                agent.enabled = true;
                teleportPositions.Remove(teleportPositions.First());
                agent.stoppingDistance = stpDist;
                isAgentDestinationHero = true;
            }
        }
    }

    //The method checks is the point or area in which some something came from contain in the list of registered teleport points
    public bool CanTeleport(Vector3 tpPosition)
    {
        for (int j = 0; j < teleportPositions.Count; j++)
        {
            // Uses Vector3 ==, which is Unity's approximate equality, so only a near-identical
            // position matches.
            if (teleportPositions[j] == tpPosition)
            {
                return true;
            }
        }
        return false;
    }

    void FixedUpdate()
    {
        //Move the tank weel per second
        if (animator)
        {
            // The wheel animation and engine sound follow the agent's velocity rather than the
            // rigidbody.
            if (!isSleepMove && (agent.velocity != Vector3.zero))
            {
                animator.speed = animSpeedCorrector;
                animator.SetBool("Walking", true);
                if ((audioSource) && (!audioSource.isPlaying))
                {
                    audioSource.Play();
                }
            }
            else
            {
                animator.speed = 1;
                animator.SetBool("Walking", false);
                if (audioSource)
                {
                    audioSource.Stop();
                }
            }
        }

        if (agent.velocity != Vector3.zero)
        {
            // Atan2(x, z) gives a yaw in degrees measured from +Z; for example, velocity (1,0,0)
            // gives 90. The body then turns at most 35 × moveForce × fixedDeltaTime degrees per
            // step.
            float angleForAlphaMove = normalizeAngle(Mathf.Atan2(agent.velocity.x, agent.velocity.z) * Mathf.Rad2Deg);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, angleForAlphaMove, 0),
                35f * moveForce * Time.fixedDeltaTime);
        }
    }

    void Update()
    {
        // The turret re-aims here only when the closest target changes to another enemy. Continuous
        // aiming happens in Shooting.
        if (LookForTarget() && closestTarget != null)
        {
            Vector2 posTarget = Camera.main.WorldToScreenPoint(closestTarget.position);
            CalculateAngleTower(posTarget, false);
        }

        // Runs every frame so that the reload timers in the base class keep advancing.
        RefreshReloadingTimes();
    }

    protected bool LookForTarget()
    {
        // Returns true on any change of target, including a change to or from null.
        Transform bufClosestTarget = FindClosestObject(attackRange);

        if (bufClosestTarget != closestTarget)
        {
            closestTarget = bufClosestTarget;
            return true;
        }
        return false;
    }

    IEnumerator Shooting()
    {
        // Skips one frame before the first check.
        yield return null;
        while (true)
        {
            if (closestTarget != null)
            {
                Vector2 posTarget = Camera.main.WorldToScreenPoint(closestTarget.position);

                // Fires only when a direct ray reaches an Enemy-tagged collider; otherwise this
                // tick neither aims nor shoots.
                if (IsVisualContact())
                {
                    CalculateAngleTower(posTarget, true);
                }
            }
            yield return new WaitForSeconds(shootingDelay);
        }
    }

    //The method which trying to detect other bullet for possany dodge
    IEnumerator DetectOtherBullets()
    {
        // Turns layer indices into single-bit masks.
        int enemyMask = 1 << LayerMask.NameToLayer("BulletEnemy");
        int heroMask = 1 << LayerMask.NameToLayer("Hero");
        while (true)
        {
            Collider[] bulletsHit = Physics.OverlapSphere(transform.position, attackRange, enemyMask);
            if (bulletsHit.Length > 0)
            {
                int firedCount = 0;
                RaycastHit bulletHit;
                for (int j = 0; j < bulletsHit.Length; j++)
                {
                    Physics.Raycast(bulletsHit[j].transform.position, bulletsHit[j].transform.right, out bulletHit, heroMask);
                    if (bulletHit.transform)
                    {
                        firedCount++;
                    }
                }
                // When any overlapped bullet's ray hit something, the bot dodges along (z, 0, x)
                // of the direction to the first overlapped bullet. For example, (1,0,0) gives
                // (0,0,1).
                if (firedCount > 0)
                {
                    Vector3 directionToBullet = bulletsHit[0].transform.position - transform.position;
                    Vector3 normalizedDir = directionToBullet / directionToBullet.magnitude;
                    StartCoroutine(TryToDodge(new Vector3(normalizedDir.z, 0, normalizedDir.x)));
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Returns the angle of otherVector − thisVector, wrapped into [0, 360). For example, this
    /// (1,0) and other (0,1) give a difference of (-1,1), which is 135°.
    /// </summary>
    float GetAngleBetweenVectors(Vector2 thisVector, Vector2 otherVector)
    {
        Vector2 vectorFromOtherVector = otherVector - thisVector;
        float angle = Mathf.Atan2(vectorFromOtherVector.y, vectorFromOtherVector.x) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
    }

    IEnumerator TryToDodge(Vector3 direction)
    {
        int wallMask = 1 << LayerMask.NameToLayer("Wall");
        // Random.Range(0, 2) on ints returns 0 or 1, so this becomes −1 or +1 and picks a dodge
        // side.
        int negativePositive = Random.Range(0, 2) * 2 - 1;

        //check bullet direction: if it contains any wall in predicted way
        RaycastHit wallHit;
        Physics.Raycast(transform.position, direction * negativePositive, out wallHit, 3f, wallMask);
        // If a wall lies within 3 units on the chosen side, the bot dodges to the other side
        // instead.
        if (wallHit.transform)
        {
            negativePositive *= -1;
        }
        
        //Calculate agent path
        Vector3 heading = agent.destination - transform.position;
        Vector3 agentPathDirection = heading / heading.magnitude;

        //Check the dodge angle: if this means agent gives up on tracking path
        float angleDodge = GetAngleBetweenVectors(new Vector2(direction.x, direction.z), new Vector2(agentPathDirection.x, agentPathDirection.z));

        direction *= negativePositive;

        float approxAngleVal = 15f;
        if (targetPlayerTank.gameObject.activeInHierarchy)
        {
            // Dodges only if the dodge direction lies within 15° of the path's line (near 0°, 180°
            // or 360°), or the destination is within 2 units. For example, 10° dodges and 90° does
            // not.
            if ((angleDodge > 0 && angleDodge < approxAngleVal) || (angleDodge < 360 && angleDodge > (360 - approxAngleVal)) || (angleDodge > (180 - approxAngleVal) && angleDodge < (180 + approxAngleVal)) || Vector3.Distance(transform.position, agent.destination) < 2f)
            {
                isAgentDestinationHero = false;
                // Moves 5 units sideways and checks every 0.2 s until it is within 2 +
                // stoppingDistance of that point, then returns control.
                agent.SetDestination(transform.position + (direction * 5));
                while (Vector3.Distance(agent.destination, transform.position) > 2f + agent.stoppingDistance)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                isAgentDestinationHero = true;
            }
        }
    }

    bool IsVisualContact()
    {
        // Aims at height 1 on the target.
        Vector3 shootDirection = new Vector3(closestTarget.position.x, 1, closestTarget.position.z) - transform.position;
        RaycastHit hit;
        // The first collider the ray hits must be tagged Enemy; anything in the masked layers that
        // comes first counts as no contact.
        if (Physics.Raycast(transform.position, shootDirection, out hit, attackRange, maskAutoAimRaycast) && (hit.collider.tag == "Enemy"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    //Rotate tower by angle
    public override void CalculateAngleTower(Vector2 touchPos, bool needShoot)
    {
        float angle;
        Vector2 thisPlayerPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector2 vectorClickFromPlayer = touchPos - thisPlayerPos;

        // Works in screen space: a target straight above on screen gives atan2 = 90, so angleTower
        // = 0, and a target to the right gives −90.
        angle = Mathf.Atan2(vectorClickFromPlayer.y, vectorClickFromPlayer.x) * Mathf.Rad2Deg;
        angleTower = angle - 90;
        UpdateTowerRotation();
        // Fires only if the base class allows a shot now, and records the time of the shot.
        if (needShoot && IsAccessShoot(true))
        {
            AddBullet(touchPos);
            timeFromLastShoot = Time.time;
        }
    }

    //The method to find the closest enemy in a specified radius. For the starting point it takes bot transform position
    public Transform FindClosestObject(float radius)
    {
        Collider[] enemies = Physics.OverlapSphere(transform.position, radius, enemyLayer);
        Transform result = null;
        if (enemies.Length > 0)
        {
            // Starts from the first overlap without checking that it is visible. A later enemy
            // replaces it only if it is strictly closer and a ray from height 1 hits it first. If
            // none qualifies, the first overlap is returned.
            result = enemies[0].transform;
            float distance = (result.transform.position - transform.position).sqrMagnitude;
            for (int i = 0; i < enemies.Length; i++)
            {
                Vector3 diff = enemies[i].transform.position - transform.position;
                float curDistance = diff.sqrMagnitude;
                //If bot can see hero
                if (curDistance < distance)
                {
                    RaycastHit hit;
                    Physics.Raycast(new Vector3(transform.position.x, 1, transform.position.z)
                        , diff, out hit, radius, maskAutoAimRaycast);
                    //Check from which starting point find enemy
                    if (hit.transform == enemies[i].transform)
                    {
                        result = enemies[i].transform;
                        distance = curDistance;
                    }
                }
            }
        }
        return result;
    }

    IEnumerator BotPush()
    {
        isAgentDestinationHero = false;
        agent.SetDestination(closestTarget.position);
        // Pushes toward the target for at most 5 seconds; once sight is gained it holds for 0.75 s
        // before handing control back.
        float maxTimeSolo = 5;
        while (!IsVisualContact())
        {
            yield return null;
            maxTimeSolo -= Time.deltaTime;
            if (maxTimeSolo <= 0)
            {
                isAgentDestinationHero = true;
                yield break;
            }
        }
        yield return new WaitForSeconds(0.75f);
        isAgentDestinationHero = true;
    }

    public void Resurrection()
    {
        // StartCoroutine needs an active GameObject, so the object is reactivated first.
        gameObject.SetActive(true);
        StartCoroutine(Res());
    }

    IEnumerator Res()
    {
        countHealth = maxCountHealth;
        yield return new WaitForFixedUpdate();
        // Deactivation stopped every coroutine, so StartInit restarts them. Health is then halved
        // with integer division: a max of 10 gives 5, and 7 gives 3.
        StartInit();
        //So that the bot could not take advantage of the death
        countHealth = maxCountHealth / 2;
        GameManager.instance.RefreshHealthBar2P(((float)countHealth / (float)maxCountHealth) * 100);
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        //Already dead
        if (countHealth <= 0)
            return;

        // Health is not clamped, so it can go below zero; the bar then receives a percentage.
        countHealth -= damage;
        if (healthBar != null)
        {
            GameManager.instance.RefreshHealthBar2P(((float)countHealth / (float)maxCountHealth) * 100);
        }
        if (countHealth <= 0)
        {
            // Deactivating the object hides the bot and stops its coroutines, and its position is
            // still read afterwards. The circle is created through PhotonNetwork at y = −0.54 and
            // holds a reference to this bot.
            gameObject.SetActive(false);
            Vector3 resPosition = transform.position;
            resPosition.y = -0.54f;
            ResurrectionCoop resCircle = PhotonNetwork.Instantiate("ResCircle", resPosition, new Quaternion(), 0).GetComponent<ResurrectionCoop>();
            resCircle.bot = this;
            if (GameManager.instance)
            {
                GameManager.instance.AddStickmanRagdoll(transform.position);
            }
            if (GameManager.instance)
            {
                GameObject eftDead = Instantiate(GameManager.instance.prefabEffectDead, transform.position, GameManager.instance.prefabEffectDead.transform.rotation);
                eftDead.transform.position = new Vector3(eftDead.transform.position.x, GameManager.instance.prefabEffectDead.transform.position.y, eftDead.transform.position.z);
                if (SoundManager.instance)
                    SoundManager.instance.Explosion();
            }
        }
        else
        {
            // The hit sound plays only for damage that does not kill and only when sound is
            // enabled.
            if (OthersManager.instance && OthersManager.instance.info.isSound)
            {
                if (SoundManager.instance)
                {
                    SoundManager.instance.PlaySound(hitSound, 0.6f);
                }
            }
        }
    }

    public void NewWeapon(HeroTank.TypeBullets typeBullet, int CBIndependent, float RDuration)
    {
        // Changing typeBullet away from OneBounce is what ends the FindWeapon loop.
        this.typeBullet = typeBullet;
        countBulletsIndependent = CBIndependent;
        reloadDuration = RDuration;

        MenuInGame.RefreshBulletIcon2P(typeBullet);
    }
}
