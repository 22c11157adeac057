// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders in EngineLoop.Scenes.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene s_ActiveScene;

        public static Scene GetActiveScene() { return s_ActiveScene; }

        /// <summary>Destroys the roots not kept with DontDestroyOnLoad and builds the named scene.</summary>
        public static void LoadScene(string sceneName) { EngineLoop.LoadScene(sceneName); }
    }
}
