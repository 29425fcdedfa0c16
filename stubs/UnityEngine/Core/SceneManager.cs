// Stand-in for the game engine (UnityEngine.SceneManagement): scenes that the host registers, by index and by name.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name
        {
            get { return Engine.SceneNames.TryGetValue(handle, out string n) ? n : null; }
        }

        public int buildIndex
        {
            get { return Engine.SceneIndices.TryGetValue(handle, out int i) ? i : -1; }
        }

        public bool isLoaded
        {
            get { return Engine.LoadedScenes.Contains(this) || this == Engine.DontDestroyScene; }
        }

        public bool IsValid()
        {
            return handle != 0;
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return Engine.RootsOf(this).ToArray();
        }

        public bool Equals(Scene other)
        {
            return handle == other.handle;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene s && Equals(s);
        }

        public override int GetHashCode()
        {
            return handle;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next)
        {
            activeSceneChanged?.Invoke(previous, next);
        }

        public static int sceneCount
        {
            get { return Engine.LoadedScenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return Engine.ActiveScene;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!Engine.LoadedScenes.Contains(scene))
            {
                return false;
            }
            Engine.SetActive(scene);
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return Engine.LoadedScenes[index];
        }

        public static Scene GetSceneByName(string name)
        {
            return Engine.LoadedScenes.FirstOrDefault(s => s.name == name);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestLoad(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestLoad(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.RequestLoad(sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Engine.RequestLoad(sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Engine.RequestLoad(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestLoad(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.RequestLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return Engine.RequestLoad(sceneBuildIndex, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Engine.RequestUnload(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return Engine.RequestUnload(scene);
        }
    }
}
