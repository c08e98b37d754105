// Stand-in for UnityEngine.SceneManagement: scenes built by the host's registered builders, loaded at the next frame.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public sealed class Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public class AsyncOperation : YieldInstruction { }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Engine.activeScene; }
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { Engine.pendingLoads.Add(new Engine.SceneLoad { name = name, mode = mode }); }
        public static void LoadScene(int buildIndex) { LoadScene(Engine.sceneNames[buildIndex], LoadSceneMode.Single); }
        public static void LoadScene(int buildIndex, LoadSceneMode mode) { LoadScene(Engine.sceneNames[buildIndex], mode); }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            Scene s = Engine.loadedScenes.FirstOrDefault(x => x.name == name);
            // The scene is unloaded at once and an unknown name still gets an operation here,
            // while Unity unloads over later frames and returns null for an invalid scene.
            if (s != null) Engine.Unload(s);
            return new AsyncOperation();
        }
    }
}
