/*
 * Shows a death panel once the candle inventory reports it is out of candles. Awake wires the
 * restart button and hides the panel. OnEnable subscribes Show to the inventory's OutOfCandles
 * event, but only when the scene has no GameOver object, and OnDisable removes that subscription.
 * Show freezes play by disabling monsters and the player, freeing the cursor and setting time
 * scale to zero, and Restart undoes the time scale and reloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeathUI : MonoBehaviour
{
    public Button restartButton;
    public GameObject panel;

    public static DeathUI instance;

    private CandleInventory inventory;
    /// <summary>
    /// Records whether OnEnable actually subscribed, so OnDisable only removes a handler it added.
    /// </summary>
    private bool subscribedToInventory;
    private bool shown;

    private void Awake()
    {
        instance = this;
        inventory = FindFirstObjectByType<CandleInventory>();

        if (restartButton != null)
        {
            restartButton.onClick.AddListener(Restart);
        }
        else
        {
            Debug.LogError("[DeathUI] Restart button is not assigned.");
        }

        if (panel != null)
            panel.SetActive(false);
        else
            Debug.LogError("[DeathUI] Panel is not assigned.");
    }

    private void OnEnable()
    {
        if (!inventory) inventory = FindFirstObjectByType<CandleInventory>();

        if (inventory && FindFirstObjectByType<GameOver>() == null)
        {
            inventory.OutOfCandles += Show;
            subscribedToInventory = true;
        }
    }

    private void OnDisable()
    {
        if (subscribedToInventory && inventory)
            inventory.OutOfCandles -= Show;
        subscribedToInventory = false;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void Restart()
    {
        // Time.timeScale is global and survives scene loads, so the zero set by Show must be
        // undone here.
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Show()
    {
        if (shown) return;
        shown = true;

        MonsterAI.DisableAll();

        if (panel != null)
            panel.SetActive(true);

        if (PlayerController.instance != null)
        {
            PlayerController.instance.enabled = false;
            PlayerController.instance.SetCursorLocked(false);
        }

        Time.timeScale = 0f;
    }
}
