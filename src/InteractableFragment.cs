/*
 * Collectible fragment: one interaction reports a pickup to the game manager, then deactivates the
 * object so it can't be interacted with again while inactive.
 */
using UnityEngine;

public class InteractableFragment : MonoBehaviour, IInteractable
{
    [SerializeField]
    private string prompt = "Press E";

    [SerializeField]
    private AudioClip pickupClip;

    [SerializeField, Range(0f, 1f)]
    private float pickupVolume = 1f;

    public string InteractionPrompt => prompt;

    public bool CanInteract(GameObject interactor) => true;

    public void Interact(GameObject interactor)
    {
        if (pickupClip != null)
        {
            // PlayClipAtPoint plays through a temporary object of its own, so the sound survives
            // this object being deactivated just after.
            AudioSource.PlayClipAtPoint(pickupClip, transform.position, pickupVolume);
        }
        
        GameManager.instance.FragmentPickUp();
        gameObject.SetActive(false);
    }
}
