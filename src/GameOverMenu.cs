/*
 * Button handler on the game-over screen that loads the main menu scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenu : MonoBehaviour
{
    public void ReturnToMenu()
    {
        Loader.Load(Loader.Scene.MainMenuScene);
    }
}
