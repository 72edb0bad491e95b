// Stand-in for UnityEngine.SceneManagement: scenes of the build list that Engine holds; a load switches at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get { return Engine.SceneName(buildIndex); } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.s_activeScene }; }

        public static void LoadScene(string sceneName) { Engine.RequestScene(Engine.SceneIndex(sceneName)); }

        public static void LoadSceneAsync(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
    }
}
