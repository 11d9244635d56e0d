/*
 * Exposes a DoorController through IInteractable. CanInteract stays true while the door is locked,
 * so Toggle still reaches Open and plays the locked sound. It is false only for an open door that
 * may not close. The prompt switches to lockedPrompt while the door is locked.
 */
using UnityEngine;

[RequireComponent(typeof(DoorController))]
public class InteractableDoor : MonoBehaviour, IInteractable
{
    [SerializeField] private string prompt = "Press E";
    [SerializeField] private string lockedPrompt = "Locked";

    private DoorController door;

    public string InteractionPrompt => door != null && door.IsLocked
        ? lockedPrompt
        : prompt;

    private void Awake()
    {
        door = GetComponent<DoorController>();
    }

    public bool CanInteract(GameObject interactor)
    {
        if (door == null)
        {
            return false;
        }

        return door.IsLocked || !door.IsOpen || door.AllowClose;
    }

    public void Interact(GameObject interactor)
    {
        if (door != null)
        {
            door.Toggle();
        }
    }
}
