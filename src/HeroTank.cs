/*
 * Runs the player tank. In Awake it registers itself as GameManager.hero, and the enemies,
 * tutorials and teleports use that reference. Keyboard and mouse input are read only when touch
 * control is off and no GameManager instance exists. AddBullet picks the projectile by typeBullet.
 * Most types alternate between two child spawners and play that spawner's particles and the shot
 * animation. Curve and FireBall first turn the screen position into a ground point limited to a
 * distance band. Damage can be switched off for good through NoTakingDamage.
 */
using UnityEngine;

public class HeroTank : BaseTank
{
    public enum TypeBullets { OneBounce, Triple, Curve, FireBall, Power, MachineGun, Frisbee }

    public TypeBullets typeBullet;

    public BaseBullet bulletPrefabTriple;
    public BaseBullet bulletPrefabCurve;
    public BaseBullet bulletPrefabFireBall;
    public BaseBullet bulletPrefabPower;
    public BaseBullet bulletPrefabMachineGun;
    public BaseBullet bulletPrefabFrisbee;

    /// <summary>
    /// Target points that EnemyTank raycasts toward when it tests line of sight.
    /// </summary>
    public Transform checkHit1;
    public Transform checkHit2;
    public Transform transformAim1;
    public Transform transformAim2;

    /// <summary>
    /// Flips on every alternating shot. When it is true and a second spawner exists, child 1 fires;
    /// otherwise child 0 fires. The first shot comes from child 1.
    /// </summary>
    private bool LeftGunNow = true;

    /// <summary>
    /// Upper limit, in world units, on how far a Curve or FireBall target may be from the tank.
    /// </summary>
    [SerializeField] private float maxCurveDistance = 15;

    /// <summary>
    /// Once set, nothing in this class clears it.
    /// </summary>
    private bool noTakingDamage;

    void Awake()
    {
        GameManager.hero = this;
    }

    void Start()
    {
        StartInit();

        if (typeBullet == TypeBullets.Curve || typeBullet == TypeBullets.FireBall)
        {
            // For example, a reload of 1.0 s becomes 1.4 s for these slower weapons.
            reloadDuration *= 1.4f;
        }

        if (LevelProgressManager.instance && LevelProgressManager.instance.isDoubleHealth)
        {
            // Both values are doubled so the tank starts at full health: 3 out of 3 becomes 6 out
            // of 6.
            maxCountHealth *= 2;
            countHealth *= 2;
        }
    }

    protected virtual void FixedUpdate()
    {
        // The vertical axis drives negative x and the horizontal axis drives z.
        if (!OthersManager.IsTouchControl() && !GameManager.instance)moveVec = new Vector3(-Input.GetAxis("Vertical"), 0.0f, Input.GetAxis("Horizontal"));

        UpdateTankPosition();
    }

    void Update()
    {
        if (!OthersManager.IsTouchControl() && !GameManager.instance && Input.GetMouseButtonDown(0)) CalculateAngleTower(Input.mousePosition, true);

        base.Update();
    }

