// Stand-in for the Unity engine's player loop: scenes, frames, coroutines, Invoke, delayed Destroy and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float due; }
        internal class SceneLoad { public string name; public LoadSceneMode mode; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
        internal static List<SceneLoad> pendingLoads = new List<SceneLoad>();
        internal static List<Action> posted = new List<Action>();
        internal static List<string> sceneNames = new List<string>();
        internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static List<Scene> loadedScenes = new List<Scene>();
        internal static Scene dontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        internal static Scene activeScene, targetScene, buildingScene;
        internal static float fixedAccumulator;
        internal static event Action OnReset;

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        static Engine() { ResetState(); }

        internal static void ResetState()
        {
            if (objects != null)
                foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects = new List<GameObject>();
            coroutines = new List<Coroutine>();
            invokes = new List<Invocation>();
            delayedDestroys = new List<KeyValuePair<Object, float>>();
            pendingLoads = new List<SceneLoad>();
            posted = new List<Action>();
            sceneNames = new List<string>();
            builders = new Dictionary<string, Action>();
            resources = new Dictionary<string, Object>();
            activeScene = targetScene = new Scene("", -1);
            buildingScene = null;
            loadedScenes = new List<Scene> { activeScene };
            fixedAccumulator = 0f;
            Time.Reset();
            Physics.Reset();
            OnReset?.Invoke();
        }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToArray(); }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => !b.destroyed && b.enabled && b.awoken).ToArray();
        }

        internal static bool IsBuilding(GameObject go) { return buildingScene != null && go.scene == buildingScene; }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            methodCache[(type, name)] = m;
            return m;
        }

        /// <summary>
        /// Unlike Unity, the first method with that name is taken whatever its parameters: missing
        /// arguments become null and extra ones are dropped, so Call(b, "OnHit", 3, 4) on
        /// OnHit(int) passes just 3.
        /// </summary>
        internal static bool Call(object target, string method, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), method);
            if (m == null) return false;
            int n = m.GetParameters().Length;
            object[] a = n == 0 ? null : Enumerable.Range(0, n).Select(i => args != null && i < args.Length ? args[i] : null).ToArray();
            object r;
            // As in Unity, an exception in a message is logged and the engine carries on.
            try { r = m.Invoke(target, a); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace); return true; }
            if (r is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            return true;
        }

        internal static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in LiveBehaviours()) if (!b.destroyed) Call(b, method, args);
        }

        internal static void Post(Action a) { posted.Add(a); }

        // ---- lifecycle ----
        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.awoken || c.destroyed) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants().ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is Behaviour b)) continue;
                    if (!b.awoken) Wake(b);
                    else if (b.enabled) Call(b, "OnEnable");
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants().ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Coroutine co in coroutines) if (co.owner != null && co.owner.gameObject == g) co.done = true;
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour b && b.awoken && b.enabled) Call(b, "OnDisable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.SelfAndDescendants().Reverse().ToArray())
                {
                    bool wasActive = g.activeInHierarchy;
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c, wasActive);
                    g.destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                foreach (GameObject g in go.SelfAndDescendants().ToArray()) objects.Remove(g);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.awoken)
            {
                if (wasActive && b.enabled) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
            foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
            invokes.RemoveAll(i => i.owner == c);
        }

        // ---- serialized fields and Instantiate ----
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.Name.Contains("<"))
                        yield return f;
        }

        internal static void FillSerialized(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                    && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            Scene target = parent != null ? parent.gameObject.scene : activeScene;
            GameObject copy = CopyObjects(source, map, target);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (!(pair.Key is MonoBehaviour from)) continue;
                foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(pair.Value, CopyValue(f.GetValue(from), map));
            }
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is MonoBehaviour) && !(from is Transform)) CopyPlain(from, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (placed) { copy.transform.position = position; copy.transform.rotation = rotation; }
            if (copy.activeInHierarchy && !IsBuilding(copy)) Activate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyObjects(GameObject source, Dictionary<object, object> map, Scene target)
        {
            Scene keep = targetScene;
            targetScene = target;
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            targetScene = keep;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            Transform st = source.transform;
            // Of a RectTransform only anchoredPosition and sizeDelta carry over; anchors, pivot
            // and its other layout values keep their defaults, unlike Unity, whose Instantiate
            // copies them all.
            if (st is RectTransform srt)
            {
                var rt = copy.AddComponent<RectTransform>();
                rt.anchoredPosition = srt.anchoredPosition;
                rt.sizeDelta = srt.sizeDelta;
            }
            copy.transform.localPosition = st.localPosition;
            copy.transform.localRotation = st.localRotation;
            copy.transform.localScale = st.localScale;
            map[st] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                if (c is Behaviour b && !b.enabled) ((Behaviour)n).isEnabled = false;
                map[c] = n;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyObjects(child.gameObject, map, target);
                cc.transform.SetParent(copy.transform, false);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
            }
            return copy;
        }

        // Non-MonoBehaviour components (colliders, renderers, audio...) copy their public fields as they are.
        static void CopyPlain(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field, private ones too, is copied except readonly fields and those
            // declared on Behaviour, with references into the copied hierarchy pointing at their
            // copies; Unity instead copies each built-in component's serialized state.
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.DeclaringType != typeof(Behaviour) && !f.IsInitOnly) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CopyValue(e, map));
                return list;
            }
            if (t.IsClass && t.IsSerializable && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            return v;
        }

        // ---- scenes ----
        internal static void ApplyLoad(SceneLoad load)
        {
            // A name that was never registered still loads, as an empty scene with build index -1,
            // where Unity logs an error and loads nothing; a registered scene holds only what its
            // builder makes.
            int index = sceneNames.IndexOf(load.name);
            var scene = new Scene(load.name, index);
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in objects.Where(g => g.scene != dontDestroyScene && !g.isAsset && g.transform.parent == null).ToArray())
                    DestroyNow(g);
                loadedScenes.Clear();
                activeScene = scene;
            }
            loadedScenes.Add(scene);
            Scene keepTarget = targetScene;
            targetScene = buildingScene = scene;
            try
            {
                if (builders.TryGetValue(load.name, out Action build)) build();
            }
            finally
            {
                targetScene = keepTarget == null || !loadedScenes.Contains(keepTarget) ? activeScene : keepTarget;
                buildingScene = null;
            }
            foreach (GameObject g in objects.Where(g => g.scene == scene && g.activeInHierarchy).ToArray())
                foreach (Component c in g.components.ToArray()) Wake(c);
        }

        internal static void Unload(Scene scene)
        {
            foreach (GameObject g in objects.Where(g => g.scene == scene && g.transform.parent == null).ToArray()) DestroyNow(g);
            loadedScenes.Remove(scene);
            if (activeScene == scene) activeScene = loadedScenes.FirstOrDefault() ?? new Scene("", -1);
            targetScene = activeScene;
        }

        // ---- frame ----
        internal static void Frame()
        {
            Time.BeginFrame();
            while (pendingLoads.Count > 0)
            {
                SceneLoad load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                ApplyLoad(load);
            }
            List<Action> actions = posted;
            posted = new List<Action>();
            foreach (Action a in actions) a();
            StartAll();
            fixedAccumulator += Time.deltaTime;
            // Frames here last exactly 0.02 s times timeScale rather than real time, so with the
            // default fixedDeltaTime FixedUpdate runs once a frame at timeScale 1, every second
            // frame at 0.5 and never at 0; the 1e-6 keeps float drift from skipping a step.
            while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (MonoBehaviour b in LiveBehaviours()) if (b.isActiveAndEnabled && b.started) Call(b, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                ResumeAll(w => w is WaitForFixedUpdate);
            }
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started) { b.started = true; Call(b, "Start"); }
                if (b.isActiveAndEnabled) Call(b, "Update");
            }
            foreach (GameObject g in LiveObjects()) foreach (AI.NavMeshAgent a in g.GetComponents<AI.NavMeshAgent>()) a.Move(Time.deltaTime);
            foreach (Invocation i in invokes.Where(i => i.due <= Time.time + 1e-5f).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
            }
            ResumeAll(w => w == null || (w is WaitForSeconds ws && ws.seconds <= Time.time + 1e-5f) || (w is Coroutine c && c.done));
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.isActiveAndEnabled && b.started) Call(b, "LateUpdate");
            // With no rendering here, WaitForEndOfFrame resumes straight after LateUpdate in the
            // same frame, where Unity resumes it after the frame is drawn.
            ResumeAll(w => w is WaitForEndOfFrame);
            foreach (var d in delayedDestroys.Where(d => d.Value <= Time.time + 1e-5f).ToArray())
            {
                delayedDestroys.Remove(d);
                DestroyNow(d.Key);
            }
            delayedDestroys.RemoveAll(d => !d.Key);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StartAll()
        {
            foreach (MonoBehaviour b in LiveBehaviours())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
        }

        static void ResumeAll(Func<object, bool> due)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && due(c.waitingFor)) Step(c);
        }

        // Runs a coroutine up to its next yield; WaitForSeconds is turned into its due time.
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                // A thrown exception ends the whole coroutine, nested levels included, and goes to
                // Debug.Log, where Unity logs it as an error.
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) y = new WaitForSeconds(Time.time + ws.seconds);
                c.waitingFor = y;
                return;
            }
        }
    }

    /// <summary>The host's part (what Unity itself does): scenes, resources, frames, input, device state. Not a Unity API.</summary>
    public static class EngineHost
    {
        public static void Reset() { Engine.ResetState(); Input.Reset(); Screen.width = 1920; Screen.height = 1080; Application.platform = RuntimePlatform.LinuxPlayer; }

        public static void RegisterScene(string name, Action builder)
        {
            if (!Engine.sceneNames.Contains(name)) Engine.sceneNames.Add(name);
            Engine.builders[name] = builder;
        }

        /// <summary>Makes obj an asset under that path: it leaves the scene, is active as saved, and never runs.</summary>
        public static void RegisterResource(string path, Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.SelfAndDescendants()) g.isAsset = true;
                go.active = true;
            }
            if (path != null) Engine.resources[path] = obj;
        }

        /// <summary>The layer collision matrix of the project settings: the two layers no longer touch.</summary>
        public static void IgnoreLayerCollision(string a, string b)
        {
            int la = LayerMask.NameToLayer(a), lb = LayerMask.NameToLayer(b);
            Physics.ignoredLayers.Add((la, lb));
            Physics.ignoredLayers.Add((lb, la));
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Time.frameTime - 1e-4)); }

        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetMouse(Vector3 position, bool pressedThisFrame) { Input.mousePosition = position; Input.mouseDown = pressedThisFrame; }
        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetReachability(NetworkReachability r) { Application.internetReachability = r; }
        public static void SetPlatform(RuntimePlatform p) { Application.platform = p; }
        public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }
        public static void SendApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
        public static IEnumerable<GameObject> Objects { get { return Engine.LiveObjects(); } }
        public static GameObject Find(string name) { return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
        public static void Seed(int seed) { Random.rng = new System.Random(seed); }
    }
}
