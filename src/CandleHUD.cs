/*
 * Draws one UI icon per candle held in CandleInventory and keeps the first icon in step with the
 * Flame's burn stage. Rebuild runs on enable and on each inventory Changed event. It destroys
 * every icon and re-creates them, so the icon count always matches Count. Update polls
 * Flame.CurrentStage every frame but writes the first icon's sprite only when the clamped stage
 * differs from the cached lastActiveStage. Any icon after the first shows wearSprites[0].
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Показывает инвентарь свеч: первая свеча дана от начала, остальные подобранные
// «Картинки износа свечи» — спрайты UI, по одному на стадию, сверху вниз как в prefabs Flame
public class CandleHUD : MonoBehaviour
{
    [Header("Ссылки")]
    [SerializeField] private Flame flame;
    [SerializeField] private CandleInventory inventory;

    [Header("UI")]
    [SerializeField] private Transform container;
    [SerializeField] private Image iconPrefab;

    [Header("Картинки износа: столько же, сколько префабов в Flame (включая сгоревшую)")]
    [SerializeField] private Sprite[] wearSprites = new Sprite[5];

    private readonly List<Image> icons = new List<Image>();
    /// <summary>
    /// A value of -1 can never equal a clamped stage, which is always 0 or more, so resetting to it
    /// forces the next Update to rewrite the first icon.
    /// </summary>
    private int lastActiveStage = -1;

    private void OnEnable()
    {
        if (!inventory)
        {
            inventory = FindFirstObjectByType<CandleInventory>();
        }

        if (!flame)
        {
            flame = FindFirstObjectByType<Flame>();
        }

        if (inventory)
        {
            // The paired unsubscribe is in OnDisable, so repeated enable and disable cycles never
            // stack handlers.
            inventory.Changed += Rebuild;
        }
        else
        {
            Debug.LogWarning("CandleHUD: не найден CandleInventory", this);
        }

        // Runs even without an inventory; the count then falls back to 0 and no icons are made.
        Rebuild();
    }

    private void OnDisable()
    {
        if (inventory)
        {
            inventory.Changed -= Rebuild;
        }
    }

    private void Update()
    {
        // Обновляем иконку активной свечи только при смене стадии
        if (icons.Count == 0 || !flame || wearSprites.Length == 0)
        {
            return;
        }

        int stage = GetActiveStage();
        if (stage == lastActiveStage)
        {
            return;
        }

        lastActiveStage = stage;
        if (icons[0])
        {
            icons[0].sprite = wearSprites[stage];
        }
    }

    private int GetActiveStage()
    {
        if (!flame || wearSprites.Length == 0)
        {
            return 0;
        }

        // The clamp keeps the index in range. With 5 sprites, a stage of -1 (no stage built yet)
        // maps to 0 and a stage of 7 maps to 4.
        return Mathf.Clamp(flame.CurrentStage, 0, wearSprites.Length - 1);
    }

    private void Rebuild()
    {
        // Очищаем старые иконки
        foreach (Image icon in icons)
        {
            if (icon)
            {
                Destroy(icon.gameObject);
            }
        }

        icons.Clear();

        if (wearSprites.Length == 0 || !iconPrefab || !container)
        {
            return;
        }

        // Первая активная свеча — актуальная стадия, остальные — лучший спрайт
        int count = inventory ? inventory.Count : 0;
        for (int i = 0; i < count; i++)
        {
            Image icon = Instantiate(iconPrefab, container);
            // Only the first icon reflects the burning candle; the others are treated as unused
            // and get the best sprite.
            icon.sprite = wearSprites[i == 0 && flame ? GetActiveStage() : 0];
            icons.Add(icon);
        }

        lastActiveStage = -1;
        // Forces the layout group to place the new icons in this frame instead of waiting for the
        // next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)container);
    }
}
