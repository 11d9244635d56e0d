/*
 * Main-menu controller for starting play. On enable it checks the stored progress and shows or
 * hides Continue. Continue reloads that progress, registers it with SaveSystem as pending and
 * loads its scene, while New Game wipes saved data, clears the pending slot and loads the
 * configured scene. Both routes end in LoadGame, which checks the scene, resets the time scale and
 * loads through the SlimUI loading screen or directly.
 */
using SlimUI.ModernMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuPlay : MonoBehaviour
{
    [Header("Кнопки (перетащите из Hierarchy)")]
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private Button newGameButton;

    [Header("Сцена")]
    [Tooltip("Имя игровой сцены (должна быть в File > Build Profiles)")]
    [SerializeField]
    private string gameScene = "SampleScene";

    [Header("Настройки")]
    [Tooltip("true: кнопка Continue скрыта без сохранения; false: она видна, но неактивна")]
    [SerializeField]
    private bool hideContinueWithoutSave = true;

    [Tooltip("UIMenuManager из SlimUI: его экран загрузки с прогресс-баром")]
    [SerializeField]
    private UIMenuManager menuManager;

    private void Awake()
    {
        // Missing buttons only log a warning; the matching listener is not added, and OnDestroy
        // checks the same fields before removing.
        if (!continueButton)
        {
            Debug.LogWarning("MainMenuPlay: не назначена Continue Button", this);
        }
        if (!newGameButton)
        {
            Debug.LogWarning("MainMenuPlay: не назначена New Game Button", this);
        }

        if (continueButton)
        {
            continueButton.onClick.AddListener(OnContinue);
        }
        if (newGameButton)
        {
            newGameButton.onClick.AddListener(OnNewGame);
        }
    }

    private void OnEnable()
    {
        // Runs after Awake and again on every re-enable, so Continue reflects whatever progress is
        // stored at that moment.
        RefreshButtons();
    }

    /// <summary>Enables or disables the Continue button depending on whether the save exists.</summary>
    private void RefreshButtons()
    {
        if (!continueButton)
        {
            return;
        }

        // A save must both load and pass IsValid; anything else leaves Continue unavailable.
        bool hasSave = SaveSystem.IsValid(SaveSystem.LoadProgress());
        Debug.Log($"MainMenuPlay: сохранение {(hasSave ? "найдено" : "не найдено")} ({SaveSystem.ProgressPath})");

        if (hideContinueWithoutSave)
        {
            continueButton.gameObject.SetActive(hasSave);
        }
        else
        {
            continueButton.interactable = hasSave;
        }
    }

    /// <summary>Continue: loads the game with the player restored to the saved position and puzzle state.</summary>
    private void OnContinue()
    {
        Debug.Log("MainMenuPlay: нажата Continue");

        SaveData save = SaveSystem.LoadProgress();
        if (!SaveSystem.IsValid(save))
        {
            Debug.LogWarning("MainMenuPlay: сохранения нет или оно повреждено");
            // An unusable save is removed so later refreshes stop offering it; the click itself
            // does nothing further.
            SaveSystem.DeleteProgress();
            return;
        }

        SaveSystem.SetPending(save);
        // A save with an empty scene name falls back to the configured scene, e.g. "" becomes
        // "SampleScene" by default.
        LoadGame(string.IsNullOrEmpty(save.sceneName) ? gameScene : save.sceneName);
    }

    /// <summary>New Game: deletes the old save and starts the loaded scene from its starting position.</summary>
    private void OnNewGame()
    {
        Debug.Log("MainMenuPlay: нажата New Game");

        SaveSystem.DeleteAll();
        // Clearing the pending slot keeps a save set by an earlier Continue from being applied to
        // the new game.
        SaveSystem.SetPending(null);
        LoadGame(gameScene);
    }

    /// <summary>Loads a game scene, through the SlimUI loading screen when available.</summary>
    private void LoadGame(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("MainMenuPlay: имя игровой сцены пустое (поле Game Scene)", this);
            return;
        }

        // Checks that the scene is in the build, so a wrong name logs an error and leaves the menu
        // usable.
        if (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            Debug.LogError(
                $"MainMenuPlay: сцена '{sceneName}' не найдена. Добавьте её в File > Build Profiles и проверьте имя",
                this);
            return;
        }

        // timeScale is global and survives scene loads; resetting it keeps a game left while
        // paused from starting frozen.
        Time.timeScale = 1f;

        if (menuManager)
        {
            menuManager.LoadScene(sceneName);
            return;
        }

        Debug.LogWarning("MainMenuPlay: не назначен Menu Manager, загрузка без прогресс-бара", this);
        SceneManager.LoadScene(sceneName);
    }

    private void OnDestroy()
    {
        if (continueButton)
        {
            continueButton.onClick.RemoveListener(OnContinue);
        }
        if (newGameButton)
        {
            newGameButton.onClick.RemoveListener(OnNewGame);
        }
    }
}
