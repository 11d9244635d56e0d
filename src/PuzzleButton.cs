/*
 * Pressable symbol key: it is interactable only while its puzzle is unsolved, and each press
 * starts a short sink-and-return animation and passes itself to the puzzle, which reads its
 * SymbolIndex.
 */
using UnityEngine;

/// <summary>
/// Interactive button of a puzzle. Forwards presses to the parent SymbolPuzzle.
/// </summary>
public class PuzzleButton : MonoBehaviour, IInteractable
{
    [SerializeField]
    private SymbolPuzzle puzzle;

    [SerializeField]
    private int symbolIndex;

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

    public int SymbolIndex => symbolIndex;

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
        float pressed = pressTimer > 0f ? 1f : 0f;
        Vector3 target = restLocalPosition + Vector3.down * (pressDepth * pressed);
        // Exponential easing: about 28% of the remaining gap is closed per frame at 60 fps,
        // whatever the frame rate.
        buttonTop.localPosition = Vector3.Lerp(buttonTop.localPosition, target, 1f - Mathf.Exp(-20f * Time.deltaTime));
    }

    /// <summary>
    /// Once the puzzle is solved this turns false, so the player's raycast rejects the button and
    /// no prompt appears.
    /// </summary>
    public bool CanInteract(GameObject interactor) => puzzle != null && puzzle.IsActive;

    public void Interact(GameObject interactor)
    {
        if (puzzle == null)
        {
            return;
        }
        pressTimer = pressDuration;
        puzzle.Press(this);
    }
}
