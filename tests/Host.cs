// The host's part for the tests (what Unity does): fresh engine state, scenes, fields set as the serializer would.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static partial class Host
{
    /// <summary>Fresh engine, fresh save folder, online; static game state is the test's to set.</summary>
    public static void Reset()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        EngineHost.SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        SaveLoad.savesCollection = null;
    }

    /// <summary>Sets a field (any access level, declared on the type or a base) or a property, as Unity's serializer would.</summary>
    public static T Set<T>(this T target, string member, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return target; }
            PropertyInfo p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (p != null) { p.SetValue(target, value); return target; }
        }
        throw new MissingMemberException(target.GetType().Name, member);
    }

    /// <summary>Reads a field or property (any access level).</summary>
    public static T Get<T>(this object target, string member)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
            PropertyInfo p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (p != null) return (T)p.GetValue(target);
        }
        throw new MissingMemberException(target.GetType().Name, member);
    }

    /// <summary>Calls a method (any access level), as a button or the engine would.</summary>
    public static object Call(this object target, string method, params object[] args)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (m != null) return m.Invoke(target, args);
        }
        throw new MissingMethodException(target.GetType().Name, method);
    }

    public static GameObject Go(string name = "Object", string tag = "Untagged", Transform parent = null)
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An inactive object (a hidden panel, or a prefab being built before RegisterResource).</summary>
    public static GameObject Hidden(string name = "Hidden")
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Registers a scene, loads it (single or additive) and runs one frame, so Awake and Start have run.</summary>
    public static void Open(string scene, Action build, bool additive = false)
    {
        EngineHost.RegisterScene(scene, build);
        SceneManager.LoadScene(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        EngineHost.RunFrames(1);
    }

    /// <summary>The persistent managers of the Splash scene, as the start builds them.</summary>
    public static void Managers()
    {
        var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.menusBackgroundMusic = new AudioClip { name = "MenuMusic" };
        sound.gameBackgroundMusic = new[] { new AudioClip { name = "GameMusic" } };
        sound.bgMusicSource = new GameObject("Music").AddComponent<AudioSource>();
        sound.soundSource = new GameObject("Sounds").AddComponent<AudioSource>();
        new GameObject("OthersManager").AddComponent<OthersManager>();
        new GameObject("LevelProgressManager").AddComponent<LevelProgressManager>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        new GameObject("ShadowChanger").AddComponent<ShadowChanger>().Set("barrelShadowMat", new Material()).Set("robotShadowMat", new Material());
        new GameObject("Purchaser").AddComponent<Purchaser>();
    }
}
