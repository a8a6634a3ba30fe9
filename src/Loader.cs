using UnityEngine;
using UnityEngine.SceneManagement;

public static class Loader
{
    public enum Scene
    {
        MainMenuScene,
        DungeonScene,
        LoadingScene
    }

    private static Scene targetScene;

    /// <summary>
    /// Goes through the loading scene first. The target is kept in a static field so it survives
    /// the scene change.
    /// </summary>
    public static void Load(Scene targetScene)
    {
        // Leaving a paused or game-over screen must not carry its stopped time into the next scene.
        Time.timeScale = 1f;
        Loader.targetScene = targetScene;
        SceneManager.LoadScene(Scene.LoadingScene.ToString());
    }

    public static void LoaderCallback()
    {
        SceneManager.LoadScene(targetScene.ToString());
    }
}
