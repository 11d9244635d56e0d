/*
 * Saves and restores the player's position, view angles, remaining flame time and candle count
 * through SaveSystem. Awake resolves references, and Start does one of three things: applies a
 * pending load, writes an initial checkpoint for a fresh scene, or restores the checkpoint order
 * counter from an existing checkpoint file. Progress saves happen when the pause menu raises
 * SaveRequested and on application quit, and checkpoint saves come from callers of
 * SaveCheckpointAt. Neither path records a lost state (flame out or no candles); a progress save
 * in that state instead rolls the progress file back to the checkpoint.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSaveManager : MonoBehaviour
{
    [Header("Ссылки (если пусто, найдутся сами)")]
    [SerializeField] private Transform player;
    [SerializeField] private Flame flame;
    [SerializeField] private CandleInventory inventory;

    [Header("Настройки")]
    [Tooltip("Скрыть и заблокировать курсор при старте сцены (вид от первого лица)")]
    [SerializeField] private bool lockCursorOnStart = true;

    /// <summary>
    /// Source and target for camera pitch; when absent, pitch is saved as zero and never restored.
    /// </summary>
    private StarterAssets.FirstPersonController controller;

    private void Awake()
    {
        if (!player)
        {
            Debug.LogWarning("GameSaveManager: не назначен Player, сохранение работать не будет", this);
        }
        else
        {
            // The saved transform must be the one that moves, so Player is redirected to whichever
            // object holds the CharacterController, searching the object itself, then its parents,
            // then its children.
            CharacterController cc = player.GetComponent<CharacterController>();

            if (!cc) cc = player.GetComponentInParent<CharacterController>();
            if (!cc) cc = player.GetComponentInChildren<CharacterController>();

            if (!cc)
                Debug.LogWarning($"GameSaveManager: на '{player.name}' и рядом с ним нет CharacterController. " +
                                 "Перетащите в поле Player объект, который двигается", this);

            if (cc && cc.transform != player)
            {
                Debug.LogWarning($"GameSaveManager: в поле Player указан '{player.name}', " +
                                 $"а двигается '{cc.name}'. Использую '{cc.name}'.", this);
                player = cc.transform;
            }
        }

        if (!flame) flame = FindFirstObjectByType<Flame>();
        if (!flame) Debug.LogWarning("GameSaveManager: в сцене нет Flame, время свечи не сохранится", this);

        if (!inventory) inventory = FindFirstObjectByType<CandleInventory>();

        if (player)
        {
            controller = player.GetComponent<StarterAssets.FirstPersonController>();
            if (!controller)
                Debug.LogWarning($"GameSaveManager: на '{player.name}' нет FirstPersonController, наклон камеры (pitch) не сохранится", this);
        }
    }

    private void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable keeps the static event from calling a
        // disabled or destroyed manager.
        PauseMenu.SaveRequested += SaveProgress;
    }

    private void OnDisable()
    {
        PauseMenu.SaveRequested -= SaveProgress;
    }

    private void Start()
    {
        SaveData pending = SaveSystem.PendingLoad;

        // A pending load takes priority over the checkpoint, and clearing it after applying means
        // a later reload of the scene does not apply the same data again.
        if (pending != null)
        {
            Apply(pending);
            SaveSystem.PendingLoad = null;
            Debug.Log("GameSaveManager: сохранение загружено");
        }
        else if (!SaveSystem.HasCheckpoint)
        {
            SaveSystem.CheckpointOrder = 0;
            // With no checkpoint file yet, the spawn position becomes checkpoint zero, with level
            // pitch.
            SaveCheckpointAt(player ? player.position : Vector3.zero, player ? player.eulerAngles.y : 0f, 0f);
        }
        else
        {
            SaveData cp = SaveSystem.LoadCheckpoint();
            // Only the order counter is restored here; the player stays at the scene's spawn
            // point.
            if (cp != null) SaveSystem.CheckpointOrder = cp.checkpointOrder;
        }

        if (lockCursorOnStart)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    [ContextMenu("Test: Save progress")]
    public void SaveProgress()
    {
        if (!player)
        {
            Debug.LogWarning("GameSaveManager: сохранение пропущено, не назначен Player", this);
            return;
        }

        // Saving a lost state would resume straight into death, so the progress file is rolled
        // back to the checkpoint, or deleted if the checkpoint is not valid.
        if (IsLost())
        {
            SaveSystem.ResetProgressToCheckpoint();
            return;
        }

        SaveData data = BuildData(player.position, player.eulerAngles.y,
            controller ? controller.Pitch : 0f);

        SaveSystem.SaveProgress(data);
        Debug.Log($"GameSaveManager: промежуточное сохранение. " +
                  $"pos={data.posX:F1},{data.posY:F1},{data.posZ:F1}, свеча={data.flameRemaining:F0} с, свечей={data.candleCount}");
    }

    public void SaveCheckpointAt(Vector3 position, float yaw, float pitch)
    {
        if (IsLost()) return;

        SaveData data = BuildData(position, yaw, pitch);

        // A checkpoint stores a full candle: flameRemaining is replaced by the total burn duration
        // rather than the time currently left.
        if (flame) data.flameRemaining = flame.BurnDuration;

        SaveSystem.SaveCheckpoint(data);
        Debug.Log($"GameSaveManager: чекпоинт сохранён. pos={position}, " +
                  $"свеча={data.flameRemaining:F0} с (новая), свечей={data.candleCount}, " +
                  $"подобрано={data.pickedCandles.Count}, чекпоинтов={data.usedCheckpoints.Count}");
    }

    private bool IsLost()
    {
        // Lost means the flame reports burned out or has zero or less time left, or the inventory
        // holds no candles; a missing flame or inventory does not count as lost.
        if (flame && (flame.BurnedOut || flame.Remaining <= 0f)) return true;
        if (inventory && inventory.Count <= 0) return true;
        return false;
    }

    private SaveData BuildData(Vector3 position, float yaw, float pitch)
    {
        // The picked-candle and used-checkpoint sets are copied into new lists, so the saved data
        // is a snapshot that later pickups do not change.
        return new SaveData
        {
            sceneName = SceneManager.GetActiveScene().name,
            posX = position.x,
            posY = position.y,
            posZ = position.z,
            yaw = yaw,
            pitch = pitch,
            flameRemaining = flame ? flame.Remaining : 0f,
            candleCount = inventory ? inventory.Count : 0,
            pickedCandles = new System.Collections.Generic.List<string>(SaveSystem.PickedCandles),
            usedCheckpoints = new System.Collections.Generic.List<string>(SaveSystem.UsedCheckpoints),
            checkpointOrder = SaveSystem.CheckpointOrder
        };
    }

    private void Apply(SaveData d)
    {
        if (player)
        {
            CharacterController cc = player.GetComponent<CharacterController>();
            // A CharacterController keeps its own position and would override a direct transform
            // change, so it is disabled while teleporting; Physics.SyncTransforms then pushes the
            // new pose to physics at once.
            if (cc) cc.enabled = false;

            player.position = new Vector3(d.posX, d.posY, d.posZ);
            player.rotation = Quaternion.Euler(0f, d.yaw, 0f);

            if (controller) controller.Pitch = d.pitch;

            if (cc) cc.enabled = true;

            Physics.SyncTransforms();
        }

        if (flame) flame.SetRemaining(d.flameRemaining);
        // A stored count of zero or less leaves the inventory's current count untouched.
        if (inventory && d.candleCount > 0) inventory.SetCount(d.candleCount);

        Debug.Log($"GameSaveManager: применено pos=({d.posX:F1}, {d.posY:F1}, {d.posZ:F1}), " +
                  $"свеча={d.flameRemaining:F0} с, свечей={d.candleCount}");
    }

    private void OnApplicationQuit()
    {
        // Quitting writes a progress save, under the same lost-state rule as a pause-menu save.
        SaveProgress();
    }
}
