/*
 * Loads a menu scene by its enum name, replacing the current scene.
 */
using UnityEngine.SceneManagement;

public static class SceneUtil
{
    public static void SwitchToScene(Scenes scene)
    {
        SceneManager.LoadScene(scene.ToString());
    }
}
