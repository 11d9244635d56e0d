/*
 * Shows the game-over panel when CandleInventory raises OutOfCandles. It disables monsters, the
 * pause menu and the player controller, then freezes time and frees the cursor. The restart button
 * reloads the current scene from the saved checkpoint; the menu button resets progress and loads
 * the menu scene. Both buttons set timeScale back to 1 before loading, undoing the freeze from
 * Show.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using StarterAssets;

public class GameOver : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private CandleInventory inventory;
    [SerializeField] private GameObject gameOverPanel;
    [SerializeField] private Button restartButton;
    [SerializeField] private Button mainMenuButton;
    [SerializeField] private PauseMenu pauseMenu;
    [SerializeField] private FirstPersonController controller;
    [SerializeField] private string mainMenuScene = "MainMenu";

    private void Awake()
    {
        if (!inventory)
        {
            // The lookup happens in Awake, which runs before OnEnable on the same object, so the
            // OutOfCandles subscription can use the found inventory.
            inventory = FindFirstObjectByType<CandleInventory>();
        }

        if (gameOverPanel)
        {
            gameOverPanel.SetActive(false);
        }

        if (restartButton)
        {
            restartButton.onClick.AddListener(RestartFromCheckpoint);
        }

        if (mainMenuButton)
        {
            mainMenuButton.onClick.AddListener(ToMainMenu);
        }
    }

    private void OnEnable()
    {
        if (inventory)
        {
            inventory.OutOfCandles += Show;
        }
    }

    private void OnDisable()
    {
        if (inventory)
        {
            inventory.OutOfCandles -= Show;
        }
    }

    private void Show()
    {
        MonsterAI.DisableAll();

        if (gameOverPanel)
        {
            gameOverPanel.SetActive(true);
        }

        if (pauseMenu)
        {
            pauseMenu.enabled = false;
        }

        if (controller)
        {
            controller.enabled = false;
        }

        // A timeScale of 0 makes Time.deltaTime zero, which stalls deltaTime-driven updates such
        // as the burn timer and door swings while the panel is shown.
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void RestartFromCheckpoint()
    {
        Debug.Log("GameOver: перезапуск с чекпоинта");

        SaveData cp = SaveSystem.LoadCheckpoint();
        if (!SaveSystem.IsValid(cp))
        {
            SaveSystem.DeleteCheckpoint();
            // An invalid checkpoint is deleted and a null pending load is passed on, the case the
            // next log reports as starting from the beginning.
            cp = null;
        }

        Debug.Log(cp == null
            ? "GameOver: чекпоинта нет, начнём с начала"
            : $"GameOver: загружаем чекпоинт pos=({cp.posX:F1}, {cp.posY:F1}, {cp.posZ:F1})");

        SaveSystem.ResetProgressToCheckpoint();
        SaveSystem.SetPending(cp);

        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Reloading by build index restarts the same scene; Flame and Checkpoint read
        // SaveSystem.PendingLoad in their Awake.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void ToMainMenu()
    {
        SaveSystem.ResetProgressToCheckpoint();
        Time.timeScale = 1f;
        SceneManager.LoadScene(mainMenuScene);
    }
}
