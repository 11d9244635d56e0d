/*
 * Trigger zone that saves a respawn point through GameSaveManager.SaveCheckpointAt when the player
 * enters it. Each checkpoint fires at most once, and it only overwrites the save when its order is
 * higher than SaveSystem.CheckpointOrder. Its id, built from the scene name and position, is
 * stored in SaveSystem.UsedCheckpoints, so a used checkpoint stays used after the scene reloads.
 * If the scene starts from a pending load whose player position lies inside the zone, the
 * checkpoint is disarmed until the player leaves it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Collider))]
public class Checkpoint : MonoBehaviour
{
    [SerializeField] private GameSaveManager saveManager;

    [Tooltip("Порядковый номер по ходу уровня: 1, 2, 3... " +
             "Чекпоинт с меньшим номером не перезапишет чекпоинт с большим")]
    [SerializeField] private int order = 1;

    [Tooltip("Точка возрождения (пустой объект, ось Z смотрит туда, куда будет смотреть игрок). " +
             "Если пусто, берётся позиция самого чекпоинта")]
    [SerializeField] private Transform respawnPoint;

    private bool used;
    private bool armed = true;   // активируется, только когда игрок выйдет из зоны
    private string id;

    private void Reset()
    {
        // Reset runs when the component is added or reset in the editor; making the collider a
        // trigger is what lets OnTriggerEnter and OnTriggerExit fire.
        GetComponent<Collider>().isTrigger = true;
    }

    private void Awake()
    {
        if (!saveManager)
        {
            saveManager = FindFirstObjectByType<GameSaveManager>();
        }

        if (!saveManager)
        {
            Debug.LogWarning("Checkpoint: в сцене нет GameSaveManager", this);
        }

        // Стабильный идентификатор по позиции + сцене (чтобы использованный чекпоинт
        // не срабатывал снова после перезагрузки сцены)
        Vector3 p = transform.position;
        id = $"{SceneManager.GetActiveScene().name}_cp_{p.x:F2}_{p.y:F2}_{p.z:F2}";

        if (SaveSystem.UsedCheckpoints.Contains(id))
        {
            used = true;
            return;
        }

        // Если это чекпоинт, на котором игрок сохранился: он стоит внутри зоны.
        // Ждём, когда игрок выйдет из неё, чтобы не было немедленного повторного срабатывания
        SaveData pending = SaveSystem.PendingLoad;
        if (pending != null)
        {
            // The test point is one unit above the saved position. A saved position of (0, 0, 0)
            // tests (0, 1, 0).
            Vector3 playerPos = new Vector3(pending.posX, pending.posY + 1f, pending.posZ);
            // The bounds are the collider's world-space axis-aligned box, which can be larger than
            // a rotated or non-box shape.
            if (GetComponent<Collider>().bounds.Contains(playerPos))
            {
                armed = false;
                Debug.Log($"Checkpoint '{name}': игрок загружен внутри зоны, ждём выхода", this);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (IsPlayer(other))
        {
            // Re-arms on the first exit by the player; after that, entering again behaves
            // normally.
            armed = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (used || !armed || !saveManager)
        {
            return;
        }

        if (!IsPlayer(other))
        {
            return;
        }

        // The checkpoint is marked used before the order check. Example: with CheckpointOrder at
        // 3, entering checkpoint 2 only logs a skip, yet it will never fire again.
        used = true;
        SaveSystem.UsedCheckpoints.Add(id);

        // Перезаписываем сохранение только если этот чекпоинт «дальше» по ходу уровня
        if (order <= SaveSystem.CheckpointOrder)
        {
            Debug.Log($"Чекпоинт '{name}' (№{order}) пропущен: уже есть №{SaveSystem.CheckpointOrder}");
            return;
        }

        SaveSystem.CheckpointOrder = order;

        Transform spawn = respawnPoint ? respawnPoint : transform;
        // Only the yaw of the spawn transform is saved as the facing direction; its pitch and roll
        // are dropped.
        saveManager.SaveCheckpointAt(spawn.position, spawn.eulerAngles.y, 0f);
        Debug.Log($"Чекпоинт '{name}' (№{order}) сохранён в {spawn.position}");
    }

    private static bool IsPlayer(Collider other)
    {
        // The player is recognised by the "Player" tag or by a CharacterController on the collider
        // or any of its parents.
        return other.CompareTag("Player")
               || other.GetComponentInParent<CharacterController>() != null;
    }
}
