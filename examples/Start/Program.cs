// The start: plays the part Unity itself plays when the game launches. It builds the first scene
// ("Splash" with the persistent managers) and the "MainMenu" scene, loads "Splash" and runs frames.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    // As Unity's serializer would: sets a private [SerializeField] field.
    static void SetField(object target, string field, object value)
    {
        // Looks the field up by name on the object's runtime type at any access level; a name that
        // does not match makes GetField return null, so SetValue then throws a
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        // Panels start inactive; after the frames have run, Main reports whether PanelMainMenu was
        // switched on.
        panel.SetActive(false);
        return panel;
    }

    static void BuildSplash()
    {
        new GameObject("Splash").AddComponent<Splash>();
        var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.menusBackgroundMusic = new AudioClip { name = "MenuMusic" };
        sound.bgMusicSource = new GameObject("Music").AddComponent<AudioSource>();
        sound.soundSource = new GameObject("Sounds").AddComponent<AudioSource>();
        new GameObject("OthersManager").AddComponent<OthersManager>();
        new GameObject("LevelProgressManager").AddComponent<LevelProgressManager>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        var shadows = new GameObject("ShadowChanger").AddComponent<ShadowChanger>();
        // These two fields cannot be assigned directly from here the way the sound manager's were,
        // so they go through SetField.
        SetField(shadows, "barrelShadowMat", new Material());
        SetField(shadows, "robotShadowMat", new Material());
        new GameObject("Purchaser").AddComponent<Purchaser>();
    }

    static void BuildMainMenu()
    {
        var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        menu.panelMainMenu = Panel("PanelMainMenu");
        menu.panelShop = Panel("PanelShop");
        menu.panelCoop = Panel("PanelCoop");
        menu.panelJoining = Panel("PanelJoining");
        menu.panelNoInternet = Panel("PanelNoInternet");
        menu.HERO = new GameObject("HERO");
        menu.iconSoundOn = new GameObject("IconSoundOn");
        menu.iconSoundOff = new GameObject("IconSoundOff");
        menu.iconMusicOn = new GameObject("IconMusicOn");
        menu.iconMusicOff = new GameObject("IconMusicOff");
        // Each count field holds an array of Text; one element each gives the menu a label to
        // write its count into.
        SetField(menu, "textCountDH", new[] { new GameObject("CountDH").AddComponent<Text>() });
        SetField(menu, "textCountRes", new[] { new GameObject("CountRes").AddComponent<Text>() });
    }

    static void Main()
    {
        // The data folder sits next to the executable, so a later run finds the files an earlier
        // one wrote.
        EngineHost.PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        // Checked before the Splash scene loads, because running the scenes below can create
        // OtherInfo.gd.
        bool hadSettings = File.Exists(Path.Combine(EngineHost.PersistentDataPath, "OtherInfo.gd"));
        // Both builders are registered before LoadScene, so each scene name already has its
        // contents when it is loaded.
        EngineHost.RegisterScene("Splash", BuildSplash);
        EngineHost.RegisterScene("MainMenu", BuildMainMenu);
        SceneManager.LoadScene("Splash");
        // Every value printed below is read after these four seconds of frames.
        EngineHost.RunSeconds(4f);

        MainMenu menu = UnityEngine.Object.FindObjectOfType<MainMenu>();
        Console.WriteLine("Settings file: " + (hadSettings ? "read back from an earlier run" : "written on this first run"));
        Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
        // When no MainMenu exists or its main panel is inactive, the static currentPanel is
        // printed instead of "main menu".
        Console.WriteLine("Panel shown: " + (menu != null && menu.panelMainMenu.activeSelf ? "main menu" : MainMenu.currentPanel.ToString()));
        Console.WriteLine("Menu music playing: " + SoundManager.instance.bgMusicSource.isPlaying);
    }
}
