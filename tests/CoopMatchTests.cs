/*
 * Plays whole co-op matches and checks spawners, enemies, heals, weapons, resurrection circles,
 * the bot and the win. Host.Match builds the arenas, joins from the Joining panel and returns the
 * local tank. The tests then advance the engine with EngineHost frames and seconds. Each test
 * calls Host.Reset before Match, so the engine, save folder and static flags start fresh.
 * Host.Partner finds the other tank by name, whether it is the remote player's or the bot. Many
 * timings are checked in pairs: one run just short of a delay and one just past it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CoopMatchTests
{
    /// <summary>
    /// Counts every object with exactly this name, active or not. Host.Count differs: it adds
    /// "(Clone)" and counts only active objects.
    /// </summary>
    static int Count(string name) { return EngineHost.Objects.Count(g => g.name == name); }
    /// <summary>
    /// The arena names its spawners Spawn1, at (-20, 0, -20) and opened first, and Spawn2, at (-20,
    /// 0, 20), which Spawn1 hands over to.
    /// </summary>
    static SpawnCoop Spawn(int n) { return EngineHost.Find("Spawn" + n).GetComponent<SpawnCoop>(); }

    /// <summary>Takes the tank down (10 damage) and returns the circle it leaves a frame later.</summary>
    static ResurrectionCoop Down(BaseTank tank)
    {
        // A co-op tank starts with 10 health, so 10 damage takes it down.
        tank.ExplosionDamage(10);
        // The circle is looked up one frame later, so a circle that is not found yet right after
        // the damage is not an error.
        EngineHost.RunFrames(1);
        // With more than one circle in the scene, this returns any one of them.
        return Object.FindObjectOfType<ResurrectionCoop>();
    }

    [Fact]
    public void MatchHandsTheTanksToThePlayersOpensTheFirstSpawnAndLoadsMenuInGame()
    {
        Host.Reset();
        // Tank1 is the local player's tank and Tank2 is the partner's. Only the local tank is
        // owned by this view and shows its shining, and the partner's mesh gets the other player's
        // texture.
        HeroCoop hero = Host.Match(partner: true), partner = Host.Partner();
        Assert.Equal("Tank1", hero.name);
        Assert.True(hero.view.isMine && !partner.view.isMine);
        Assert.True(hero.shining.activeSelf && !partner.shining.activeSelf);
        Assert.NotNull(partner.Get<SkinnedMeshRenderer>("meshRenderer").material.mainTexture);
        Assert.Same(hero.gameObject, Camera.main.GetComponent<FollowCamera>().target);
        Assert.True(Host.Menu.panelCoop.activeSelf);
        // A time scale of 1 shows that joining left the game running.
        Assert.Equal(1, Time.timeScale);
        // Only the first spawner starts with its shield off.
        Assert.False(Spawn(1).Get<GameObject>("shieldObject").activeSelf);
        Assert.True(Spawn(2).Get<GameObject>("shieldObject").activeSelf);

        EngineHost.RunSeconds(1.1f);
        GameObject enemy = EngineHost.Find("EnemyB(Clone)");
        // The spawn point is 3 ahead of Spawn1: (-20, 0, -20) + (0, 0, 3) = (-20, 0, -17). Chances
        // 0:1 pick EnemyB.
        Assert.Equal(new Vector3(-20, 0, -17), enemy.transform.position);
        // The two spawners plus the one EnemyB make three entries in the enemies list.
        Assert.Equal(3, GameManager.instance.enemies.Count);
        enemy.GetComponent<EnemyCoop>().ExplosionDamage(1);
        Assert.Equal(2, enemy.GetComponent<EnemyCoop>().countHealth);

        // Once it sees the hero 9 ahead, its shots fly where its tower aims.
        enemy.GetComponent<EnemyCoop>().maskWithoutEnemy = 1 << LayerMask.NameToLayer("Hero");
        // The hero is moved to z -8, which is 9 ahead of the enemy at z -17.
        hero.transform.position = new Vector3(-20, 0, -8);
        EngineHost.RunSeconds(3);
        // At least one shot lands on the hero's 10 health, but the hero is still alive.
        Assert.InRange(hero.countHealth, 1, 9);
    }

    [Theory]
    [InlineData(typeof(EnemyCoop))]
    [InlineData(typeof(EnemyHidingCoop))]
    [InlineData(typeof(EnemyBossCoop))]
    [InlineData(typeof(EnemyTurelCoop))]
    [InlineData(typeof(EnemyCurveCoop))]
    public void CoopEnemiesTurnToTheOtherHeroWhenTheFirstIsGone(System.Type type)
    {
        Host.Reset();
        GameObject enemy = null;
        // The builder runs while the arena scene loads, so the enemy at (0, 0, 25) exists before
        // the match starts.
        HeroCoop hero = Host.Match(true, () => enemy = Host.CoopEnemyTank(Host.Go("Enemy", at: new Vector3(0, 0, 25)), type)), partner = Host.Partner();
        EngineHost.RunFrames(1);
        Assert.Same(hero, enemy.GetComponent<BaseEnemyTank>().Get<HeroTank>("targetHero"));
        Object.Destroy(hero.gameObject);
        // Destroy takes effect at the end of the frame, so two frames give the enemy one frame to
        // notice and pick the partner.
        EngineHost.RunFrames(2);
        Assert.Same(partner, enemy.GetComponent<BaseEnemyTank>().Get<HeroTank>("targetHero"));
    }

    [Fact]
    public void SpawnerPicksEnemiesByItsChancesWithTheirDelaysAndStopsAtItsMaximum()
    {
        Host.Reset();
        // The spawner's chances of 0:1 mean only EnemyB can come. Its maxEnemies of 2 sets the cap
        // checked below.
        Host.Match(true);
        EngineHost.RunSeconds(2.5f);
        // The first EnemyB appears within 2.5 s, and the second one within the next second.
        Assert.Equal(1, Count("EnemyB(Clone)"));
        EngineHost.RunSeconds(1);
        Assert.Equal(2, Count("EnemyB(Clone)"));
        EngineHost.RunSeconds(20);
        // Twenty more seconds add nothing, because two enemies are already alive.
        Assert.Equal(2, Count("EnemyB(Clone)"));
        Assert.Equal(0, Count("EnemyA(Clone)"));
    }

    [Fact]
    public void SpawnerTakesDamageOnlyWithItsShieldDownAndDyingDropsHealsAndOpensTheNext()
    {
        Host.Reset();
        Host.Match(true);
        // Spawn2 still has its shield, so 5 damage leaves its 2 health untouched.
        Spawn(2).ExplosionDamage(5);
        Assert.Equal(2, Spawn(2).countHealth);

        SpawnCoop first = Spawn(1);
        // 2 damage equals the spawner's full health of 2.
        first.ExplosionDamage(2);
        EngineHost.RunFrames(1);
        // Unity's overloaded bool is false for a destroyed object.
        Assert.False(first);
        // The spawner drops between one and three heals.
        Assert.InRange(Count("Healthy(Clone)"), 1, 3);
        Assert.False(Spawn(2).Get<GameObject>("shieldObject").activeSelf);
        // The enemies list now holds only Spawn2: the dead spawner was removed and nothing has
        // spawned yet.
        Assert.Equal(new BaseTank[] { Spawn(2) }, GameManager.instance.enemies);
    }

    [Fact]
    public void HealsAreCappedAtTheMissingHealth()
    {
        Host.Reset();
        HeroCoop hero = Host.Match(true);
        hero.ExplosionDamage(1);
        // The heal appears right on the hero's position, so the hero picks it up within the next
        // frames.
        PhotonNetwork.InstantiateSceneObject("Healthy", hero.transform.position, Quaternion.identity, 0, null);
        EngineHost.RunFrames(2);
        // 1 damage takes the hero from 10 to 9, and the heal stops at 10. The heal object is used
        // up either way.
        Assert.Equal(10, hero.countHealth);
        Assert.Equal(0, Count("Healthy(Clone)"));

        hero.transform.position = new Vector3(0, 0, -6);
        hero.ExplosionDamage(5);
        // The 20-wide trigger is centred on the partner at (4, 0, 0), so it reaches the hero at
        // (0, 0, -6). However much it heals, the hero's 5 health goes no higher than 10.
        Host.Go("HealingArea", Host.Partner()).Box<HealthyArea>(20, true);
        EngineHost.RunFrames(3);
        Assert.Equal(10, hero.countHealth);
    }

    [Theory]
    [InlineData(3f, 3f)]
    [InlineData(1f, 0.2f)]
    public void RemoteTankSnapsToASyncedPosition2OrMoreAwayElseSteps0Point2(float away, float moved)
    {
        Host.Reset();
        Host.Match(true);
        HeroCoop partner = Host.Partner();
        Vector3 start = partner.transform.position;
        GameObject onPartnersDevice = Host.Hidden("Tank2 on the partner's device");
        // This inactive HeroCoop, with its own PhotonView, carries the position the partner's
        // device would sync: start plus `away` along z.
        onPartnersDevice.transform.position = start + new Vector3(0, 0, away);
        PhotonView view = onPartnersDevice.AddComponent<PhotonView>();
        onPartnersDevice.AddComponent<HeroCoop>();

        // Relay sends that view's state to the partner's view. At 3 away the tank snaps the full
        // 3. At 1 away it steps only 0.2 toward it (compared to 3 decimals).
        PhotonHost.Relay(view, partner.view);
        Assert.Equal(moved, Vector3.Distance(start, partner.transform.position), 3);
    }

    [Fact]
    public void OnlyTheOwnerOfATankWithTheDefaultGunPicksUpAWeapon()
    {
        Host.Reset();
        Weapon onPartner = null, second = null;
        // The first box lies under Tank2 at (4, 0, 0). The second lies at (0, 0, -8), which only
        // the hero will visit.
        HeroCoop hero = Host.Match(true, () => { onPartner = Host.CoopWeapon(new Vector3(4, 0, 0)); second = Host.CoopWeapon(new Vector3(0, 0, -8)); });
        EngineHost.RunFrames(2);
        // The partner stands on the box, but the partner is not owned here, so the box stays.
        Assert.True(onPartner);

        hero.transform.position = new Vector3(4, 0, 0);
        EngineHost.RunFrames(2);
        Assert.False(onPartner);
        // Chances 0:1 give Power, whose reload duration in the box's list is 0.3.
        Assert.Equal(HeroTank.TypeBullets.Power, hero.typeBullet);
        Assert.Equal(0.3f, hero.reloadDuration);
        Assert.True(Host.Menu.iconBulletPower.activeSelf);

        hero.transform.position = new Vector3(0, 0, -8);
        EngineHost.RunFrames(2);
        // The hero no longer has the default gun, so the second box stays where it is.
        Assert.True(second);
    }

    [Fact]
    public void CoopHeroDamageIsDecidedByItsOwnerAndIgnoredOnceDown()
    {
        Host.Reset();
        HeroCoop hero = Host.Match(true), partner = Host.Partner();
        partner.ExplosionDamage(4);
        // Damage to the partner's tank is decided on the partner's device, so the 4 damage leaves
        // 10 here.
        Assert.Equal(10, partner.countHealth);

        hero.ExplosionDamage(10);
        Assert.False(hero.gameObject.activeSelf);
        // The hero is already down, so this damage changes nothing: health stays 0 and no second
        // circle appears.
        hero.ExplosionDamage(3);
        EngineHost.RunFrames(1);
        Assert.Equal(0, hero.countHealth);
        Assert.Single(Object.FindObjectsOfType<ResurrectionCoop>());
    }

    [Fact]
    public void PartnerStandingInTheCircleRevivesTheDownedHeroWithHalfHealth()
    {
        Host.Reset();
        HeroCoop hero = Host.Match(true), partner = Host.Partner();
        ResurrectionCoop circle = Down(hero);
        Assert.Same(hero, circle.tank);

        // (1, 0, 0) puts the partner inside the circle's 3-wide trigger.
        partner.transform.position = new Vector3(1, 0, 0);
        EngineHost.RunSeconds(4.8f);
        Assert.False(hero.gameObject.activeSelf);
        // The revive lands between 4.8 s and 5.2 s of standing in the circle.
        EngineHost.RunSeconds(0.4f);
        Assert.True(hero.gameObject.activeSelf);
        // Half of the full 10 health.
        Assert.Equal(5, hero.countHealth);
        Assert.False(circle);
    }

    [Fact]
    public void ResurrectionTimerRunningOutKillsTheHeroAndTheCoopGameOverDisconnects()
    {
        Host.Reset();
        HeroCoop hero = Host.Match(true);
        hero.ExplosionDamage(10);
        EngineHost.RunSeconds(14.8f);
        Assert.True(hero);
        // The resurrection timer runs out between 14.8 s and 15.2 s, and then the hero is
        // destroyed.
        EngineHost.RunSeconds(0.4f);
        Assert.False(hero);

        // The co-op game over panels appear within another 1.6 s, and the Photon connection is
        // closed.
        EngineHost.RunSeconds(1.6f);
        Assert.True(Host.Menu.panelGameOver.activeSelf && Host.Menu.panelGameOverCoop.activeSelf);
        Assert.Equal(ClientState.Disconnected, PhotonNetwork.connectionStateDetailed);
    }

    [Fact]
    public void SelfResSpendsASavedResurrectionAndBuyingOneHoldsTheTimerUntilThePurchase()
    {
        Host.Reset();
        HeroCoop hero = Host.Match(true);
        SaveLoad.IncreaseRes(1);
        hero.ExplosionDamage(10);
        EngineHost.RunFrames(2);
        // SelfRes spends the one saved resurrection: the hero is up again and the count drops to
        // 0.
        Object.FindObjectOfType<ResurrectionCoop>().SelfRes();
        Assert.True(hero.gameObject.activeSelf);
        Assert.Equal(0, SaveLoad.savesCollection.CountRes);

        // 5 damage is enough to down the hero again.
        hero.ExplosionDamage(5);
        EngineHost.RunFrames(2);
        ResurrectionCoop circle = Object.FindObjectOfType<ResurrectionCoop>();
        circle.SelfRes();
        // With nothing saved, SelfRes does not revive. BuyResurrection holds the timer, so 20 s
        // later the hero still exists but stays down.
        circle.BuyResurrection();
        EngineHost.RunSeconds(20);
        Assert.True(hero && !hero.gameObject.activeSelf);

        SaveLoad.IncreaseRes(1); // the purchase completes (test-only: what Purchaser.ProcessPurchase grants)
        EngineHost.RunFrames(1);
        Assert.True(hero.gameObject.activeSelf);
        // The granted resurrection is spent as soon as it arrives.
        Assert.Equal(0, SaveLoad.savesCollection.CountRes);
    }

    [Fact]
    public void WithNoSecondPlayerTheOtherTankBecomesABotThatAimsAtTheClosestVisibleEnemyAndFollows()
    {
        Host.Reset();
        GameObject visible = null;
        HeroCoop hero = Host.Match(false, () =>
        {
            GameObject wall = Host.Go("Wall", at: new Vector3(0, 0, -9));
            wall.layer = LayerMask.NameToLayer("Wall");
            // The wall is 60 wide on the Wall layer, and the bot's aim raycast mask includes that
            // layer. So the enemy behind it at z -12 cannot be seen, while the one at z 16 can.
            wall.AddComponent<BoxCollider>().size = new Vector3(60, 4, 1);
            Host.CoopEnemyTank(Host.Go("Hidden", at: new Vector3(0, 0, -12)));
            visible = Host.CoopEnemyTank(Host.Go("Visible", at: new Vector3(0, 0, 16)));
        });
        BotTank bot = Host.Partner().GetComponent<BotTank>();
        EngineHost.RunSeconds(1.5f);
        // Once the timed load brings the bot, the second tank's BotTank is enabled and its
        // HeroCoop disabled.
        Assert.True(bot.enabled && !Host.Partner().enabled);
        Assert.Same(bot, GameManager.instance.botTank);
        Assert.Same(visible.transform, bot.Get<Transform>("closestTarget"));
        EngineHost.RunSeconds(3);
        // Three seconds of the bot's fire bring the visible enemy down to 2 health or less.
        Assert.InRange(visible.GetComponent<EnemyCoop>().countHealth, 0, 2);

        // With no enemy left in its range the bot has no target, and goes on.
        bot.Set("attackRange", 1f);
        // The log is cleared so that only errors from the next frames are checked.
        Debug.lines.Clear();
        EngineHost.RunFrames(2);
        Assert.Null(bot.Get<Transform>("closestTarget"));
        Assert.DoesNotContain(Debug.lines, l => l.StartsWith("NullReferenceException"));

        // The hero is moved 30 away. The bot must close to within 7.5 of it in 12 s.
        hero.transform.position = new Vector3(30, 0, 0);
        EngineHost.RunSeconds(12);
        Assert.InRange(Vector3.Distance(bot.transform.position, hero.transform.position), 0, 7.5f);
    }

    [Fact]
    public void BotWithTheDefaultGunFetchesAWeapon()
    {
        Host.Reset();
        Weapon weapon = null;
        // The bot starts with the default gun and the weapon box lies at (-12, 0, 0). Chances 0:1
        // make the box give Power.
        Host.Match(false, () => weapon = Host.CoopWeapon(new Vector3(-12, 0, 0)));
        EngineHost.RunSeconds(10);
        Assert.False(weapon);
        Assert.Equal(HeroTank.TypeBullets.Power, GameManager.instance.botTank.typeBullet);
        // The second player's Power icon shows the bot's weapon.
        Assert.True(Host.Menu.iconBulletPower2P.activeSelf);
    }

    [Fact]
    public void BotTakesATeleportTheHeroTook()
    {
        Host.Reset();
        Teleport a = null, b = null;
        // The pads are linked both ways, one at x 0 and the other at x 60.
        HeroCoop hero = Host.Match(false, () => (a, b) = Host.Teleports(new Vector3(0, 0, 10), new Vector3(60, 0, 10)));
        EngineHost.RunSeconds(1.5f);
        hero.transform.position = a.transform.position;
        EngineHost.RunFrames(2);
        // Stepping on the pad at x 0 puts the hero out at x 60.
        Assert.Equal(60, hero.transform.position.x);

        EngineHost.RunSeconds(6);
        // Within 6 s the bot has used the teleport too, since walking to x 45 by road would not
        // fit.
        Assert.True(GameManager.instance.botTank.transform.position.x > 45);
    }

    [Fact]
    public void DeadBotLeavesACircleAndThePlayerRevivesIt()
    {
        Host.Reset();
        HeroCoop hero = Host.Match(false);
        EngineHost.RunSeconds(1.5f);
        BotTank bot = GameManager.instance.botTank;
        bot.ExplosionDamage(10); // two hits in one step leave one circle
        Down(bot);
        // The circle records the bot as the tank it holds.
        Assert.Same(bot, Assert.Single(Object.FindObjectsOfType<ResurrectionCoop>()).bot);
        Assert.False(bot.gameObject.activeSelf);

        hero.transform.position = bot.transform.position;
        // Standing on the bot's circle for 5.2 s covers the revive time checked for the partner
        // (between 4.8 s and 5.2 s).
        EngineHost.RunSeconds(5.2f);
        Assert.True(bot.gameObject.activeSelf);
        Assert.Equal(5, bot.countHealth);
    }

    [Fact]
    public void APlayerLeavingHandsTheirTankToTheBotWithItsHealthAndWeapon()
    {
        Host.Reset();
        Host.Match(true);
        HeroCoop partner = Host.Partner();
        // NeedDamage is called by name and takes the partner's health from 10 to 7.
        partner.Call("NeedDamage", 3);
        partner.NewWeapon(HeroTank.TypeBullets.Power, 1, 0.3f);

        // Player ID 2 is the remote partner added by Match.
        PhotonHost.DropRemotePlayer(PhotonNetwork.playerList.Single(p => p.ID == 2));
        EngineHost.RunFrames(2);
        BotTank bot = partner.GetComponent<BotTank>();
        Assert.True(bot.enabled && !partner.enabled);
        Assert.Same(bot, GameManager.instance.botTank);
        // The bot keeps the 7 health and the Power weapon the player left with.
        Assert.Equal(7, bot.countHealth);
        Assert.Equal(HeroTank.TypeBullets.Power, bot.typeBullet);
    }

    [Fact]
    public void DestroyingBothSpawnersWinsShowsTheCoopWinPanelAndReportsTheWinCount()
    {
        Host.Reset();
        Host.Match(true);
        Spawn(1).ExplosionDamage(2);
        // One frame lets the first spawner's death open Spawn2's shield, so Spawn2 can then take
        // its 2 damage.
        EngineHost.RunFrames(1);
        Spawn(2).ExplosionDamage(2);
        Debug.lines.Clear();
        // The log is cleared so that only lines written by the win are checked. The win panel
        // comes within 1.6 s.
        EngineHost.RunSeconds(1.6f);

        Assert.True(Host.Menu.panelWinCoop.activeSelf);
        // Winning adds one to the saved win count, and that count is the score reported.
        Assert.Equal(1, SaveLoad.savesCollection.Wins);
        Assert.Contains("Social.ReportScore 1 to LEADERBOARD_ID_PLACEHOLDER", Debug.lines);
    }
}
