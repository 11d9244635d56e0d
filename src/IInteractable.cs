using UnityEngine;

/// <summary>
/// Something the player can use with the interact key while looking at it; PlayerInteractor finds it
/// on the hit collider or its parents.
/// </summary>
public interface IInteractable
{
    string InteractionPrompt { get; }

    bool CanInteract(GameObject interactor);

    void Interact(GameObject interactor);
}
