// Scene builders for the menus, progress and tutorial tests.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static partial class Host
{
    /// <summary>
    /// A UI component whose empty serialized fields each get a hidden child (with that component),
    /// arrays `arrays` of them, as a scene's hidden panels and widgets. Inside a builder it wakes after it.
    /// </summary>
    public static T Wired<T>(string name, int arrays = 1) where T : Component
    {
        GameObject go = Hidden(name);
        T c = go.AddComponent<T>();
        for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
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

    /// <summary>Scenes that only mark their load with an object named after them.</summary>
    public static void Marked(params string[] scenes)
    {
        foreach (string s in scenes) EngineHost.RegisterScene(s, () => Go(s));
    }

    public static bool Loaded(string scene) { return EngineHost.Find(scene) != null; }

    /// <summary>The main menu scene (with the persistent managers), opened on that panel.</summary>
    public static MainMenu OpenMenu(MainMenu.Panels panel = MainMenu.Panels.MainMenu)
    {
        MainMenu.currentPanel = panel;
        Open("MainMenu", () =>
        {
            Managers();
            MainMenu m = Wired<MainMenu>("MainMenu");
            m.panelMainMenu.SetActive(true);
            m.HERO.SetActive(true);
        });
        return Object.FindObjectOfType<MainMenu>();
    }

    /// <summary>A fresh engine on the same save folder, as when the game is started again.</summary>
    public static void Restart()
    {
        string path = EngineHost.PersistentDataPath;
        EngineHost.Reset();
        EngineHost.PersistentDataPath = path;
        SaveLoad.savesCollection = null;
    }

    /// <summary>"MenuInGame": the in-game menu and GameManager (with its dead-tank prefabs), shared by every level.</summary>
    public static void RegisterInGameMenu()
    {
        EngineHost.RegisterScene("MenuInGame", () =>
        {
            Wired<MenuInGame>("MenuInGame", 7);
            GameObject ragdoll = Hidden("Ragdoll"), effect = Hidden("TankDestroy");
            var manager = Go("GameManager").AddComponent<GameManager>();
            manager.prefabStickmanRagdoll = ragdoll.AddComponent<StickmanRagdoll>();
            manager.prefabEffectDead = effect;
            EngineHost.RegisterResource(null, ragdoll);
            EngineHost.RegisterResource(null, effect);
        });
    }

    /// <summary>An empty level with the persistent managers, and "MenuInGame" loaded over it.</summary>
    public static MenuInGame OpenInGameMenu()
    {
        Open("Level", Managers);
        RegisterInGameMenu();
        SceneManager.LoadScene("MenuInGame", LoadSceneMode.Additive);
        EngineHost.RunFrames(1);
        return Object.FindObjectOfType<MenuInGame>();
    }

    /// <summary>The single tutorial level: the hero, one enemy and Tutorial.</summary>
    public static void RegisterTutorial()
    {
        EngineHost.RegisterScene("Tutorial", () =>
        {
            GameObject hero = Go("Hero", "Hero");
            hero.AddComponent<Rigidbody>();
            hero.AddComponent<HeroTank>().isHero = true;
            Go("Enemy", "Enemy").AddComponent<BaseTank>();
            var tutorial = Wired<Tutorial>("Tutorial");
            foreach (string b in new[] { "JoystickButton", "AttackButton", "AttackArea" })
                tutorial.Get<GameObject>(b).AddComponent<EventTrigger>();
            tutorial.Get<GameObject>("JoystickButton").SetActive(true);
        });
    }

    public static void Tap(GameObject button)
    {
        button.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData());
    }
}
