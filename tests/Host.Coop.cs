// Scene builders for the co-op tests: the Joining menu, the arena, "MenuInGame" with GameManager, the network prefabs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Host
{
    public static readonly string[] Arenas = { "Desert", "Lava", "Snow", "Factory", "Grass" };
    static GameObject coopFx, coopEnemyA, coopEnemyB;
    static BaseBullet coopBullet;

    public static int CoopEnemyLayer { get { return LayerMask.NameToLayer("Enemy"); } }

    /// <summary>An inactive object filled by fill, then made an asset under that resource name.</summary>
    public static GameObject CoopPrefab(string name, Action<GameObject> fill = null)
    {
        GameObject go = Hidden(name);
        fill?.Invoke(go);
        EngineHost.RegisterResource(name, go);
        return go;
    }

    public static T CoopChild<T>(GameObject parent) where T : Component
    {
        return Go(typeof(T).Name, "Untagged", parent.transform).AddComponent<T>();
    }

    public static BoxCollider CoopBox(GameObject go, float size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = Vector3.one * size;
        box.isTrigger = trigger;
        return box;
    }

    static GameObject CoopEnemy(GameObject go)
    {
        go.tag = "Enemy";
        go.layer = CoopEnemyLayer;
        go.AddComponent<PhotonView>();
        CoopBox(go, 3, false);
        return go;
    }

    /// <summary>A co-op enemy that stands still and holds fire (no aim mask).</summary>
    public static GameObject CoopEnemyTank(GameObject go)
    {
        CoopEnemy(go).AddComponent<Rigidbody>();
        EnemyCoop e = go.AddComponent<EnemyCoop>();
        e.moveForce = 0;
        e.spawnerBulletTransform = go.transform;
        return go;
    }

    /// <summary>The prefabs the co-op code instantiates by name, "MenuInGame" (GameManager and the menu) and the five arenas.</summary>
    public static void RegisterCoop(Action arenaExtras = null)
    {
        coopFx = CoopPrefab("Fx");
        coopBullet = CoopPrefab("Bullet").AddComponent<BaseBullet>();
        coopEnemyA = CoopPrefab("EnemyA", g => CoopEnemyTank(g));
        coopEnemyB = CoopPrefab("EnemyB", g => CoopEnemyTank(g));
        CoopPrefab("Healthy", g =>
        {
            g.AddComponent<PhotonView>();
            CoopBox(g, 1, true);
            g.AddComponent<Healthy>().Set("prefabPickUpFx", coopFx);
        });
        CoopPrefab("ResCircle", g =>
        {
            g.AddComponent<PhotonView>();
            CoopBox(g, 3, true);
            g.AddComponent<ResurrectionCoop>().Set("image", CoopChild<Image>(g)).Set("textTimer", CoopChild<TextMesh>(g))
                .Set("cross", CoopChild<SpriteRenderer>(g)).Set("prefabRessurectionFx", coopFx)
                .Set("textCountRes", CoopChild<Text>(Go("ResPanel", "Untagged", g.transform)))
                .Set("textResPrice", CoopChild<Text>(Go("PricePanel", "Untagged", g.transform)));
        });
        GameObject ragdoll = CoopPrefab("Ragdoll", g => g.AddComponent<StickmanRagdoll>());
        EngineHost.RegisterScene("MenuInGame", () =>
        {
            var manager = Go("GameManager").AddComponent<GameManager>();
            manager.prefabEffectDead = coopFx;
            manager.prefabStickmanRagdoll = ragdoll.GetComponent<StickmanRagdoll>();
            Wired<MenuInGame>("MenuInGame", 7);
        });
        foreach (string arena in Arenas)
            EngineHost.RegisterScene(arena, () => { CoopArena(); arenaExtras?.Invoke(); });
    }

    /// <summary>MessageExchanger, two co-op tanks (each also carrying its disabled BotTank), the camera, two spawners.</summary>
    static void CoopArena()
    {
        var exchanger = Go("MessageExchanger");
        exchanger.AddComponent<PhotonView>();
        HeroCoop first = CoopTank("Tank1", Vector3.zero);
        CoopTank("Tank2", new Vector3(4, 0, 0));
        var cam = Go("Main Camera", "MainCamera");
        cam.AddComponent<Camera>();
        var follow = cam.AddComponent<FollowCamera>();
        follow.target = first.gameObject;
        follow.bTop = follow.bRight = 100;
        follow.bBottom = follow.bLeft = -100;
        cam.transform.rotation = Quaternion.Euler(65, -90, 0);
        SpawnCoop second = Spawner("Spawn2", new Vector3(-20, 0, 20), null);
        exchanger.AddComponent<MessageExchanger>().Set("firstSpawn", Spawner("Spawn1", new Vector3(-20, 0, -20), second));
    }

    static HeroCoop CoopTank(string name, Vector3 position)
    {
        GameObject go = Go(name, "Hero");
        go.transform.position = position;
        go.layer = LayerMask.NameToLayer("Hero");
        go.AddComponent<PhotonView>();
        go.AddComponent<Rigidbody>();
        CoopBox(go, 1, false);
        var hero = go.AddComponent<HeroCoop>();
        var bot = go.AddComponent<BotTank>();
        bot.enabled = false;
        bot.agent = go.AddComponent<NavMeshAgent>();
        bot.agent.enabled = false;
        var animator = go.AddComponent<Animator>();
        GameObject tower = Go("Tower", "Untagged", go.transform), gun = Go("Gun", "Untagged", tower.transform);
        Go("Muzzle", "Untagged", gun.transform);
        foreach (HeroTank tank in new HeroTank[] { hero, bot })
        {
            tank.isHero = true;
            tank.countHealth = 10;
            tank.tankTowerObject = tower;
            tank.spawnerBulletTransform = gun.transform;
            tank.bulletPrefab = tank.bulletPrefabTriple = tank.bulletPrefabPower = coopBullet;
            tank.checkHit1 = tank.checkHit2 = go.transform;
            tank.Set("animator", animator);
        }
        hero.shining = Go("Shining", "Untagged", go.transform);
        hero.shining.SetActive(false);
        hero.Set("meshRenderer", go.AddComponent<SkinnedMeshRenderer>()).Set("otherPlayerTexture", new Texture());
        bot.Set("maskAutoAimRaycast", (LayerMask)(1 << CoopEnemyLayer | 1 << LayerMask.NameToLayer("Wall"))).Set("enemyLayer", (LayerMask)(1 << CoopEnemyLayer));
        return hero;
    }

    /// <summary>A shielded spawner of EnemyA/EnemyB (chances 0:1, delays 5/2 s, at most 2) with one spawn point 3 ahead.</summary>
    public static SpawnCoop Spawner(string name, Vector3 position, SpawnCoop next)
    {
        GameObject go = CoopEnemy(Go(name));
        go.transform.position = position;
        GameObject point = Go("Point", "Untagged", go.transform), shield = Go("Shield", "Untagged", go.transform), core = Go("Base", "Untagged", go.transform);
        point.transform.localPosition = new Vector3(0, 0, 3);
        point.AddComponent<Animator>().enabled = false;
        core.SetActive(false);
        var spawner = go.AddComponent<SpawnCoop>();
        spawner.countHealth = 2;
        return spawner.Set("spawns", new[] { point.transform }).Set("enemies", new[] { coopEnemyA, coopEnemyB }).Set("chances", new[] { 0, 1 })
            .Set("spawnDelays", new[] { 5f, 2f }).Set("shieldObject", shield).Set("baseObject", core).Set("prefabSpawnFx", coopFx)
            .Set("maxEnemies", 2).Set("nextSpawn", next);
    }

    /// <summary>A weapon box in the arena: Triple or Power at chances 0:1.</summary>
    public static Weapon CoopWeapon(Vector3 at)
    {
        GameObject go = Go("Weapon");
        go.transform.position = at;
        go.AddComponent<PhotonView>();
        CoopBox(go, 1, true);
        return go.AddComponent<Weapon>().Set("bullets", new[] { HeroTank.TypeBullets.Triple, HeroTank.TypeBullets.Power })
            .Set("chances", new[] { 0, 1 }).Set("countBulletsIndependents", new[] { 1, 1 }).Set("reloadDurations", new[] { 0.5f, 0.3f })
            .Set("spriteBox", go.AddComponent<SpriteRenderer>()).Set("spritePower", new Sprite()).Set("prefabPickUpFx", coopFx);
    }

    /// <summary>The main menu with ConnectionManager on its Joining panel, opened on that panel.</summary>
    public static ConnectionManager OpenJoining()
    {
        MainMenu.currentPanel = MainMenu.Panels.Joining;
        Open("MainMenu", () =>
        {
            Managers();
            GameObject joining = Wired<ConnectionManager>("Joining").gameObject;
            joining.SetActive(false);
            Wired<MainMenu>("MainMenu").panelJoining = joining;
        });
        return UnityEngine.Object.FindObjectOfType<ConnectionManager>();
    }

    /// <summary>
    /// From the Joining panel into a co-op arena (CoopTrained set): with a partner the second player joins,
    /// else the timed load brings the bot; returns once "MenuInGame" is up, with the local player's tank.
    /// </summary>
    public static HeroCoop Match(bool partner, Action arenaExtras = null)
    {
        PlayerPrefs.SetInt("CoopTrained", 0);
        // A level played before leaves GameManager.instance set; HeroCoop reads it before "MenuInGame" loads.
        Go("LevelBefore").AddComponent<GameManager>();
        RegisterCoop(arenaExtras);
        OpenJoining();
        EngineHost.RunFrames(3);
        if (partner) PhotonHost.AddRemotePlayer();
        for (int i = 0; i < 2000 && SceneManager.GetActiveScene().name == "MainMenu"; i++) EngineHost.RunFrames(1);
        EngineHost.RunFrames(1);
        return (HeroCoop)GameManager.hero;
    }

    /// <summary>The other tank (live, active or not): the partner's, or the bot.</summary>
    public static HeroCoop Partner()
    {
        return EngineHost.Objects.First(g => g.name.StartsWith("Tank") && g != GameManager.hero.gameObject).GetComponent<HeroCoop>();
    }
}
