/*
 * Thin wrappers over SceneManager.LoadScene: load a scene by name, or reload the active scene by
 * its name.
 */
using UnityEngine.SceneManagement;

public static class MySceneLoader
{
    public static void LoadLevel(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    // the active scene again
    public static void Reload()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
