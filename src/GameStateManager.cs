/*
 * Decides which UI panel is visible and whether game time runs, reacting to Escape and to
 * inventory, game-start, level-up, level-up choice and player-death events. Every transition goes
 * through StateChanged, which sets Time.timeScale, rewrites the four flag fields and shows one
 * panel while hiding the ones that compete with it. The flags gate later transitions: while
 * gameOver or levelUp is set, Escape, the inventory toggle, Pause and Settings do nothing, and a
 * level-up after game over is ignored. The event subscriptions are made in Start, so the
 * inventory, game-start and XP singletons and the player's DefensiveStats must exist by then.
 */
using UnityEngine;

public class GameStateManager : MonoBehaviour
{
    [SerializeField] private GameObject gameOverUI;
    [SerializeField] private GameObject LevelUpUI;
    [SerializeField] private GameObject inventoryUI;
    [SerializeField] private GameObject playerTraits;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private GameObject settingsMenu;

    [SerializeField] private GameObject player;
    private DefensiveStats component;

    /// <summary>
    /// StateChanged handles only GamePlaying, GameOver, LevelUp, InInventory, InPaused and
    /// InSettings; passing ChooseWeapon or InCombat changes nothing, because the switch has no
    /// default.
    /// </summary>
    enum State
    {
        ChooseWeapon,
        InInventory,
        InPaused,
        InSettings,
        InCombat,
        GamePlaying,
        GameOver,
        LevelUp
    }


    /// <summary>
    /// These flags mirror the current state; each handled case of StateChanged sets all four, so at
    /// most one of them is true at a time.
    /// </summary>
    private bool gameOver = false;
    private bool levelUp = false;
    private bool inInventory = false;
    private bool isPaused = false;



    private void Start()
    {
        InventoryUI.Instance.OnInventoryOpened += InventoryUI_OnInventoryOpened;
      
        component = player.GetComponent<DefensiveStats>();
        component.OnDeathStatus += Player_OnDeathStatus;

        BeginGame.Instance.OnGameStarted += BeginGame_OnGameStarted;

        XPManager.Instance.OnLevelUp += XpManager_OnLevelUp;
        XPManager.Instance.OnChoiceMade += XpManager_OnChoiceMade;
    }






    private void Show(GameObject UI)
    {
        UI.SetActive(true);
    }
    private void Hide(GameObject UI)
    {
        UI.SetActive(false);
    }


    private void Update()
    {
        // The outer if has no braces, so it guards the whole pause/resume if-else and Escape is
        // ignored during game over or level-up. Otherwise Escape resumes play when isPaused is
        // set, which also holds in settings, and opens the pause menu otherwise, including from
        // the inventory.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(gameOver == false && levelUp == false)
            if (isPaused == false)
            {
                Pause(); // Pause the game
            }
            else
            {
                StateChanged(State.GamePlaying);
            }
        }
    }
    /// <summary>
    /// Every handled state freezes time with timeScale 0 except GamePlaying, which restores 1, so
    /// leaving any menu has to go through GamePlaying to unfreeze the game.
    /// </summary>
    private void StateChanged(State state)
    {
        switch (state)
        {
            case State.GamePlaying:
                Time.timeScale = 1.0f;
                inInventory = false;
                isPaused = false;
                levelUp = false;
                gameOver = false;
                Hide(inventoryUI);
                Hide(pauseMenu);
                Hide(settingsMenu);
                Hide(LevelUpUI);
                Show(playerTraits);
                break;

            case State.GameOver:
                Time.timeScale = 0f;
                inInventory = false;
                isPaused = false;
                levelUp = false;
                gameOver = true;
                Hide(inventoryUI);
                Hide(playerTraits);
                Hide(pauseMenu);
                Hide(settingsMenu);
                Show(gameOverUI);
                break;

            case State.LevelUp:
                Time.timeScale = 0f;
                inInventory = false;
                isPaused = false;
                levelUp = true;
                gameOver = false;
                Hide(inventoryUI);
                Hide(playerTraits);
                Hide(pauseMenu);
                Hide(settingsMenu);
                Show(LevelUpUI);
                break;
            case State.InInventory:
                Time.timeScale = 0f;
                inInventory = true;
                isPaused = false;
                levelUp = false;
                gameOver = false;
                Hide(playerTraits);
                Hide(pauseMenu);
                Hide(settingsMenu);
                Show(inventoryUI);
                break;

            case State.InPaused:
                Time.timeScale = 0f;
                inInventory = false;
                isPaused = true;
                levelUp = false;
                gameOver = false;
                Hide(inventoryUI);
                Hide(playerTraits);
                Hide(settingsMenu);
                Show(pauseMenu);
                break;

            case State.InSettings:
                inInventory = false;
                isPaused = true;
                levelUp = false;
                gameOver = false;
                Time.timeScale = 0f;
                Hide(inventoryUI);
                Hide(playerTraits);
                Hide(pauseMenu);
                Show(settingsMenu);
                break;
        }
    }
    /// <summary>
    /// The ifs are chained without braces, so the else pairs with the innermost if. The toggle runs
    /// only when the game is not over, not levelling up and not paused; there it opens the
    /// inventory if it is closed and returns to play if it is open.
    /// </summary>
    private void InventoryUI_OnInventoryOpened(object sender, System.EventArgs e)
    {
        if(gameOver == false)
        if(levelUp == false)
        if(isPaused == false)
        if (inInventory == false)
        {
            StateChanged(State.InInventory);
        }
        else
        {
            StateChanged(State.GamePlaying);
        }
    }
    private void BeginGame_OnGameStarted(object sender, System.EventArgs e)
    {
        StateChanged(State.GamePlaying);
    }
    private void XpManager_OnLevelUp(object sender, System.EventArgs e)
    {
        Debug.Log("LevelUp");
        // A level-up that arrives after the player died is dropped, so the game-over screen stays
        // up.
        if(gameOver == false)
        StateChanged(State.LevelUp);
    }
    private void XpManager_OnChoiceMade(object sender, System.EventArgs e)
    {
        // Resumes play after the level-up choice, which also clears every flag.
        StateChanged(State.GamePlaying);
    }




    /// <summary>
    /// Public entry to the pause state, with the same game-over and level-up gating as Escape.
    /// </summary>
    public void Pause()
    {
        if(gameOver == false)
        if(levelUp == false)
        StateChanged(State.InPaused);

    }
    /// <summary>
    /// Settings keeps time frozen and sets isPaused, so a later Escape resumes play directly
    /// instead of going back to the pause menu.
    /// </summary>
    public void Settings()
    {

        if (gameOver == false)
            if (levelUp == false)
        StateChanged(State.InSettings);
    }

    public void GamePlaying()
    {
        // Unconditional resume; unlike Pause and Settings it ignores every flag.
        StateChanged(State.GamePlaying);
    }

    private void Player_OnDeathStatus(object sender, DefensiveStats.OnDeathStatusEventArgs e)
    {
       
        // The game-over state is entered first, then the object named SaveManager is looked up and
        // its SaveSerial resets the saved game.
        StateChanged(State.GameOver);
        GameObject.Find("SaveManager").GetComponent<SaveSerial>().ResetGame();
    }
}
