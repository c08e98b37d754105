/*
 * Shared base for hero and enemy tanks, holding health, a bank of independent reload timers, tower
 * aiming, movement and shot effects. StartInit, called from Start, registers enemy tanks with
 * GameManager, sizes reloadingTimes to countBulletsIndependent and caches the Rigidbody, so it
 * must run before firing indexes the timers. Update counts timers down and reapplies the tower
 * angle, while UpdateTankPosition, called from subclasses' FixedUpdate, turns moveVec into
 * velocity, heading, walking animation and engine sound. Firing runs Shoot, then
 * IsAccessShoot(true), then AddBullet, then PlayShotAnimation; TakeDamage lowers health and
 * handles death.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SceneManagement;


public class BaseTank : MonoBehaviour, ExplosionListener
{
    /// <summary>
    /// Set from countHealth in StartInit and used as the denominator of every health ratio.
    /// </summary>
    public int maxCountHealth { get; protected set; }
    protected Rigidbody rigBody;
    public GameObject tankTowerObject;
    public BaseBullet bulletPrefab;
    public Transform spawnerBulletTransform;

    [SerializeField]
    protected Animator animator;

    [Range(0, 1)]
    public float shootVolume = 1f;

    public bool needStartReloading;
    /// <summary>
    /// One countdown per independent shot slot; a slot at zero may fire.
    /// </summary>
    protected float[] reloadingTimes;
    public int countBulletsIndependent = 1;
    public float reloadDuration = 1;

    public int countHealth = 3;
    protected float angleTower;
    /// <summary>
    /// Subtracted from the tower's starting z angle when angleTower is first derived.
    /// </summary>
    public float addedAngle;

    [SerializeField]
    protected Transform healthBar;
    public bool isHero;

    //анимация выстрела башни
    private Vector3 startPositionTowerObject;
    /// <summary>
    /// Added to the tower's z angle to pick the kick-back direction in TowerKickBack.
    /// </summary>
    public float startAngleTowerObject;

    //region Move
    public float moveForce = 5;
    [SerializeField]
    protected float maxForce = 1f;

    protected Vector3 moveVec = Vector3.zero;
    /// <summary>
    /// While true, UpdateTankPosition zeroes velocity and skips steering.
    /// </summary>
    protected bool isSleepMove;
    [SerializeField]
    protected float animSpeedCorrector = 1f;

    //endregion

    //region Sound

    protected AudioSource audioSource;
    public AudioClip shootSound;
    public AudioClip hitSound;
    //endregion

    void Start()
    {
        StartInit();
    }

    protected virtual void StartInit()
    {
        // Only non-hero tanks are counted as enemies.
        if (!isHero && GameManager.instance)
        {
            GameManager.instance.IncreaseEnemyTanks(this);
        }

        audioSource = GetComponent<AudioSource>();
        if (audioSource && SoundManager.instance)
        {
            // Engine sound follows the mute state of SoundManager's effects source.
            audioSource.mute = SoundManager.instance.soundSource.mute;
        }

        maxCountHealth = countHealth;

        // Example: 2 slots, reloadDuration 1 and needStartReloading set give the hero 1 s per slot
        // and each enemy slot a random value from 0.7 to 1.3 s; without the flag all slots start
        // at 0 and can fire at once.
        reloadingTimes = new float[countBulletsIndependent];
        for (int i = 0; i < countBulletsIndependent; i++)
        {
            if (needStartReloading)
            {
                reloadingTimes[i] = reloadDuration;
                if (!isHero) reloadingTimes[i] += UnityEngine.Random.Range(-0.3f * reloadDuration, 0.3f * reloadDuration);
            }
            else
            {
                reloadingTimes[i] = 0;
            }
        }

        rigBody = GetComponent<Rigidbody>();

        if (tankTowerObject)
        {
            angleTower = tankTowerObject.transform.eulerAngles.z - addedAngle;
            // Rest position that TowerKickBack moves away from and back to.
            startPositionTowerObject = tankTowerObject.transform.localPosition;
        }
    }

    /// <summary>
    /// Animation and engine sound reflect whether the tank is awake and has a non-zero move vector.
    /// </summary>
    protected void UpdateTankPosition()
    {
        if (animator)
        {
            if (!isSleepMove && moveVec != Vector3.zero)
            {
                animator.speed = animSpeedCorrector;
                animator.SetBool("Walking", true);
                if (audioSource)
                {
                    if (!audioSource.isPlaying)
                    {
                        audioSource.Play();
                    }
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

        // A pause holds the tank in place and returns before steering, so the heading freezes too.
        if (isSleepMove)
        {
            rigBody.velocity = Vector3.zero;
            return;
        }

        // Caps the input length at maxForce keeping its direction, and the capped value replaces
        // moveVec. Example: maxForce 1 and (0.8, 0, 0.9) of length about 1.2 becomes length 1.
        if (moveVec.magnitude > maxForce)
        {
            moveVec = Vector3.MoveTowards(Vector3.zero, moveVec, maxForce);
        }

        if (rigBody)
        {
            // Velocity is the capped input times moveForce; a unit vector with moveForce 5 gives
            // speed 5.
            rigBody.velocity = moveVec * moveForce;
        }

        if (moveVec != Vector3.zero)
        {
            // Yaw from the move direction plus 90, wrapped by normalizeAngle. Example: (0, 0, 1)
            // gives 90; (1, 0, 0) gives 180, wrapped to -180.
            float vecMoveAngle = normalizeAngle(Mathf.Atan2(moveVec.x, moveVec.z) * Mathf.Rad2Deg + 90);
            // Turns at 35 times moveForce degrees per second; moveForce 5 gives 175 degrees per
            // second.
            transform.rotation = Quaternion.RotateTowards(transform.rotation,
                Quaternion.Euler(0, vecMoveAngle, 0), 35 * moveForce * Time.deltaTime);
        }
    }

    /// <summary>
    /// Sets the tower's local z angle to angleTower plus the body's world yaw, keeping x and y.
    /// </summary>
    protected void UpdateTowerRotation()
    {
        if (tankTowerObject)
        {
            tankTowerObject.transform.localEulerAngles = new Vector3(tankTowerObject.transform.localEulerAngles.x,
                tankTowerObject.transform.localEulerAngles.y, angleTower + transform.eulerAngles.y);
        }
    }


    /// <summary>
    /// Просчитывает угол направления башни для переданных координат
    /// </summary>
    /// <param name="touchPos"></param>
    public virtual void CalculateAngleTower(Vector2 touchPos, bool needShoot = false)
    {
        Vector2 tankScreenPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector2 delta = touchPos - tankScreenPos;
        // Angle of the screen offset minus 90, so a target straight above the tank on screen gives
        // 0 and one to the right gives -90.
        angleTower = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - 90;
        UpdateTowerRotation();
        // The screen position is passed on as the shot target.
        if (needShoot) Shoot(touchPos);
    }

    /// <summary>
    /// Same formula as CalculateAngleTower for a direction vector, without screen conversion and
    /// without firing.
    /// </summary>
    public void SetAngleTower(Vector2 direction)
    {
        angleTower = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
        UpdateTowerRotation();
    }

    public void Shoot(Vector2 touchPos)
    {
        if (IsAccessShoot(true))
        {
            AddBullet(touchPos);
        }
    }

    /// <summary>
    /// Finds the first slot whose timer is at zero; with needSetReloadTime it restarts that slot at
    /// reloadDuration, consuming it, otherwise it only answers. Example: timers [0.4, 0] use slot
    /// 1.
    /// </summary>
    public bool IsAccessShoot(bool needSetReloadTime)
    {
        for (int i = 0; i < countBulletsIndependent; i++)
            if (reloadingTimes[i] <= 0f)
            {
                if (needSetReloadTime) reloadingTimes[i] = reloadDuration;
                return true;
            }
        return false;
    }

    public void MoveTo(Vector2 ax)
    {
        // Maps input (x, y) to (-y, 0, x): (1, 0) becomes (0, 0, 1) and (0, 1) becomes (-1, 0, 0).
        moveVec = new Vector3(-ax.y, 0, ax.x);
    }

    protected void RefreshReloadingTimes()
    {
        // reloadingTimes stays null until StartInit sizes it.
        if (reloadingTimes != null)
            for (int i = 0; i < countBulletsIndependent; i++)
            {
                // Clamped at zero, which the <= 0 test in IsAccessShoot relies on.
                reloadingTimes[i] = Mathf.Max(reloadingTimes[i] - Time.deltaTime, 0);
            }
    }

    protected virtual void Update()
    {
        RefreshReloadingTimes();
        UpdateTowerRotation();
    }

    public virtual void TakeDamage(int damage, BaseBullet bullet)
    {
        // Once health is at or below zero, further hits are ignored, so death handling runs once
        // even if more hits arrive before the object is destroyed.
        if (countHealth <= 0)
        {
            return;
        }

        countHealth -= damage;

        if (isHero)
        {
            if (GameManager.instance)
            {
                // Hero health is reported as a percentage; 2 of 3 gives about 66.7.
                GameManager.instance.RefreshHealthBar((float)countHealth / (float)maxCountHealth * 100f);
            }
        }

        if (healthBar != null)
        {
            // The bar's x scale is 0.7 at full health; 2 of 3 gives about 0.47.
            healthBar.localScale = new Vector3((float)countHealth / (float)maxCountHealth * 0.7f, healthBar.localScale.y,
                healthBar.localScale.z);
        }

        
        if (countHealth <= 0f)
        {
            if (isHero)
            {
                if (GameManager.instance)
                {
                    GameManager.instance.StartShowGameOver();
                }
            }
            else
            {
                if (GameManager.instance)
                {
                    GameManager.instance.DecreaseEnemyTanks(this);
                }
                
            }

            if (GameManager.instance)
            {
                GameManager.instance.AddStickmanRagdoll(transform.position);
            }

            if (GameManager.instance)
            {
                // The death effect uses the tank's x and z but the prefab's own height and
                // rotation, and is removed after 2 seconds.
                GameObject effect = Instantiate(GameManager.instance.prefabEffectDead, transform.position,
                    GameManager.instance.prefabEffectDead.transform.rotation);
                effect.transform.position = new Vector3(effect.transform.position.x,
                    GameManager.instance.prefabEffectDead.transform.position.y, effect.transform.position.z);
                Destroy(effect, 2f);
                if (SoundManager.instance)
                {
                    SoundManager.instance.Explosion();
                }
                
            }

            Destroy(gameObject);
        }
        else
        {
            // The hit sound plays only while the tank survives and sound is enabled.
            if (OthersManager.instance && OthersManager.instance.info.isSound == true && SoundManager.instance)
            {
                SoundManager.instance.PlaySound(hitSound, 0.6f);
            }
        }
    }

    /// <summary>
    /// Wraps into -180 up to but not including 180: 270 becomes -90 and -190 becomes 170.
    /// </summary>
    protected float normalizeAngle(float value)
    {
        while (value < -180.0f) value += 360.0f;
        while (value >= 180.0f) value -= 360.0f;
        return value;
    }

    /// <summary>
    /// Spawns one bullet per child of the spawner at that child's pose, sets its layer by hero or
    /// enemy, and sends it toward the given position.
    /// </summary>
    public virtual void AddBullet(Vector3 position)
    {
        for (int i = 0; i < spawnerBulletTransform.childCount; i++)
        {
            Transform child = spawnerBulletTransform.GetChild(i);
            BaseBullet bullet = Instantiate(bulletPrefab, child.position, child.rotation);
            bullet.SetLayer(isHero);
            bullet.Shoot(position);

            // The empty catch lets a child without a particle system still fire.
            try
            {
                child.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch
            {
            }
        }

        PlayShotAnimation();
    }

    /// <summary>
    /// Explosion damage goes through TakeDamage with no bullet.
    /// </summary>
    public void ExplosionDamage(int damage)
    {
        TakeDamage(damage, null);
    }

    public void PlayShotAnimation()
    {
        TowerKickBack();

        if (OthersManager.instance && OthersManager.instance.info.isSound == true && SoundManager.instance)
        {
            SoundManager.instance.PlaySound(shootSound, shootVolume);
        }
    }

    /// <summary>
    /// анимация выстрела башни - отдача назад и возврат
    /// </summary>
    public void TowerKickBack()
    {
        float angle = (tankTowerObject.transform.localEulerAngles.z + startAngleTowerObject) * Mathf.Deg2Rad;
        // Kick-back offset of 0.1 along (sin, -cos) of the angle; an angle of 0 gives (0, -0.1,
        // 0).
        Vector3 returnPos = new Vector3(Mathf.Sin(angle) * 0.1f, -Mathf.Cos(angle) * 0.1f, 0);
        // Each phase lasts about 0.07 seconds, starting from the rest position.
        StartCoroutine(TowerKickBack(startPositionTowerObject, startPositionTowerObject + returnPos, 0.07f));
    }

    /// <summary>
    /// Moves the tower out, then back; t advances by deltaTime divided by time each frame, so each
    /// phase takes about time seconds.
    /// </summary>
    private IEnumerator TowerKickBack(Vector3 pos1, Vector3 pos2, float time)
    {
        float t = 0f;

        while (t < 1f)
        {
            tankTowerObject.transform.localPosition = Vector3.Lerp(pos1, pos2, t);

            yield return null;
            t += Time.deltaTime / time;
        }

        t = 0f;
        while (t < 1f)
        {
            tankTowerObject.transform.localPosition = Vector3.Lerp(pos2, pos1, t);

            yield return null;
            t += Time.deltaTime / time;
        }
    }
}