    public override void AddBullet(Vector3 position)
    {
        if (typeBullet == TypeBullets.OneBounce)
        {
            base.AddBullet(position);
        }
        else if (typeBullet == TypeBullets.Triple)
        {
            float angleVariance = 5f;

            Vector3 rotation = spawnerBulletTransform.eulerAngles;

            // Each child spawner i fires two bullets at a yaw offset of angleVariance * (i - 1 +
            // j). With two children and angleVariance 5 the offsets are +5 and 0 from child 0,
            // then 0 and -5 from child 1.
            for (int i = 0; i < spawnerBulletTransform.childCount; i++)
            {
                Transform childSpawnerBulletTransform = spawnerBulletTransform.GetChild(0);
                for (int j = 0; j < 2; j++)
                {
                    childSpawnerBulletTransform = spawnerBulletTransform.GetChild(i);
                    Quaternion newRotation = Quaternion.Euler(rotation.x, rotation.y - angleVariance * (i - 1 + j), rotation.z);

                    BaseBullet bullet = Instantiate(bulletPrefabTriple, childSpawnerBulletTransform.position, newRotation);

                    bullet.SetLayer(isHero);
                    bullet.Shoot(position);
                }

                try
                {
                    childSpawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
                }
                catch { }
                PlayShotAnimation();
            }
        }
        else if (typeBullet == TypeBullets.Curve)
        {
            float minDistance = 3;
            // The screen point becomes a point on the ground plane.
            position = ConvertToWorldPosition(position);
            if (Vector3.Distance(transform.position, position) < minDistance)
            {
                // Targets closer than 3 units are pushed out along the same direction to exactly
                // 3. At distance 1.5, the offset is scaled by 2.
                position = (position - transform.position) * (minDistance / Vector3.Distance(transform.position, position)) + transform.position;
            }
            else
            {
                // Farther targets are pulled in to at most maxCurveDistance (15 by default).
                position = Vector3.MoveTowards(transform.position, position, maxCurveDistance);
            }

            Transform childSpawnerBulletTransform = spawnerBulletTransform.GetChild(0);
            if (spawnerBulletTransform.childCount > 1 && LeftGunNow)
            {
                childSpawnerBulletTransform = spawnerBulletTransform.GetChild(1);
            }

            LeftGunNow = !LeftGunNow;

            BaseBullet bullet = Instantiate(bulletPrefabCurve, childSpawnerBulletTransform.position, childSpawnerBulletTransform.rotation);

            bullet.SetLayer(isHero);
            bullet.Shoot(position);

            try
            {
                childSpawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch { }
            PlayShotAnimation();
        }
        else if (typeBullet == TypeBullets.FireBall)
        {
            float minDistance = 3;
            position = ConvertToWorldPosition(position);
            if (Vector3.Distance(transform.position, position) < minDistance)
            {
                position = (position - transform.position) * (minDistance / Vector3.Distance(transform.position, position)) + transform.position;
            }
            else
            {
                position = Vector3.MoveTowards(transform.position, position, maxCurveDistance);
            }

            Transform childSpawnerBulletTransform = spawnerBulletTransform.GetChild(0);
            if (spawnerBulletTransform.childCount > 1 && LeftGunNow)
            {
                childSpawnerBulletTransform = spawnerBulletTransform.GetChild(1);
            }

            LeftGunNow = !LeftGunNow;

            BaseBullet bullet = Instantiate(bulletPrefabFireBall, childSpawnerBulletTransform.position, childSpawnerBulletTransform.rotation);

            bullet.SetLayer(isHero);
            bullet.Shoot(position);

            try
            {
                childSpawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch { }
            PlayShotAnimation();
        }
        else if (typeBullet == TypeBullets.Power)
        {
            // Power, MachineGun and Frisbee pass on the screen position unchanged, with no world
            // conversion.
            Transform childSpawnerBulletTransform = spawnerBulletTransform.GetChild(0);
            if (spawnerBulletTransform.childCount > 1 && LeftGunNow)
            {
                childSpawnerBulletTransform = spawnerBulletTransform.GetChild(1);
            }
            LeftGunNow = !LeftGunNow;

            BaseBullet bullet = Instantiate(bulletPrefabPower, childSpawnerBulletTransform.position, childSpawnerBulletTransform.rotation);

            bullet.SetLayer(isHero);
            bullet.Shoot(position);

            try
            {
                childSpawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch { }
            PlayShotAnimation();
        }
        else if (typeBullet == TypeBullets.MachineGun)
        {
            Transform childSpawnerBulletTransform = spawnerBulletTransform.GetChild(0);
            if (spawnerBulletTransform.childCount > 1 && LeftGunNow)
            {
                childSpawnerBulletTransform = spawnerBulletTransform.GetChild(1);
            }
            LeftGunNow = !LeftGunNow;

            BaseBullet bullet = Instantiate(bulletPrefabMachineGun, childSpawnerBulletTransform.position, childSpawnerBulletTransform.rotation);

            bullet.SetLayer(isHero);
            bullet.Shoot(position);

            try
            {
                childSpawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch { }
            PlayShotAnimation();
        }
        else if (typeBullet == TypeBullets.Frisbee)
        {
            Transform childSpawnerBulletTransform = spawnerBulletTransform.GetChild(0);
            if (spawnerBulletTransform.childCount > 1 && LeftGunNow)
            {
                childSpawnerBulletTransform = spawnerBulletTransform.GetChild(1);
            }
            LeftGunNow = !LeftGunNow;

            BaseBullet bullet = Instantiate(bulletPrefabFrisbee, childSpawnerBulletTransform.position, childSpawnerBulletTransform.rotation);

            bullet.SetLayer(isHero);
            bullet.Shoot(position);

            try
            {
                childSpawnerBulletTransform.GetComponentInChildren<ParticleSystem>().Play();
            }
            catch { }
            PlayShotAnimation();
        }
    }

    public Vector3 ConvertToWorldPosition(Vector2 screenPosition)
    {
        // Returns the point where the camera ray through the screen point meets the horizontal
        // plane y = 0. A Vector3 argument is narrowed to its x and y.
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        var plane = new Plane(new Vector3(0, 1, 0), Vector3.zero);
        float rayDistance;
        plane.Raycast(ray, out rayDistance);
        return ray.GetPoint(rayDistance);
    }

    public void Disabled()
    {
        isSleepMove = true;
    }

    public void NoTakingDamage()
    {
        noTakingDamage = true;
    }

    public override void TakeDamage(int damage, BaseBullet bullet)
    {
        // Lets NoTakingDamage block all damage.
        if (noTakingDamage)return;

        base.TakeDamage(damage, bullet);
    }
}
