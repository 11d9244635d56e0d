/*
 * In-game pause controller. Escape or the buttons switch between playing and paused. Pausing
 * raises the static SaveRequested event, shows the panel, disables the listed scripts and the
 * first-person controls, stops time and frees the cursor; ContinueGame undoes each step. Restart
 * hands the checkpoint, or null, to SaveSystem as pending and reloads the active scene, and Exit
 * raises SaveRequested again and loads the main menu.
 */
using StarterAssets;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [Header("Кнопки (перетащите из Hierarchy)")]
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private Button restartButton;

    [SerializeField]
    private Button mainMenuButton;

    [Header("Панель")]
    [SerializeField]
    private GameObject pausePanel;

    [Tooltip("Дополнительные скрипты, которые отключаются на время паузы")]
    [SerializeField]
    private MonoBehaviour[] disableWhilePaused;

    [Header("Starter Assets")]
    [Tooltip("Компонент Starter Assets Inputs с объекта Player (FirstPersonController отключится сам)")]
    [SerializeField]
    private StarterAssetsInputs starterInputs;

    [Header("Сцены")]
    [SerializeField]
    private string mainMenuScene = "MainMenu";

    [Header("Поведение")]
    [SerializeField]
    private bool allowEscapeKey = true;

    [Tooltip("Блокировать курсор при возврате в игру (вид от первого лица)")]
    [SerializeField]
    private bool lockCursorOnResume = true;

    /// <summary>Fires when the game is paused and before exiting to the main menu, so progress can be saved.</summary>
    public static event System.Action SaveRequested;

    /// <summary>
    /// Guards OpenMenu and ContinueGame, so repeated calls do nothing and SaveRequested fires once
    /// per pause.
    /// </summary>
    public bool IsPaused { get; private set; }

    private void Awake()
    {
        if (continueButton)
        {
            continueButton.onClick.AddListener(ContinueGame);
        }
        if (restartButton)
        {
            restartButton.onClick.AddListener(RestartFromCheckpoint);
        }
        if (mainMenuButton)
        {
            mainMenuButton.onClick.AddListener(ExitToMainMenu);
        }

        if (!starterInputs)
        {
            Debug.LogWarning("PauseMenu: поле Starter Inputs не назначено, управление на паузе блокироваться не будет", this);
        }
    }

    private void Start()
    {
        // timeScale is global and survives scene loads, so each scene start unfreezes time and
        // hides the panel.
        Time.timeScale = 1f;
        if (pausePanel)
        {
            pausePanel.SetActive(false);
        }
    }

    private void Update()
    {
        if (allowEscapeKey && EscapePressed())
        {
            Toggle();
        }
    }

    private bool EscapePressed()
    {
        // Keyboard.current is null when no keyboard is connected, which simply reads as not
        // pressed.
        return Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame;
    }

    public void OpenMenu()
    {
        if (IsPaused)
        {
            return;
        }

        IsPaused = true;
        // Raised before anything is disabled or time stops, so subscribers act on the
        // still-running game.
        SaveRequested?.Invoke();

        if (pausePanel)
        {
            pausePanel.SetActive(true);
        }

        foreach (MonoBehaviour script in disableWhilePaused)
        {
            if (script)
            {
                script.enabled = false;
            }
        }

        SetPlayerControl(false);

        // Update still runs at zero timeScale, which is why Escape can still resume; physics and
        // scaled deltaTime stop.
        Time.timeScale = 0f;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void ContinueGame()
    {
        if (!IsPaused)
        {
            return;
        }

        IsPaused = false;

        if (pausePanel)
        {
            pausePanel.SetActive(false);
        }

        // Every listed script is enabled on resume, whatever its state was before the pause.
        foreach (MonoBehaviour script in disableWhilePaused)
        {
            if (script)
            {
                script.enabled = true;
            }
        }

        SetPlayerControl(true);

        Time.timeScale = 1f;

        if (lockCursorOnResume)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    /// <summary>Restart button: returns the player to the checkpoint or to the scene start.</summary>
    public void RestartFromCheckpoint()
    {
        Debug.Log("PauseMenu: перезапуск с чекпоинта");

        SaveData checkpoint = SaveSystem.LoadCheckpoint();
        // An unusable checkpoint is deleted and treated as absent, so the pending save becomes
        // null.
        if (!SaveSystem.IsValid(checkpoint))
        {
            SaveSystem.DeleteCheckpoint();
            checkpoint = null;
        }
        Debug.Log(checkpoint == null
            ? "PauseMenu: чекпоинта нет, начнём с начала"
            : $"PauseMenu: загружаем чекпоинт pos=({checkpoint.posX:F1}, {checkpoint.posY:F1}, {checkpoint.posZ:F1})");

        SaveSystem.ResetProgressToCheckpoint();
        SaveSystem.SetPending(checkpoint);

        // The reload skips ContinueGame, so the pause flag, time and cursor are restored here; the
        // panel and scripts come back with the reloaded scene.
        IsPaused = false;
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Reloads by build index, so the current scene restarts whatever its name.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>Toggles the FirstPersonController and the Starter Assets Inputs when pausing.</summary>
    private void SetPlayerControl(bool active)
    {
        if (!starterInputs)
        {
            return;
        }

        FirstPersonController controller = starterInputs.GetComponent<FirstPersonController>();
        if (controller)
        {
            controller.enabled = active;
        }

        starterInputs.cursorInputForLook = active;
        starterInputs.cursorLocked = active && lockCursorOnResume;
        // Zeroing look drops the last mouse delta, so the camera does not jump when control
        // returns.
        starterInputs.look = Vector2.zero;
    }

    public void Toggle()
    {
        if (IsPaused)
        {
            ContinueGame();
        }
        else
        {
            OpenMenu();
        }
    }

    public void ExitToMainMenu()
    {
        // Exiting from the pause panel therefore raises the event a second time.
        SaveRequested?.Invoke();

        Time.timeScale = 1f;
        IsPaused = false;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        SceneManager.LoadScene(mainMenuScene);
    }

    private void OnDestroy()
    {
        if (continueButton)
        {
            continueButton.onClick.RemoveListener(ContinueGame);
        }
        if (restartButton)
        {
            restartButton.onClick.RemoveListener(RestartFromCheckpoint);
        }
        if (mainMenuButton)
        {
            mainMenuButton.onClick.RemoveListener(ExitToMainMenu);
        }

        // Keeps a paused menu that is destroyed from leaving time frozen for the next scene.
        Time.timeScale = 1f;
    }
}
