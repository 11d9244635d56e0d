/*
 * Door switch gated on collected fragments: each interaction starts a short press animation, then
 * compares the game manager's fragment count with its target and either shows the not-enough
 * notice or unlocks and opens the door.
 */
using UnityEngine;

/// <summary>
/// Button for a mechanism: once enough fragments are collected it unlocks and opens the door, otherwise it shows
/// a "not enough" notice.
/// </summary>
public class MechanismButton : MonoBehaviour, IInteractable
{
    [SerializeField]
    private DoorController door;

    [SerializeField]
    private string prompt = "Press E";

    [SerializeField]
    private float pressDepth = 0.07f;

    [SerializeField]
    private float pressDuration = 0.25f;

    [SerializeField]
    private Transform buttonTop;

    private Vector3 restLocalPosition;
    private float pressTimer;

    public string InteractionPrompt => prompt;

    private void Awake()
    {
        if (buttonTop == null)
        {
            buttonTop = transform;
        }
        restLocalPosition = buttonTop.localPosition;
    }

    private void Update()
    {
        if (pressTimer > 0f)
        {
            pressTimer -= Time.deltaTime;
        }
        // Binary target: the top is held at full depth while the timer runs, e.g. for 0.25 s, then
        // eases back.
        float pressed = pressTimer > 0f ? 1f : 0f;
        Vector3 target = restLocalPosition + Vector3.down * (pressDepth * pressed);
        // 1 - exp(-20·dt) is frame-rate independent: one 1/30 s step closes 0.49 of the gap, the
        // same as two 1/60 s steps of 0.28 each.
        buttonTop.localPosition = Vector3.Lerp(buttonTop.localPosition, target, 1f - Mathf.Exp(-20f * Time.deltaTime));
    }

    public bool CanInteract(GameObject interactor) => true;

    public void Interact(GameObject interactor)
    {
        pressTimer = pressDuration;
        GameManager gameManager = GameManager.instance;
        
        if (gameManager.fragmentsCount < gameManager.fragmentsTarget)
        {
            NotEnoughUI.Instance.Show();
            return;
        }
        
        door.Unlock();
        door.Open();
    }
}
