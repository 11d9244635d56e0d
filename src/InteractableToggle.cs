/*
 * Keeps one on/off flag for a group of objects and flips it on each interaction, applying the new
 * value to every non-null target.
 */
using UnityEngine;

/// <summary>
/// Press E to switch the active state of the target objects.
/// </summary>
public class InteractableToggle : MonoBehaviour, IInteractable
{
    [SerializeField]
    private string prompt = "Press E";

    [SerializeField]
    private GameObject[] targets;

    private bool state = true;

    public string InteractionPrompt => prompt;

    private void Awake()
    {
        if (targets != null && targets.Length > 0 && targets[0] != null)
        {
            // Mirrors the first target, so the first press inverts it; without one the flag stays
            // true and the first press hides everything.
            state = targets[0].activeSelf;
        }
    }

    public bool CanInteract(GameObject interactor) => targets != null && targets.Length > 0;

    public void Interact(GameObject interactor)
    {
        state = !state;
        foreach (GameObject target in targets)
        {
            if (target != null)
            {
                target.SetActive(state);
            }
        }
    }
}
