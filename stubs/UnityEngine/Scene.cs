// Stands in for UnityEngine.SceneManagement: scenes are the builders the start registers with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
