/*
 * Drives whole levels through a test host and checks what the scene holds afterwards. Each test
 * begins with Host.Reset, starts a level (optionally placing enemies, walls or props in a setup
 * callback before play), and feeds input through sticks, buttons, touches, axes or direct tank
 * calls. It then advances simulated time with RunFrames or RunSeconds and asserts on spawned
 * clones, positions, health and UI text. Many asserts are timing windows, so they depend on the
 * exact step durations passed to the engine host.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Playing a level: controls, weapons, enemies, damage.
public class LevelTests
{
    /// <summary>
    /// Screen point used as the stick origin for presses, drags and releases; offsets of 50 or 80
    /// pixels from it deflect the stick.
    /// </summary>
    static readonly Vector2 Center = new Vector2(200, 200);

    /// <summary>
    /// Returns the Rigidbody velocities of every scene object named after the prefab plus
    /// "(Clone)", so only instantiated copies count; every match must carry a Rigidbody. The array
    /// length doubles as the count of live shots.
    /// </summary>
    static Vector3[] Flying(string name = "Bullet")
    {
        return EngineHost.Objects.Where(g => g.name == name + "(Clone)").Select(g => g.GetComponent<Rigidbody>().velocity).ToArray();
    }

    /// <summary>The tower points that way: its spawner's right, along which bullets leave.</summary>
    static void AimsAt(Vector3 direction, BaseTank tank)
    {
        Vector3 d = tank.spawnerBulletTransform.right;
        // Both vectors are flattened onto the XZ plane, so any height difference between the tower
        // and its target is ignored; a dot product above 0.99 allows about 8 degrees of error
        // (acos 0.99 ≈ 8.1°). A zero-length direction normalizes to zero and always fails.
        Assert.True(Vector3.Dot(new Vector3(d.x, 0, d.z).normalized, new Vector3(direction.x, 0, direction.z).normalized) > 0.99f);
    }

    // Screen up from the hero is world -x (the camera looks down from +x).
    static bool AllUp(Vector3[] v) { return v.Length > 0 && v.All(x => x.x < -5f && Mathf.Abs(x.z) < 1f); }

    [Fact]
    public void SticksMoveTheHeroAimAndFireAndTheCameraFollowsWithinItsBounds()
    {
        Host.Reset();
        HeroTank hero = Host.PlayLevel();
        var move = Host.Stick(typeof(MoveJoystick));
        var attack = Host.Stick(typeof(AttackJoystick));
        EngineHost.RunFrames(1);

        // Holding the stick 50 px to the right is expected to move the hero 4 to 5.5 units along
        // +z in one second, so screen right maps to world +z. The camera may trail up to 1.5 units
        // behind the hero.
        Host.Press(move, Center + new Vector2(50, 0));
        EngineHost.RunSeconds(1);
        Assert.InRange(hero.transform.position.z, 4f, 5.5f);
        Assert.InRange(Camera.main.transform.position.z, hero.transform.position.z - 1.5f, hero.transform.position.z);
        // After three more seconds the hero is past z = 18 but the camera stays at 15 (the third
        // argument rounds to one decimal), which shows the camera's upper bound.
        EngineHost.RunSeconds(3);
        Assert.True(hero.transform.position.z > 18f);
        Assert.Equal(15f, Camera.main.transform.position.z, 1);
        Host.Release(move, Center);
        // Two frames are allowed for the hero to stop; the position must then stay exactly equal
        // for five more frames.
        EngineHost.RunFrames(2);
        Vector3 stopped = hero.transform.position;
        EngineHost.RunFrames(5);
        Assert.Equal(stopped, hero.transform.position);

        // Dragging the attack stick up and releasing it at the dragged point only aims: no shot
        // exists, and the tower faces world -x (screen up).
        Host.Press(attack, Center);
        Host.Drag(attack, Center + new Vector2(0, 50));
        Host.Release(attack, Center + new Vector2(0, 50));
        EngineHost.RunFrames(1);
        Assert.Empty(Flying());
        AimsAt(new Vector3(-1, 0, 0), hero);

        // Pressing and releasing at the stick's center without a drag fires along the last aim,
        // and two bullets are expected.
        Host.Press(attack, Center);
        Host.Release(attack, Center);
        EngineHost.RunFrames(1);
        Assert.Equal(2, Flying().Length);
        Assert.True(AllUp(Flying()));
    }

    [Fact]
    public void OnDesktopTheAxesMoveTheHeroThroughMoveJoystick()
    {
        Host.Reset();
        // The platform is switched to a desktop player so the move stick reads the Horizontal
        // axis. An axis value of 1 must give the same one-second travel window as the 50 px stick
        // press.
        EngineHost.SetPlatform(RuntimePlatform.WindowsPlayer);
        HeroTank hero = Host.PlayLevel();
        Host.Stick(typeof(MoveJoystick));
        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.RunSeconds(1);
        Assert.InRange(hero.transform.position.z, 4f, 5.5f);
    }

    [Theory]
    [InlineData("AttackJoystickNew")]
    [InlineData("AttackJoystickAutoShoot")]
    [InlineData("AttackButton")]
    [InlineData("AimAttack")]
    [InlineData("Joystick")]
    public void EachAttackControlFiresWhereItAims(string control)
    {
        Host.Reset();
        // Only for AimAttack, an enemy is placed at x = -8, in the screen-up direction (world -x),
        // so the aim control has a target to turn toward.
        HeroTank hero = Host.PlayLevel(() => { if (control == "AimAttack") Host.LevelEnemy(typeof(EnemyTank1), new Vector3(-8, 0, 0)); });
        // A screen point 200 px above the hero's projected position; a shot toward it should
        // travel along world -x.
        Vector2 up = (Vector2)Host.OnScreen(hero.transform.position) + new Vector2(0, 200);
        Transform canvas = Host.Go("Canvas").transform;
        if (control == "AttackJoystickNew" || control == "AttackJoystickAutoShoot")
        {
            // The stick type is looked up by name in the assembly that defines HeroTank, so each
            // InlineData string must match a type name there.
            var stick = Host.Stick(typeof(HeroTank).Assembly.GetType(control));
            EngineHost.RunFrames(1);
            Host.Press(stick, Center + new Vector2(0, 50));
            Host.Drag(stick, Center + new Vector2(0, 50));
            // While the stick is held, AttackJoystickNew is expected to have fired nothing after
            // 0.1 s. AttackJoystickAutoShoot is expected to have fired two bullets after 0.55 s.
            EngineHost.RunSeconds(control == "AttackJoystickNew" ? 0.1f : 0.55f);
            Assert.Equal(control == "AttackJoystickNew" ? 0 : 2, Flying().Length);
            Host.Release(stick, Center + new Vector2(0, 50));
        }
        else if (control == "Joystick")
        {
            // The plain Joystick is assembled by hand: a 1920×1080 parent rect and a 200×200
            // background centered on Center, plus a center image.
            var stick = Host.Go("Joystick", canvas).AddComponent<Joystick>();
            (stick.parentCanvas = canvas.gameObject.AddComponent<RectTransform>()).sizeDelta = new Vector2(1920, 1080);
            stick.bkgJoystick = Host.Go("Bkg", canvas).AddComponent<Image>();
            stick.bkgJoystick.rectTransform.anchoredPosition = Center;
            stick.bkgJoystick.rectTransform.sizeDelta = new Vector2(200, 200);
            stick.centerJoystick = Host.Go("Center", canvas).AddComponent<Image>();
            EngineHost.RunFrames(1);
            // Two fingers are active in one frame: finger 0 holds the stick 80 px to the right
            // while finger 1 begins at the up point to fire. On the next frame only finger 0
            // remains, and half a second of driving must carry the hero past z = 1.5.
            var drive = new Touch { fingerId = 0, position = Center + new Vector2(80, 0), phase = TouchPhase.Moved };
            EngineHost.SetTouches(drive, new Touch { fingerId = 1, position = up, phase = TouchPhase.Began });
            EngineHost.RunFrames(1);
            EngineHost.SetTouches(drive);
            EngineHost.RunSeconds(0.5f);
            Assert.True(hero.transform.position.z > 1.5f);
        }
        else
        {
            var button = Host.Stick(typeof(AttackButton), canvas);
            var aim = (AimAttack)Host.Stick(typeof(AimAttack), canvas);
            // The mask has only the bit for the "Enemy" layer set, which restricts what AimAttack
            // can target.
            aim.maskEnemyTanksLayer = 1 << LayerMask.NameToLayer("Enemy");
            // The tower is first turned toward screen right. For AimAttack, the check two frames
            // later that it faces -x then shows that the control re-aimed it at the enemy.
            hero.SetAngleTower(new Vector2(1, 0));
            EngineHost.RunFrames(2);
            if (control == "AimAttack") AimsAt(new Vector3(-1, 0, 0), hero);
            // AimAttack is pressed at a fixed point far from the hero, while the button is pressed
            // at the up point. Both must still send the shot screen-up.
            Host.Press(control == "AimAttack" ? aim : button, control == "AimAttack" ? new Vector2(1500, 900) : up);
        }
        // All five controls end with the same check: at least one shot exists and every shot
        // travels along world -x.
        EngineHost.RunFrames(1);
        Assert.True(AllUp(Flying()));
    }

    [Theory]
    [InlineData(HeroTank.TypeBullets.OneBounce, "Bullet", 2, 1f)]
    [InlineData(HeroTank.TypeBullets.Triple, "Triple", 4, 1f)]
    [InlineData(HeroTank.TypeBullets.Curve, "Curve", 1, 1.4f)]
    [InlineData(HeroTank.TypeBullets.FireBall, "FireBall", 1, 1.4f)]
    [InlineData(HeroTank.TypeBullets.Power, "Power", 1, 1f)]
    [InlineData(HeroTank.TypeBullets.MachineGun, "MachineGun", 1, 1f)]
    [InlineData(HeroTank.TypeBullets.Frisbee, "Frisbee", 1, 1f)]
    public void EachWeaponFiresItsBulletAndReloads(HeroTank.TypeBullets weapon, string bullet, int perShot, float reload)
    {
        Host.Reset();
        HeroTank hero = Host.PlayLevel(null, weapon);
        Vector2 up = (Vector2)Host.OnScreen(hero.transform.position) + new Vector2(0, 200);

        // Two fire calls in the same frame must produce only one volley of perShot bullets,
        // because the second call falls inside the reload. The BaseBullet count also confirms that
        // no other clone kinds were spawned.
        hero.CalculateAngleTower(up, true);
        hero.CalculateAngleTower(up, true);
        Assert.Equal(perShot, Host.Count(bullet));
        Assert.Equal(perShot, EngineHost.Objects.Count(g => g.GetComponent<BaseBullet>() && g.name.EndsWith("(Clone)")));
        // The reload boundary is bracketed within ±0.05 s. With a reload of 1 the tank must still
        // be blocked at 0.95 s and ready at 1.05 s; with 1.4 the checks fall at 1.35 s and 1.45 s.
        EngineHost.RunSeconds(reload - 0.05f);
        Assert.False(hero.IsAccessShoot(false));
        EngineHost.RunSeconds(0.1f);
        Assert.True(hero.IsAccessShoot(false));
    }

    [Fact]
    public void AShotKicksTheTowerBackAndItReturnsToItsPlace()
    {
        Host.Reset();
        // The tower's rest position is set to (0, 0.3, 0) before the level starts, giving a known
        // reference point for measuring recoil.
        HeroTank hero = Host.PlayLevel(() => UnityEngine.Object.FindObjectOfType<HeroTank>().tankTowerObject.transform.localPosition = new Vector3(0, 0.3f, 0));
        Transform tower = hero.tankTowerObject.transform;
        hero.CalculateAngleTower((Vector2)Host.OnScreen(hero.transform.position) + new Vector2(0, 200), true);
        EngineHost.RunFrames(2);
        // Two frames after the shot the tower must be displaced by 0.03 to 0.1 units. After
        // another half second it must be back within 0.02 units of rest.
        Assert.InRange(Vector3.Distance(new Vector3(0, 0.3f, 0), tower.localPosition), 0.03f, 0.1f);
        EngineHost.RunSeconds(0.5f);
        Assert.InRange(Vector3.Distance(new Vector3(0, 0.3f, 0), tower.localPosition), 0, 0.02f);
    }

    [Fact]
    public void BouncingBulletBouncesOnceAndIsGoneAtTheSecondWall()
    {
        Host.Reset();
        HeroTank hero = Host.PlayLevel(() =>
        {
            // Two walls at x = -4 and x = 4, each 20 units deep along z, sit across the shot's
            // path on either side of the hero.
            foreach (float x in new[] { -4f, 4f }) Host.Go("Wall", tag: "Wall", at: new Vector3(x, 0, 0)).AddComponent<BoxCollider>().size = new Vector3(1, 2, 20);
        });
        hero.CalculateAngleTower((Vector2)Host.OnScreen(hero.transform.position) + new Vector2(0, 200), true);
        EngineHost.RunSeconds(0.6f);
        // A shot fired up (-x) hits the wall at -4 and must be flying toward +x faster than 5
        // within 0.6 s.
        Assert.True(Flying().All(v => v.x > 5f));
        EngineHost.RunSeconds(1.0f);
        // One second later both bullets are expected to have zero velocity after reaching the
        // second wall. Within another 0.4 s they must be gone.
        Assert.Equal(2, Flying().Count(v => v == Vector3.zero));
        EngineHost.RunSeconds(0.4f);
        Assert.Empty(Flying());
    }

    [Fact]
    public void CurveExplodesWhereItLandsAndFrisbeeBurstsIntoBullets()
    {
        Host.Reset();
        HeroTank hero = Host.PlayLevel(null, HeroTank.TypeBullets.Curve);
        Vector2 up = (Vector2)Host.OnScreen(hero.transform.position) + new Vector2(0, 200);
        hero.CalculateAngleTower(up, true);
        EngineHost.RunSeconds(2);
        // Exactly one curve explosion must exist two seconds after the shot, landing between x =
        // -15 and -3, and the hero's health must remain 3.
        GameObject boom = EngineHost.Objects.Single(g => g.name == "ExplosionCurve(Clone)");
        Assert.InRange(boom.transform.position.x, -15f, -3f);
        Assert.Equal(3, hero.countHealth);

        hero.typeBullet = HeroTank.TypeBullets.Frisbee;
        hero.CalculateAngleTower(up, true);
        // The frisbee must still exist at 2.9 s and be gone by 3.1 s, leaving four active parts.
        EngineHost.RunSeconds(2.9f);
        Assert.Equal(1, Host.Count("Frisbee"));
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(0, Host.Count("Frisbee"));
        Vector3[] parts = EngineHost.Objects.Where(g => g.name == "FrisbeePart" && g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>().velocity.normalized).ToArray();
        Assert.Equal(4, parts.Length);
        // Rounding each normalized direction's x and z to integers maps, for example, (0.71, 0.71)
        // to (1, 1). Four distinct pairs mean no two parts share a direction.
        Assert.Equal(4, parts.Select(v => (Math.Round(v.x), Math.Round(v.z))).Distinct().Count());
    }

    [Theory]
    [InlineData(typeof(EnemyTank), true)]
    [InlineData(typeof(EnemyTank1), true)]
    [InlineData(typeof(EnemyTank2), false)]
    [InlineData(typeof(EnemyTank3), false)]
    [InlineData(typeof(EnemyHiding), false)]
    [InlineData(typeof(Turel), false)]
    [InlineData(typeof(Dron), false)]
    [InlineData(typeof(Boss), true)]
    public void EnemiesMoveTurnTheirTowerToTheHeroAndHitIt(Type type, bool moves)
    {
        Host.Reset();
        BaseTank enemy = null;
        HeroTank hero = Host.PlayLevel(() =>
        {
            // Every enemy starts 8 units along +z. Only the types marked as moving get a moveForce
            // of 2.
            enemy = Host.LevelEnemy(type, new Vector3(0, 0, 8), 3);
            if (moves) enemy.moveForce = 2;
        });
        // Hero health is raised to 30 so the hero survives three seconds of fire and any damage
        // shows as a value below 30.
        hero.countHealth = 30;
        Vector3 start = enemy.transform.position;
        EngineHost.RunSeconds(3);
        AimsAt(hero.transform.position - enemy.transform.position, enemy);
        Assert.True(hero.countHealth < 30);
        // The enemy's position must change exactly when the type is marked as moving, and stay put
        // otherwise.
        Assert.Equal(moves, enemy.transform.position != start);
    }

    [Fact]
    public void EnemyFiresOnlyWithTheHeroInSightAndReloaded()
    {
        Host.Reset();
        GameObject wall = null;
        Host.PlayLevel(() =>
        {
            Host.LevelEnemy(typeof(EnemyTank1), new Vector3(0, 0, 14));
            // The wall at z = 6 sits on the line between the enemy at z = 14 and the hero.
            wall = Host.Go("Wall", tag: "Wall", at: new Vector3(0, 0, 6)).Box<BoxCollider>(2).gameObject;
        });
        EngineHost.RunSeconds(1);
        Assert.Equal(0, Host.Count("Bullet"));
        UnityEngine.Object.Destroy(wall);
        // Object.Destroy takes effect at the end of the frame, so two frames are run before
        // checking that the enemy fired once sight was clear.
        EngineHost.RunFrames(2);
        Assert.Equal(1, Host.Count("Bullet"));
        // The second bullet must not appear by 0.9 s but must appear by 1.1 s, which brackets the
        // enemy's reload.
        EngineHost.RunSeconds(0.9f);
        Assert.Equal(1, Host.Count("Bullet"));
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(2, Host.Count("Bullet"));
    }

    [Theory]
    [InlineData(typeof(EnemyTank))]
    [InlineData(typeof(EnemyTank1))]
    public void EnemyFiresWhenAWallHidesOnlyOneOfTheHerosCheckPoints(Type type)
    {
        Host.Reset();
        Host.PlayLevel(() =>
        {
            HeroTank hero = UnityEngine.Object.FindObjectOfType<HeroTank>();
            // The hero gets a second sight point 3 units along x. The wall at x = 1.7 stands
            // between the enemy and only one of the two points.
            hero.checkHit1 = Host.Go("CheckHit1", hero, at: new Vector3(3, 0, 0)).transform;
            Host.LevelEnemy(type, new Vector3(0, 0, 14));
            Host.Go("Wall", tag: "Wall", at: new Vector3(1.7f, 0, 6)).Box<BoxCollider>();
        });
        EngineHost.RunSeconds(1);
        Assert.True(Host.Count("Bullet") > 0);
    }

    [Fact]
    public void BulletsDamageTanksAndHealthBarsAndADeadTankLeavesEffectAndRagdoll()
    {
        Host.Reset();
        BaseTank target = null;
        Transform bar = null;
        HeroTank hero = Host.PlayLevel(() =>
        {
            target = Host.LevelEnemy(typeof(EnemyTank1), new Vector3(0, 0, 8), 4, true);
            bar = Host.Go("HealthBar", target).transform;
            // The target's healthBar field is pointed at a fresh child transform so the test can
            // read its scale after a hit.
            target.Set("healthBar", bar);
            Host.LevelEnemy(typeof(EnemyTank1), new Vector3(-8, 0, 0), 3);
        });
        Vector2 right = Host.OnScreen(target.transform.position);
        // The menu's enemy counter must show both placed enemies.
        Assert.Equal("2", Host.Menu.countEnemies.text);

        hero.CalculateAngleTower(right, true);
        EngineHost.RunSeconds(2f);
        Assert.Equal(2, target.countHealth);
        Assert.Equal(0.35f, bar.localScale.x, 3);
        Assert.Equal(2, hero.countHealth);
        // The hero drops to 2 health, and its bar's x position must be 100/3 (about 33.3), checked
        // to one decimal.
        Assert.Equal(100f / 3f, Host.Menu.healthRectTransform.localPosition.x, 1);

        hero.CalculateAngleTower(right, true);
        EngineHost.RunSeconds(1.5f);
        // A destroyed Unity object converts to false, so this checks that the second hit killed
        // the target.
        Assert.False(target);
        Assert.Equal("1", Host.Menu.countEnemies.text);
        Assert.Equal(1, Host.Count("Dead"));
        // The ragdoll must appear one unit above the target's ground position at (0, 0, 8).
        Assert.Equal(new Vector3(0, 1, 8), UnityEngine.Object.FindObjectOfType<StickmanRagdoll>().transform.position);
    }

    [Fact]
    public void ExplosionDamagesItsListenersAfterItsDelay()
    {
        Host.Reset();
        BaseTank enemy = null;
        Barrel barrel = null;
        TileDestroy tile = null;
        Host.PlayLevel(() =>
        {
            enemy = Host.LevelEnemy(typeof(EnemyTank1), new Vector3(10, 0, 1), 3, true);
            // The barrel sits 1.2 units from the blast center along z, and the tile 1.2 units away
            // along x. The enemy is 1 unit away, so all three are inside the blast.
            barrel = Host.Go("Barrel", tag: "Barrel", at: new Vector3(10, 0, -1.2f)).Box<Barrel>();
            barrel.explosionPrefab = Host.ExplosionAsset("BarrelExplosion").gameObject;
            tile = Host.Go("TileDestroy", Host.Go("TileElement").transform, at: new Vector3(8.8f, 0, 0)).Box<TileDestroy>();
        });
        Explosion blast = Host.ExplosionAsset("Blast", 2, 3f);
        blast.delay = 0.3f;
        UnityEngine.Object.Instantiate(blast.gameObject, new Vector3(10, 0, 0), Quaternion.identity);

        // At 0.25 s, before the 0.3 s delay, nothing may be damaged. At 0.35 s the enemy must have
        // dropped from 3 to 1 health, and the barrel, the tile and its parent must all be
        // destroyed.
        EngineHost.RunSeconds(0.25f);
        Assert.True(enemy && barrel && tile);
        Assert.Equal(3, enemy.countHealth);
        EngineHost.RunSeconds(0.1f);
        Assert.Equal(1, enemy.countHealth);
        Assert.False(barrel || tile || EngineHost.Find("TileElement"));
        Assert.Equal(1, Host.Count("BarrelExplosion"));
        Assert.Equal(1, Host.Count("ExplodeBox"));
    }

    [Fact]
    public void BulletsBreakBarrelsAndTilesMinesBlowUnderTanksAndDestroyColliderRemovesWhatEnters()
    {
        Host.Reset();
        HeroTank hero = Host.PlayLevel(() =>
        {
            Host.Go("Barrel", tag: "Barrel", at: new Vector3(-6, 0, 0)).Box<Barrel>().explosionPrefab = Host.Asset("BarrelExplosion");
            Host.Go("TileDestroy", Host.Go("TileElement").transform, at: new Vector3(0, 0, 6)).Box<TileDestroy>(1.5f);
            Host.Go("Mine", at: new Vector3(0, 0, -3)).Box<Mine>().explosionPrefab = Host.Asset("MineExplosion");
            Host.Go("DestroyCollider", at: new Vector3(6, 0, 0)).Box<DestroyCollider>(1, true);
        });
        // A reload of zero lets three shots leave in one frame: up toward the barrel, right toward
        // the tile, and down toward the DestroyCollider.
        hero.reloadDuration = 0;
        Vector2 at = Host.OnScreen(hero.transform.position);
        foreach (Vector2 d in new[] { new Vector2(0, 200), new Vector2(200, 0), new Vector2(0, -200) }) hero.CalculateAngleTower(at + d, true);
        EngineHost.RunSeconds(1.5f);
        Assert.Null(EngineHost.Find("Barrel"));
        Assert.True(Host.Count("BarrelExplosion") > 0);
        Assert.Null(EngineHost.Find("TileElement"));
        // Only two bullets may remain, both travelling toward -z.
        Assert.True(Flying().Length == 2 && Flying().All(v => v.z < -5f));

        // Moving screen left carries the hero toward -z, onto the mine at z = -3, which must blow
        // up once within half a second.
        hero.MoveTo(new Vector2(-1, 0));
        EngineHost.RunSeconds(0.5f);
        Assert.Null(EngineHost.Find("Mine"));
        Assert.Equal(1, Host.Count("MineExplosion"));
    }
}
