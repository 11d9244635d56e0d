/*
 * Adds one candle to CandleInventory when picked up, either by CandlePicker or through the
 * IInteractable path. It records an id in SaveSystem.PickedCandles, so the item destroys itself in
 * Awake whenever its scene is loaded again. The id combines the scene name with the position
 * rounded to two decimals.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CandleItem : MonoBehaviour, IInteractable
{
    [Header("Ссылки")]
    [Tooltip("Если пусто, найдётся автоматически в сцене")]
    [SerializeField] private CandleInventory inventory;

    [Header("Подбор")]
    [SerializeField] private AudioClip pickupSound;
    [SerializeField] private float soundVolume = 1f;

    public string InteractionPrompt => "Press E";

    private bool taken;
    private string id;

    private void Awake()
    {
        // Идентификатор — позиция + сцена, чтобы подобранная свеча
        // не появлялась снова после перезагрузки сцены
        Vector3 p = transform.position;
        // Example: scene "Level1" at (1.234, 0, -5) gives "Level1_1.23_0.00_-5.00". Candles whose
        // positions round the same way share one id.
        id = $"{SceneManager.GetActiveScene().name}_{p.x:F2}_{p.y:F2}_{p.z:F2}";

        if (SaveSystem.PickedCandles.Contains(id))
        {
            // Already collected: destroyed before any inventory lookup, and the return skips the
            // warning.
            Destroy(gameObject);
            return;
        }

        if (!inventory)
        {
            inventory = FindFirstObjectByType<CandleInventory>();
        }

        if (!inventory)
        {
            Debug.LogWarning("CandleItem: в сцене нет CandleInventory", this);
        }
    }

    public void PickUp()
    {
        // Destroy takes effect only at the end of the frame, so the taken flag stops a second call
        // in the same frame from adding another candle.
        if (taken || !inventory)
        {
            return;
        }

        taken = true;
        SaveSystem.PickedCandles.Add(id);
        inventory.AddCandle();

        if (pickupSound)
        {
            AudioSource.PlayClipAtPoint(pickupSound, transform.position, soundVolume);
        }

        Destroy(gameObject);
    }

    public bool CanInteract(GameObject interactor)
    {
        return true;
    }

    public void Interact(GameObject interactor)
    {
        PickUp();
        // Also forwards the interaction to an InteractableFragment on the same object, if one is
        // present.
        GetComponent<InteractableFragment>()?.Interact(interactor);
    }
}
