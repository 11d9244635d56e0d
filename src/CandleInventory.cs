using System;
using UnityEngine;

public class CandleInventory : MonoBehaviour
{
    [SerializeField] private Flame flame;

    // Вызывается всякий раз, когда количество свеч меняется
    public event Action Changed;

    // Вызывается, когда активная свеча кончилась и целых свеч не осталось
    public event Action OutOfCandles;

    // Сколько свеч сейчас в инвентаре
    public int Count => count;

    /// <summary>
    /// Serialized, so a scene can start with a different count. SetCount clamps loaded values to
    /// zero or more.
    /// </summary>
    [SerializeField] private int count = 1; // одна свеча "достаётся от начала"

    private void OnEnable()
    {
        if (!flame)
        {
            flame = FindFirstObjectByType<Flame>();
        }

        if (flame)
        {
            flame.OnBurnedOut += OnCandleBurnedOut;
        }

        OutOfCandles += LogOutOfCandles;
    }

    private void OnDisable()
    {
        if (flame)
        {
            flame.OnBurnedOut -= OnCandleBurnedOut;
        }

        OutOfCandles -= LogOutOfCandles;
    }

    private void OnCandleBurnedOut()
    {
        if (count > 1)
        {
            // Restart comes before the decrement, so a spare is spent only when there is a Flame
            // to relight.
            flame.Restart();
            count--;
            Changed?.Invoke();
        }
        else
        {
            // The last candle is forced to zero, and Changed fires before OutOfCandles, so the HUD
            // empties before game over reacts.
            count = 0;
            Changed?.Invoke();
            OutOfCandles?.Invoke();
        }
    }

    private void LogOutOfCandles()
    {
        Debug.Log("Целые свечи закончились!");
    }

    // Добавить одну свечу в инвентарь
    public void AddCandle()
    {
        count++;
        Debug.Log($"CandleInventory: свеч теперь {count}");
        Changed?.Invoke();
    }

    // Установить число свеч напрямую (используется для загрузки сохранения)
    public void SetCount(int value)
    {
        count = Mathf.Max(0, value);
        Changed?.Invoke();
    }
}
