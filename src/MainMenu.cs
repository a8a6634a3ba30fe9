/*
 * Button handlers for the main menu that start the dungeon scene, reload the menu, quit the
 * application or toggle fullscreen.
 */
using UnityEngine;
using TMPro;

public class MainMenu : MonoBehaviour
{
    public void PlayGame()
    {
        Loader.Load(Loader.Scene.DungeonScene);
    }

    public void ReturnToMenu()
    {
        Loader.Load(Loader.Scene.MainMenuScene);
    }

    public void QuitGame()
    {
        Debug.Log("QUIT!");
        // Has no effect when run inside the editor.
        Application.Quit();
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }

}
