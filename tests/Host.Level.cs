// The host's part for the level tests: a level laid out as its designer would (hero, enemies, camera above, floor) and "MenuInGame".
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Host
{
    static BaseBullet shot, laser, homing;
    static BaseBullet[] heroBullets;

    public static GameObject Under(Transform parent, string name) { return Go(name, "Untagged", parent); }

    public static GameObject Asset(string name, float size = 0f, string tag = "Untagged")
    {
        GameObject go = Hidden(name);
        go.tag = tag;
        if (size > 0f)
        {
            go.AddComponent<BoxCollider>().size = Vector3.one * size;
            go.AddComponent<Rigidbody>();
            go.AddComponent<SpriteRenderer>();
        }
        EngineHost.RegisterResource(null, go);
        return go;
    }

    public static T BulletAsset<T>(string name) where T : BaseBullet { return Asset(name, 0.3f, "Bullet").AddComponent<T>(); }

    /// <summary>A trigger box with a kinematic body, so it meets barrels and tiles too.</summary>
    public static Explosion ExplosionAsset(string name, int damage = 1, float size = 3f)
    {
        GameObject go = Asset(name, size);
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<Rigidbody>().isKinematic = true;
        return go.AddComponent<Explosion>().Set("damage", damage);
    }

    /// <summary>A tank: box and body, a flat tower turning about its own z, a spawner with muzzles 1.2 ahead.</summary>
    public static BaseTank LevelTank(Type type, string tag, Vector3 at, int health = 3, int muzzles = 1)
    {
        GameObject go = Go(type.Name, tag);
        go.transform.position = at;
        go.layer = LayerMask.NameToLayer(tag);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        Transform holder = Under(go.transform, "TowerHolder").transform;
        holder.localRotation = Quaternion.Euler(90, 180, 0);
        GameObject tower = Under(holder, "Tower");
        Transform spawner = Under(tower.transform, "Spawner").transform;
        for (int i = 0; i < muzzles; i++)
            Under(spawner, "Muzzle").transform.localPosition = new Vector3(1.2f, (i - (muzzles - 1) / 2f) * 0.6f, 0);
        var tank = (BaseTank)go.AddComponent(type);
        tank.tankTowerObject = tower;
        tank.spawnerBulletTransform = spawner;
        tank.countHealth = health;
        tank.isHero = tag == "Hero";
        tank.bulletPrefab = type == typeof(Dron) ? laser : type == typeof(EnemyTank2) ? homing : shot;
        if (tank is BaseEnemyTank || tank is EnemyTank) tank.Set("maskWithoutEnemy", (LayerMask)(1 | 1 << LayerMask.NameToLayer("Hero")));
        if (tank is Turel) tank.Set("spawnerBulletTransform2", spawner.GetChild(0));
        return tank;
    }

    public static BaseTank LevelEnemy(Type type, Vector3 at, int health = 3)
    {
        BaseTank enemy = LevelTank(type, "Enemy", at, health);
        enemy.moveForce = 0;
        return enemy;
    }

    /// <summary>Plays "Desert1" and "MenuInGame" as LevelProgressManager does, with the persistent managers.</summary>
    public static HeroTank PlayLevel(Action extra = null, HeroTank.TypeBullets weapon = HeroTank.TypeBullets.OneBounce)
    {
        MenuInGame.isCoop = false;
        MainMenu.currentPanel = MainMenu.Panels.MainMenu;
        Debug.lines.Clear();
        EngineHost.Seed(9);
        // The project's layer matrix: a side's bullets pass its own tanks and bullets.
        foreach (string side in new[] { "Hero", "Enemy" })
            foreach (string other in new[] { side, "Bullet" + side, "Bullet" + side + "Curve" })
                EngineHost.IgnoreLayerCollision("Bullet" + side, other);
        EngineHost.IgnoreLayerCollision("BulletHeroCurve", "Hero");
        Managers();
        PlayerPrefs.SetInt("WasTrained", 0);
        shot = BulletAsset<Bullet>("Bullet");
        homing = BulletAsset<BulletTarget>("Homing");
        laser = BulletAsset<BulletLaser>("Laser");
        laser.GetComponent<BoxCollider>().size = new Vector3(1, 1, 1.2f);
        heroBullets = new BaseBullet[] { BulletAsset<Bullet>("Triple"), Lobbed<BulletCurve>("Curve"), Lobbed<BulletFireBall>("FireBall"), BulletAsset<BulletPower>("Power"), BulletAsset<Bullet>("MachineGun"), FrisbeeAsset() };
        for (int n = 1; n <= 10; n++) EngineHost.RegisterScene("Desert" + n, () => { LevelBase(weapon); extra?.Invoke(); });
        EngineHost.RegisterScene("MenuInGame", MenuScene);
        LoadingScreenManager.LoadScenes("Desert1", "MenuInGame", Color.black);
        EngineHost.RunFrames(1);
        return GameManager.hero;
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
        GameObject burst = Under(frisbee.transform, "Burst");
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
        hero.transformAim1 = Under(hero.transform, "Aim1").transform;
        hero.transformAim2 = Under(hero.transform, "Aim2").transform;
        foreach (BaseBullet prefab in heroBullets) hero.Set("bulletPrefab" + prefab.name, prefab);

        // The camera at FollowCamera's offset looks down at the hero: screen right is world +z, screen up is -x.
        GameObject cam = Go("Camera", "MainCamera");
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(22.8f, 50.8f, 0);
        cam.transform.rotation = Quaternion.Euler(Mathf.Atan2(50.8f, 22.8f) * Mathf.Rad2Deg, -90, 0);
        FollowCamera follow = cam.AddComponent<FollowCamera>();
        follow.target = hero.gameObject;
        follow.bBottom = -30; follow.bTop = 40; follow.bLeft = -10; follow.bRight = 10;

        Prop<BoxCollider>(new Vector3(0, -1.1f, 0)).size = new Vector3(200, 1, 200);
    }

    static void MenuScene()
    {
        Transform canvas = Go("Canvas").transform;
        MenuInGame menu = Under(canvas, "MenuInGame").AddComponent<MenuInGame>();
        foreach (FieldInfo f in typeof(MenuInGame).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (t == typeof(GameObject)) f.SetValue(menu, Under(canvas, f.Name));
            else if (t == typeof(Text)) f.SetValue(menu, Under(canvas, f.Name).AddComponent<Text>());
            else if (t == typeof(Text[])) f.SetValue(menu, new[] { Under(canvas, f.Name).AddComponent<Text>() });
            else if (t == typeof(Selectable)) f.SetValue(menu, Under(canvas, f.Name).AddComponent<Button>());
            else if (t == typeof(RectTransform)) f.SetValue(menu, Under(Under(canvas, f.Name + "Mask").transform, f.Name).AddComponent<RectTransform>());
            else if (t == typeof(GameObject[])) f.SetValue(menu, Enumerable.Range(0, 7).Select(i => Under(canvas, "Preview" + i)).ToArray());
        }
        foreach (GameObject preview in menu.previewImages) preview.SetActive(false);
        menu.panelOpenNewWorld.SetActive(false);
        menu.panelEndTutorial.SetActive(false);

        GameManager gm = Go("GameManager").AddComponent<GameManager>();
        foreach (string effect in new[] { "Dead", "NormalDamage", "ExplosionDamage", "ExplodeBox" }) gm.Set("prefabEffect" + effect, Asset(effect));
        gm.prefabStickmanRagdoll = Asset("StickmanRagdoll").AddComponent<StickmanRagdoll>();
        Go("Review").AddComponent<Sdkbox.Review>();
    }

    /// <summary>A level prop: a box collider (a trigger if asked) and the component.</summary>
    public static T Prop<T>(Vector3 at, float size = 1f, string tag = "Untagged", bool trigger = false) where T : Component
    {
        GameObject go = Go(typeof(T).Name, tag);
        go.transform.position = at;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = Vector3.one * size;
        box.isTrigger = trigger;
        return typeof(T) == typeof(BoxCollider) ? (T)(Component)box : go.AddComponent<T>();
    }

    public static MenuInGame Menu { get { return UnityEngine.Object.FindObjectOfType<MenuInGame>(); } }

    public static Vector3 OnScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    public static int Count(string name) { return EngineHost.Objects.Count(g => g.activeInHierarchy && g.name == name + "(Clone)"); }

    /// <summary>A touch control at (200, 200), 100 wide, with its EventTrigger (and a joystick's centre image).</summary>
    public static MonoBehaviour Stick(Type type, Transform parent = null)
    {
        GameObject go = Go(type.Name, "Untagged", parent);
        go.AddComponent<RectTransform>().position = new Vector3(200, 200, 0);
        go.AddComponent<EventTrigger>();
        var stick = (MonoBehaviour)go.AddComponent(type);
        if (stick is BaseJoystick joystick) joystick.centerJoystick = Under(go.transform, "Center").AddComponent<Image>();
        return stick;
    }

    public static void Press(Component c, Vector2 at) { c.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData { position = at }); }
    public static void Drag(Component c, Vector2 at) { c.GetComponent<EventTrigger>().OnDrag(new PointerEventData { position = at }); }
    public static void Release(Component c, Vector2 at) { c.GetComponent<EventTrigger>().OnPointerUp(new PointerEventData { position = at }); }
}
