using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Attached to Player. Raycasts ahead every frame: shows a prompt for the IInteractable under the look direction and
/// triggers it with the interact key.
/// </summary>
public class PlayerInteractor : MonoBehaviour
{
    [Header("Ray")]
    [SerializeField]
    private Transform rayOrigin;

    [SerializeField]
    private float interactionDistance = 3f;

    [SerializeField]
    private float castRadius = 0.12f;

    [SerializeField]
    private LayerMask interactionLayers = ~0;

    [Header("Input")]
    [SerializeField]
    private Key interactKey = Key.E;

    private readonly RaycastHit[] hits = new RaycastHit[16];
    private InteractionPromptUI promptUI;

    public IInteractable CurrentTarget { get; private set; }

    /// <summary>Resolved lazily, as the prompt UI may not exist yet when this component wakes up.</summary>
    private InteractionPromptUI PromptUI
    {
        get
        {
            if (promptUI == null)
            {
                promptUI = InteractionPromptUI.Instance;
            }
            return promptUI;
        }
    }

    private void Awake()
    {
        if (rayOrigin == null)
        {
            Camera cam = GetComponentInChildren<Camera>(true);
            if (cam != null)
            {
                rayOrigin = cam.transform;
            }
        }
    }

    private void Update()
    {
        // The target is recomputed every frame, so the prompt and the key act on what is looked at
        // right now.
        CurrentTarget = FindTarget();
        UpdatePrompt();

        if (CurrentTarget != null
            && Keyboard.current != null
            && Keyboard.current[interactKey].wasPressedThisFrame)
        {
            CurrentTarget.Interact(gameObject);
        }
    }

    private IInteractable FindTarget()
    {
        if (rayOrigin == null)
        {
            return null;
        }

        // SphereCast thickens the ray; both origin and direction relative to the view: "look at the object and press E".
        Ray ray = new Ray(rayOrigin.position, rayOrigin.forward);
        // Trigger colliders are included, so interactables using trigger volumes are found too. At
        // most 16 hits fit; further hits are dropped.
        int count = Physics.SphereCastNonAlloc(
            ray,
            castRadius,
            hits,
            interactionDistance,
            interactionLayers,
            QueryTriggerInteraction.Collide);

        // The nearest hit; our own body is skipped.
        int bestIndex = -1;
        // Non-alloc results are not sorted by distance, so the nearest hit is picked here by hand.
        float bestDistance = float.MaxValue;
        for (int i = 0; i < count; i++)
        {
            Collider col = hits[i].collider;
            // Hits on the player's own colliders are skipped, so the body never blocks or becomes
            // the target.
            if (col == null || col.transform.IsChildOf(transform))
            {
                continue;
            }
            if (hits[i].distance >= bestDistance)
            {
                continue;
            }
            bestDistance = hits[i].distance;
            bestIndex = i;
        }

        if (bestIndex < 0)
        {
            return null;
        }

        // Only the nearest collider is checked; if it has no IInteractable, nothing is targeted
        // even if one lies behind it.
        IInteractable interactable = hits[bestIndex].collider.GetComponentInParent<IInteractable>();
        // A target that refuses CanInteract counts as no target, so no prompt is shown for it.
        return interactable != null && interactable.CanInteract(gameObject) ? interactable : null;
    }

    private void UpdatePrompt()
    {
        InteractionPromptUI ui = PromptUI;
        if (ui == null)
        {
            return;
        }

        if (CurrentTarget != null)
        {
            ui.Show(CurrentTarget.InteractionPrompt);
        }
        else
        {
            ui.Hide();
        }
    }
}
