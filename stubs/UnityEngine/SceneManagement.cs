// Stand-in for UnityEngine.SceneManagement: scenes are named groups of root objects. Loads and unloads
// finish on the next frame (see Engine.RunSceneOps); a loaded scene's objects come from the builder the
// host registered under its name, and a name with no builder is not in the build: it logs an error.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal SceneData data;

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { data = Engine.activeScene };

        public static Scene GetSceneByName(string name) => new Scene { data = Engine.loadedScenes.FirstOrDefault(s => s.name == name) };

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Engine.activeScene = scene.data;
            return true;
        }

        /// <summary>
        /// Replaces every loaded scene, keeping DontDestroyOnLoad objects.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, mode);

        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.QueueUnload(scene.data);
    }
}
