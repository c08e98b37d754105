// The host's part for the tests (what Unity does): fresh engine state, fields set as the serializer would,
// and the scenes and prefabs the tests play: the menus, a level laid out as its designer would, the co-op arenas.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Host
{
    public static readonly string[] Arenas = { "Desert", "Lava", "Snow", "Factory", "Grass" };
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static BaseBullet shot, laser, homing, coopBullet;
    static BaseBullet[] heroBullets;
    static GameObject coopFx, coopEnemyA, coopEnemyB;

    /// <summary>Fresh engine, fresh save folder, online, single player; other static game state is the test's to set.</summary>
    public static void Reset()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        EngineHost.SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        SaveLoad.savesCollection = null;
        MenuInGame.isCoop = false;
    }

    /// <summary>A fresh engine on the same save folder, as when the game is started again.</summary>
    public static void Restart()
    {
        string path = EngineHost.PersistentDataPath;
        EngineHost.Reset();
        EngineHost.PersistentDataPath = path;
        SaveLoad.savesCollection = null;
    }

    /// <summary>The field, property or method of that name (any access level, declared on the type or a base).</summary>
    static MemberInfo Member(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
            foreach (MemberInfo m in t.GetMember(name, Any)) return m;
        throw new MissingMemberException(target.GetType().Name, name);
    }

    /// <summary>Sets a field or a property, as Unity's serializer would.</summary>
    public static T Set<T>(this T target, string member, object value)
    {
        MemberInfo m = Member(target, member);
        if (m is FieldInfo f) f.SetValue(target, value);
        else ((PropertyInfo)m).SetValue(target, value);
        return target;
    }

    /// <summary>Reads a field or a property.</summary>
    public static T Get<T>(this object target, string member)
    {
        MemberInfo m = Member(target, member);
        return (T)(m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target));
    }

    /// <summary>Calls a method, as a button or the engine would.</summary>
    public static object Call(this object target, string method, params object[] args)
    {
        return ((MethodInfo)Member(target, method)).Invoke(target, args);
    }

    /// <summary>A new object, tagged, under parent's object if given, at `at` (local to the parent).</summary>
    public static GameObject Go(string name, Component parent = null, string tag = "Untagged", Vector3 at = default)
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = at;
        return go;
    }

    /// <summary>An inactive object (a hidden panel, or a prefab being built).</summary>
    public static GameObject Hidden(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>A prefab: an inactive object filled by fill, then an asset under its name.</summary>
    public static GameObject Asset(string name, Action<GameObject> fill = null)
    {
        GameObject go = Hidden(name);
        fill?.Invoke(go);
        EngineHost.RegisterResource(name, go);
        return go;
    }

    /// <summary>Adds a box collider, size wide (a trigger if asked), then T; the box itself if T is BoxCollider.</summary>
    public static T Box<T>(this GameObject go, float size = 1f, bool trigger = false) where T : Component
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = Vector3.one * size;
        box.isTrigger = trigger;
        return box as T ?? go.AddComponent<T>();
    }

    /// <summary>
    /// A UI component whose empty serialized fields each get a hidden child (with that component),
    /// arrays `arrays` of them, as a scene's hidden panels and widgets. Inside a builder it wakes after it.
    /// </summary>
    public static T Wired<T>(string name, int arrays = 1) where T : Component
    {
        GameObject go = Hidden(name);
        T c = go.AddComponent<T>();
        for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Any))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (!typeof(GameObject).IsAssignableFrom(e) && !typeof(Component).IsAssignableFrom(e)) continue;
                if (f.FieldType.IsArray ? ((Array)f.GetValue(c)).Length > 0 : (Object)f.GetValue(c) != null) continue;
                Array items = Array.CreateInstance(e, f.FieldType.IsArray ? arrays : 1);
                for (int i = 0; i < items.Length; i++)
                {
                    GameObject child = Hidden(f.Name + i);
                    child.transform.SetParent(go.transform, false);
                    items.SetValue(e == typeof(GameObject) ? child : (object)child.AddComponent(e), i);
                }
                f.SetValue(c, f.FieldType.IsArray ? items : items.GetValue(0));
            }
        go.SetActive(true);
        return c;
    }

    /// <summary>Registers a scene, loads it (single or additive) and runs one frame, so Awake and Start have run.</summary>
    public static void Open(string scene, Action build, bool additive = false)
    {
        EngineHost.RegisterScene(scene, build);
        SceneManager.LoadScene(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        EngineHost.RunFrames(1);
    }

    /// <summary>Scenes that only mark their load with an object named after them.</summary>
    public static void Marked(params string[] scenes)
    {
        foreach (string s in scenes) EngineHost.RegisterScene(s, () => Go(s));
    }

    public static bool Loaded(string scene) { return EngineHost.Find(scene) != null; }

    /// <summary>The persistent managers of the Splash scene, as the start builds them.</summary>
    public static void Managers()
    {
        var sound = Go("SoundManager").AddComponent<SoundManager>();
        sound.menusBackgroundMusic = new AudioClip { name = "MenuMusic" };
        sound.gameBackgroundMusic = new[] { new AudioClip { name = "GameMusic" } };
        sound.bgMusicSource = Go("Music").AddComponent<AudioSource>();
        sound.soundSource = Go("Sounds").AddComponent<AudioSource>();
        Go("OthersManager").AddComponent<OthersManager>();
        Go("LevelProgressManager").AddComponent<LevelProgressManager>();
        Go("AdsManager").AddComponent<AdsManager>();
        Go("ShadowChanger").AddComponent<ShadowChanger>().Set("barrelShadowMat", new Material()).Set("robotShadowMat", new Material());
        Go("Purchaser").AddComponent<Purchaser>();
    }

    /// <summary>Opens a scene holding just the persistent managers; returns the progress manager.</summary>
    public static LevelProgressManager OpenManagers(string scene)
    {
        Open(scene, Managers);
        return LevelProgressManager.instance;
    }

    /// <summary>The main menu scene (with the persistent managers and the Joining panel's ConnectionManager), opened on that panel.</summary>
    public static MainMenu OpenMenu(MainMenu.Panels panel = MainMenu.Panels.MainMenu)
    {
        MainMenu.currentPanel = panel;
        Open("MainMenu", () =>
        {
            Managers();
            GameObject joining = Wired<ConnectionManager>("Joining").gameObject;
            joining.SetActive(false);
            MainMenu m = Wired<MainMenu>("MainMenu");
            m.panelJoining = joining;
            m.HERO.SetActive(true);
        });
        return Object.FindObjectOfType<MainMenu>();
    }

    /// <summary>"MenuInGame", shared by every level: the menu wired, GameManager with its prefabs, Sdkbox.Review.</summary>
    public static void RegisterInGameMenu()
    {
        EngineHost.RegisterScene("MenuInGame", () =>
        {
            Wired<MenuInGame>("MenuInGame", 7);
            GameManager gm = Go("GameManager").AddComponent<GameManager>();
            foreach (string effect in new[] { "Dead", "NormalDamage", "ExplosionDamage", "ExplodeBox" }) gm.Set("prefabEffect" + effect, Asset(effect));
            gm.prefabStickmanRagdoll = Asset("StickmanRagdoll").AddComponent<StickmanRagdoll>();
            Go("Review").AddComponent<Sdkbox.Review>();
        });
    }

    public static MenuInGame Menu { get { return Object.FindObjectOfType<MenuInGame>(); } }

    /// <summary>An empty level with the persistent managers, and "MenuInGame" loaded over it.</summary>
    public static MenuInGame OpenInGameMenu()
    {
        OpenManagers("Level");
        RegisterInGameMenu();
        SceneManager.LoadScene("MenuInGame", LoadSceneMode.Additive);
        EngineHost.RunFrames(1);
        return Menu;
    }

    /// <summary>The single tutorial level: the hero, one enemy and Tutorial.</summary>
    public static void RegisterTutorial()
    {
        EngineHost.RegisterScene("Tutorial", () =>
        {
            GameObject hero = Go("Hero", tag: "Hero");
            hero.AddComponent<Rigidbody>();
            hero.AddComponent<HeroTank>().isHero = true;
            Go("Enemy", tag: "Enemy").AddComponent<BaseTank>();
            var tutorial = Wired<Tutorial>("Tutorial");
            foreach (string b in new[] { "JoystickButton", "AttackButton", "AttackArea" })
                tutorial.Get<GameObject>(b).AddComponent<EventTrigger>();
            tutorial.Get<GameObject>("JoystickButton").SetActive(true);
        });
    }

    /// <summary>A bullet prefab: a 0.3 box with a body and a sprite, then T.</summary>
    public static T BulletAsset<T>(string name) where T : BaseBullet
    {
        return Asset(name, g => { g.tag = "Bullet"; g.Box<Rigidbody>(0.3f); g.AddComponent<SpriteRenderer>(); }).AddComponent<T>();
    }

    /// <summary>A trigger box with a kinematic body, so it meets barrels and tiles too.</summary>
    public static Explosion ExplosionAsset(string name, int damage = 1, float size = 3f)
    {
        return Asset(name, g => g.Box<Rigidbody>(size, true).isKinematic = true).AddComponent<Explosion>().Set("damage", damage);
    }

    /// <summary>Gives the tank a flat tower turning about its own z, and a spawner with muzzles `ahead` in front.</summary>
    static Transform Turret(BaseTank tank, int muzzles = 1, float ahead = 1.2f)
    {
        Transform holder = Go("TowerHolder", tank.transform).transform;
        holder.localRotation = Quaternion.Euler(90, 180, 0);
        tank.tankTowerObject = Go("Tower", holder);
        tank.spawnerBulletTransform = Go("Spawner", tank.tankTowerObject.transform).transform;
        for (int i = 0; i < muzzles; i++) Go("Muzzle", tank.spawnerBulletTransform, at: new Vector3(ahead, (i - (muzzles - 1) / 2f) * 0.6f, 0));
        return tank.spawnerBulletTransform;
    }

    /// <summary>A tank: box and body, a turret with muzzles 1.2 ahead.</summary>
    public static BaseTank LevelTank(Type type, string tag, Vector3 at, int health = 3, int muzzles = 1)
    {
        GameObject go = Go(type.Name, null, tag, at);
        go.layer = LayerMask.NameToLayer(tag);
        go.Box<Rigidbody>();
        var tank = (BaseTank)go.AddComponent(type);
        Transform spawner = Turret(tank, muzzles);
        tank.countHealth = health;
        tank.isHero = tag == "Hero";
        tank.bulletPrefab = type == typeof(Dron) ? laser : type == typeof(EnemyTank2) ? homing : shot;
        if (tank is BaseEnemyTank || tank is EnemyTank) tank.Set("maskWithoutEnemy", (LayerMask)(1 | 1 << LayerMask.NameToLayer("Hero")));
        if (tank is Turel) tank.Set("spawnerBulletTransform2", spawner.GetChild(0));
        return tank;
    }

    /// <summary>An enemy that stands still; one that holds fire is reloading for 100 s.</summary>
    public static BaseTank LevelEnemy(Type type, Vector3 at, int health = 3, bool holdsFire = false)
    {
        BaseTank enemy = LevelTank(type, "Enemy", at, health);
        enemy.moveForce = 0;
        return holdsFire ? enemy.Set("reloadDuration", 100f).Set("needStartReloading", true) : enemy;
    }

    /// <summary>Plays "Desert1" and "MenuInGame" as LevelProgressManager does, with the persistent managers.</summary>
    public static HeroTank PlayLevel(Action extra = null, HeroTank.TypeBullets weapon = HeroTank.TypeBullets.OneBounce)
    {
        MainMenu.currentPanel = MainMenu.Panels.MainMenu;
        Debug.lines.Clear();
        EngineHost.Seed(9);
        LayerMatrix();
        Managers();
        PlayerPrefs.SetInt("WasTrained", 0);
        shot = BulletAsset<Bullet>("Bullet");
        homing = BulletAsset<BulletTarget>("Homing");
        laser = BulletAsset<BulletLaser>("Laser");
        laser.GetComponent<BoxCollider>().size = new Vector3(1, 1, 1.2f);
        heroBullets = new BaseBullet[] { BulletAsset<Bullet>("Triple"), Lobbed<BulletCurve>("Curve"), Lobbed<BulletFireBall>("FireBall"), BulletAsset<BulletPower>("Power"), BulletAsset<Bullet>("MachineGun"), FrisbeeAsset() };
        for (int n = 1; n <= 10; n++) EngineHost.RegisterScene("Desert" + n, () => { LevelBase(weapon); extra?.Invoke(); });
        RegisterInGameMenu();
        LoadingScreenManager.LoadScenes("Desert1", "MenuInGame", Color.black);
        EngineHost.RunFrames(1);
        return GameManager.hero;
    }

    /// <summary>The project's layer matrix: a side's bullets pass its own tanks and bullets.</summary>
    static void LayerMatrix()
    {
        foreach (string side in new[] { "Hero", "Enemy" })
            foreach (string other in new[] { side, "Bullet" + side, "Bullet" + side + "Curve" })
                EngineHost.IgnoreLayerCollision("Bullet" + side, other);
        EngineHost.IgnoreLayerCollision("BulletHeroCurve", "Hero");
    }

    static T Lobbed<T>(string name) where T : BaseBullet
    {
        T lobbed = BulletAsset<T>(name);
        lobbed.GetComponent<Rigidbody>().isKinematic = lobbed is BulletCurve;
        return lobbed.Set("explosionPrefab", ExplosionAsset("Explosion" + name).gameObject);
    }

    /// <summary>A frisbee: its burst is an inactive child holding the bullets it scatters.</summary>
    static BaseBullet FrisbeeAsset()
    {
        var frisbee = BulletAsset<BulletFrisbee>("Frisbee");
        GameObject burst = Go("Burst", frisbee);
        burst.SetActive(false);
        BaseBullet[] parts = Enumerable.Range(0, 4).Select(i => (BaseBullet)BulletAsset<Bullet>("FrisbeePart")).ToArray();
        foreach (BaseBullet part in parts) part.transform.SetParent(burst.transform, false);
        burst.AddComponent<ExplosionFrisbee>().Set("bullets", parts);
        frisbee.Set("prefabBoom", burst).Set("prefabHitWall", Asset("HitWall"));
        EngineHost.RegisterResource(null, frisbee.gameObject);
        return frisbee;
    }

    static void LevelBase(HeroTank.TypeBullets weapon)
    {
        var hero = (HeroTank)LevelTank(typeof(HeroTank), "Hero", Vector3.zero, 3, 2);
        hero.typeBullet = weapon;
        hero.checkHit1 = hero.checkHit2 = hero.transform;
        hero.transformAim1 = Go("Aim1", hero).transform;
        hero.transformAim2 = Go("Aim2", hero).transform;
        foreach (BaseBullet prefab in heroBullets) hero.Set("bulletPrefab" + prefab.name, prefab);

        // The camera at FollowCamera's offset looks down at the hero: screen right is world +z, screen up is -x.
        FollowCamera follow = MainCamera(hero, new Vector3(22.8f, 50.8f, 0), Mathf.Atan2(50.8f, 22.8f) * Mathf.Rad2Deg);
        follow.bBottom = -30; follow.bTop = 40; follow.bLeft = -10; follow.bRight = 10;

        Go("Floor", at: new Vector3(0, -1.1f, 0)).AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
    }

    /// <summary>The main camera at `at`, looking down `pitch` degrees towards -x, following target.</summary>
    static FollowCamera MainCamera(Component target, Vector3 at, float pitch)
    {
        GameObject cam = Go("Main Camera", null, "MainCamera", at);
        cam.AddComponent<Camera>();
        cam.transform.rotation = Quaternion.Euler(pitch, -90, 0);
        FollowCamera follow = cam.AddComponent<FollowCamera>();
        follow.target = target.gameObject;
        return follow;
    }

    public static Vector3 OnScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    public static int Count(string name) { return EngineHost.Objects.Count(g => g.activeInHierarchy && g.name == name + "(Clone)"); }

    /// <summary>Two linked teleport pads (trigger boxes), each with its in and out particles.</summary>
    public static (Teleport, Teleport) Teleports(Vector3 a, Vector3 b)
    {
        Teleport[] pads = new[] { a, b }.Select(at =>
        {
            Teleport pad = Go("Teleport", at: at).Box<Teleport>(1, true);
            pad.particleIn = Go("In", pad).AddComponent<ParticleSystem>();
            pad.particleOut = Go("Out", pad).AddComponent<ParticleSystem>();
            return pad;
        }).ToArray();
        pads[0].linkTeleport = pads[1];
        pads[1].linkTeleport = pads[0];
        return (pads[0], pads[1]);
    }

    /// <summary>A touch control at (200, 200), 100 wide, with its EventTrigger (and a joystick's centre image).</summary>
    public static MonoBehaviour Stick(Type type, Transform parent = null)
    {
        GameObject go = Go(type.Name, parent);
        go.AddComponent<RectTransform>().position = new Vector3(200, 200, 0);
        go.AddComponent<EventTrigger>();
        var stick = (MonoBehaviour)go.AddComponent(type);
        if (stick is BaseJoystick joystick) joystick.centerJoystick = Go("Center", go.transform).AddComponent<Image>();
        return stick;
    }

    public static void Press(Component c, Vector2 at = default) { c.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData { position = at }); }
    public static void Drag(Component c, Vector2 at) { c.GetComponent<EventTrigger>().OnDrag(new PointerEventData { position = at }); }
    public static void Release(Component c, Vector2 at) { c.GetComponent<EventTrigger>().OnPointerUp(new PointerEventData { position = at }); }

    static GameObject CoopEnemy(GameObject go)
    {
        go.tag = "Enemy";
        go.layer = LayerMask.NameToLayer("Enemy");
        go.AddComponent<PhotonView>();
        go.Box<BoxCollider>(3);
        return go;
    }

    /// <summary>A co-op enemy (EnemyCoop unless another type is given) that stands still and holds fire (no aim mask), its muzzle 2 ahead.</summary>
    public static GameObject CoopEnemyTank(GameObject go, Type type = null)
    {
        CoopEnemy(go).AddComponent<Rigidbody>();
        var e = (BaseEnemyTank)go.AddComponent(type ?? typeof(EnemyCoop));
        e.moveForce = 0;
        e.bulletPrefab = coopBullet;
        Turret(e, ahead: 2);
        return go;
    }

    /// <summary>The prefabs the co-op code instantiates by name, "MenuInGame" and the five arenas.</summary>
    public static void RegisterCoop(Action arenaExtras = null)
    {
        coopFx = Asset("Fx");
        LayerMatrix();
        coopBullet = BulletAsset<Bullet>("Bullet");
        coopEnemyA = Asset("EnemyA", g => CoopEnemyTank(g));
        coopEnemyB = Asset("EnemyB", g => CoopEnemyTank(g));
        Asset("Healthy", g =>
        {
            g.AddComponent<PhotonView>();
            g.Box<Healthy>(1, true).Set("prefabPickUpFx", coopFx);
        });
        Asset("ResCircle", g =>
        {
            g.AddComponent<PhotonView>();
            g.Box<ResurrectionCoop>(3, true).Set("image", Go("Image", g.transform).AddComponent<Image>())
                .Set("textTimer", Go("Timer", g.transform).AddComponent<TextMesh>()).Set("cross", Go("Cross", g.transform).AddComponent<SpriteRenderer>())
                .Set("prefabRessurectionFx", coopFx).Set("textCountRes", Go("Text", Go("ResPanel", g.transform).transform).AddComponent<Text>())
                .Set("textResPrice", Go("Text", Go("PricePanel", g.transform).transform).AddComponent<Text>());
        });
        RegisterInGameMenu();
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
        FollowCamera follow = MainCamera(first, Vector3.zero, 65);
        follow.bTop = follow.bRight = 100;
        follow.bBottom = follow.bLeft = -100;
        SpawnCoop second = Spawner("Spawn2", new Vector3(-20, 0, 20), null);
        exchanger.AddComponent<MessageExchanger>().Set("firstSpawn", Spawner("Spawn1", new Vector3(-20, 0, -20), second));
    }

    static HeroCoop CoopTank(string name, Vector3 position)
    {
        GameObject go = Go(name, null, "Hero", position);
        go.layer = LayerMask.NameToLayer("Hero");
        go.AddComponent<PhotonView>();
        go.AddComponent<Rigidbody>();
        var hero = go.Box<HeroCoop>();
        var bot = go.AddComponent<BotTank>();
        bot.enabled = false;
        bot.agent = go.AddComponent<NavMeshAgent>();
        bot.agent.enabled = false;
        var animator = go.AddComponent<Animator>();
        Transform gun = Turret(hero);
        foreach (HeroTank tank in new HeroTank[] { hero, bot })
        {
            tank.isHero = true;
            tank.countHealth = 10;
            tank.tankTowerObject = hero.tankTowerObject;
            tank.spawnerBulletTransform = gun;
            tank.bulletPrefab = tank.bulletPrefabTriple = tank.bulletPrefabPower = coopBullet;
            tank.checkHit1 = tank.checkHit2 = go.transform;
            tank.Set("animator", animator);
        }
        hero.shining = Go("Shining", go.transform);
        hero.shining.SetActive(false);
        hero.Set("meshRenderer", go.AddComponent<SkinnedMeshRenderer>()).Set("otherPlayerTexture", new Texture());
        int enemy = 1 << LayerMask.NameToLayer("Enemy");
        bot.Set("maskAutoAimRaycast", (LayerMask)(enemy | 1 << LayerMask.NameToLayer("Wall"))).Set("enemyLayer", (LayerMask)enemy);
        return hero;
    }

    /// <summary>A shielded spawner of EnemyA/EnemyB (chances 0:1, delays 5/2 s, at most 2) with one spawn point 3 ahead.</summary>
    public static SpawnCoop Spawner(string name, Vector3 position, SpawnCoop next)
    {
        GameObject go = CoopEnemy(Go(name, at: position));
        GameObject point = Go("Point", go.transform, at: new Vector3(0, 0, 3)), shield = Go("Shield", go.transform), core = Go("Base", go.transform);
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
        GameObject go = Go("Weapon", at: at);
        go.AddComponent<PhotonView>();
        return go.Box<Weapon>(1, true).Set("bullets", new[] { HeroTank.TypeBullets.Triple, HeroTank.TypeBullets.Power })
            .Set("chances", new[] { 0, 1 }).Set("countBulletsIndependents", new[] { 1, 1 }).Set("reloadDurations", new[] { 0.5f, 0.3f })
            .Set("spriteBox", go.AddComponent<SpriteRenderer>()).Set("spritePower", new Sprite()).Set("prefabPickUpFx", coopFx);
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
        OpenMenu(MainMenu.Panels.Joining);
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
