using System;
using UnityEngine;

public class Flame : MonoBehaviour
{
    [Header("Стадии свечи (от лучшей до сгоревшей)")]
    [Tooltip("Последний элемент: догоревшая свеча. Остальные: стадии горения.")]
    [SerializeField] private GameObject[] stagePrefabs;

    [Tooltip("Отдельный пустой объект, куда спавнятся префабы. " +
             "Всё внутри него удаляется при смене стадии")]
    [SerializeField] private Transform visualRoot;

    [Header("Время горения")]
    [SerializeField] private float burnDuration = 240f;
    [SerializeField] private float secondsLostPerDeath = 12f;

    [Tooltip("Множитель скорости горения (1 = обычная). Задаётся сложностью из меню через GameSettings")]
    public float BurnSpeedMultiplier = 1f;

    [SerializeField] private bool burning = true;

    public float Remaining => remaining;
    /// <summary>
    /// Ranges from 0 to 1. A burnDuration of zero gives NaN, which Clamp01 does not turn into a
    /// number in range.
    /// </summary>
    public float Fraction => Mathf.Clamp01(remaining / burnDuration);
    public bool BurnedOut => burnedOut;
    public float BurnDuration => burnDuration;   // полная длительность горения (для прогресс-бара)
    public int CurrentStage => currentStage;      // текущая стадия в префабах (для иконок HUD)

    // Событие, когда свеча полностью сгорела
    public event Action OnBurnedOut;

    private float remaining;
    private bool burnedOut;
    private int currentStage = -1;

    private void Awake()
    {
        if (!visualRoot)
        {
            visualRoot = transform; // fallback: все стадии в самом объекте
        }

        // Если запускаемся из загрузки — берём остаток топлива из сохранения
        SaveData d = SaveSystem.PendingLoad;
        // A loaded value is clamped to the range 0 to burnDuration. With no pending save the
        // candle starts full.
        remaining = d != null ? Mathf.Clamp(d.flameRemaining, 0, burnDuration) : burnDuration;
        UpdateStage();
    }

    private void Update()
    {
        if (!burning || burnedOut)
        {
            return;
        }

        // Max keeps the value from dropping below zero. With a multiplier of 2, a 240 second
        // candle lasts 120 seconds.
        remaining = Mathf.Max(0, remaining - Time.deltaTime * BurnSpeedMultiplier);
        UpdateStage();

        if (remaining <= 0)
        {
            BurnOut();
        }
    }

    // Вызывается, когда игрок умер: огонь «глотает» время
    public void Die()
    {
        if (burnedOut)
        {
            return;
        }

        // With default values, a candle at 30 seconds drops to 18. At 12 or less it reaches zero
        // and burns out at once.
        remaining = Mathf.Max(0, remaining - secondsLostPerDeath);
        Debug.Log($"Осталось: {remaining:F0} с");
        UpdateStage();

        if (remaining <= 0)
        {
            BurnOut();
        }
    }

    // Приостановить таймер горения
    public void Pause()
    {
        burning = false;
    }

    // Возобновить таймер горения
    public void Resume()
    {
        burning = true;
    }

    // Полный перезапуск таймера горения до исходной длительности
    public void Restart()
    {
        remaining = burnDuration;
        // Clears burnedOut so that Update resumes. Relighting happens inside the OnBurnedOut
        // handler.
        burnedOut = false;
        burning = true;
        UpdateStage();
    }

    // Установить оставшееся топливо напрямую (используется для загрузки сохранения)
    public void SetRemaining(float seconds)
    {
        remaining = Mathf.Clamp(seconds, 0f, burnDuration);
        // burnedOut is cleared first, so a zero value goes through BurnOut again and raises
        // OnBurnedOut again.
        burnedOut = false;
        UpdateStage();
        if (remaining <= 0f)
        {
            BurnOut();
        }
    }

    private void BurnOut()
    {
        // The flag is set before UpdateStage, so the burned out prefab is chosen, and before the
        // event, whose handler may call Restart.
        burnedOut = true;
        UpdateStage();
        OnBurnedOut?.Invoke();
    }

    // Подбирает индекс префаба стадии по оставшемуся топливу
    private int GetStageIndex()
    {
        int n = stagePrefabs.Length;
        if (n == 0)
        {
            return -1;
        }

        if (n == 1)
        {
            return 0;
        }

        // Сгорела — последний префаб. Остальные — равномерно между fraction = 1 и 0
        if (burnedOut || remaining <= 0)
        {
            return n - 1;
        }

        int stages = n - 1; // префабы-стадии (без сгоревшей)
        // With 5 prefabs there are 4 burning stages. Fraction 0.6 gives floor(0.4 * 4) = 1.
        // Fraction 1 gives 0, and the clamp keeps the last burning stage below the burned out
        // index.
        return Mathf.Clamp(Mathf.FloorToInt((1f - Fraction) * stages), 0, stages - 1);
    }

    // Пересоздаёт визуал свечи только при смене стадии
    private void UpdateStage()
    {
        int stage = GetStageIndex();
        // The visuals are rebuilt only when the stage changes, even though Update calls this every
        // frame.
        if (stage == currentStage)
        {
            return;
        }

        currentStage = stage;

        // Удаляем все дочерние объекты внутри visualRoot
        foreach (Transform child in visualRoot)
        {
            // Destroy is deferred, so the old child stays until the end of the frame. Everything
            // under visualRoot is removed, including objects that are not stages.
            Destroy(child.gameObject);
        }

        if (stage < 0 || !stagePrefabs[stage])
        {
            return;
        }

        GameObject visual = Instantiate(stagePrefabs[stage], visualRoot);
        visual.transform.localPosition = Vector3.zero;
        visual.transform.localRotation = Quaternion.identity;
    }

    [ContextMenu("Test: Die x1")]
    private void TestDie() { Die(); }

    [ContextMenu("Test: Restart")]
    private void TestRestart() { Restart(); }

    [ContextMenu("Test: Set 60 sec")]
    private void TestSet60Seconds() { remaining = 60f; UpdateStage(); }

    [ContextMenu("Test: Set 5 sec")]
    private void TestSet5Seconds() { remaining = 5f; UpdateStage(); }
}
