/*
 * Every frame, casts a ray from the camera's forward direction up to pickupDistance and looks for
 * a CandleItem on the hit collider or its parents. The optional prompt is shown only while one is
 * found. The target is cleared at the start of each search, so it never outlives the frame it was
 * found in. Pressing E that frame calls PickUp.
 */
using UnityEngine;
using UnityEngine.InputSystem;

// Подбор свечи лучом из камеры + подсказка
public class CandlePicker : MonoBehaviour
{
    [Header("Настройки")]
    [SerializeField] private float pickupDistance = 2.5f;
    /// <summary>
    /// ~0 sets every bit, so all layers are tested by default.
    /// </summary>
    [SerializeField] private LayerMask pickupMask = ~0;
    [Tooltip("Камера игрока. Если пусто, берётся Camera.main")]
    [SerializeField] private Camera playerCamera;

    [Header("Подсказка (необязательно)")]
    [Tooltip("Объект с текстом «E — подобрать», включается, когда смотрите на свечу")]
    [SerializeField] private GameObject promptUI;

    private CandleItem target;

    private void Awake()
    {
        if (!playerCamera)
        {
            playerCamera = Camera.main;
        }
    }

    private void Update()
    {
        FindTarget();

        if (promptUI)
        {
            promptUI.SetActive(target != null);
        }

        if (target != null && PickupPressed())
        {
            target.PickUp();
            target = null;
        }
    }

    private void FindTarget()
    {
        target = null;
        if (!playerCamera)
        {
            return;
        }

        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
        // Collide lets trigger colliders be hit. Only the first collider along the ray counts, so
        // anything in front of a candle blocks the pickup.
        if (Physics.Raycast(ray, out RaycastHit hit, pickupDistance, pickupMask,
                            QueryTriggerInteraction.Collide))
        {
            // Searching parents allows the collider to sit on a child of the CandleItem object.
            target = hit.collider.GetComponentInParent<CandleItem>();
        }
    }

    private bool PickupPressed()
    {
        // Новая система ввода, как в проекте
        return Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame;
    }
}
