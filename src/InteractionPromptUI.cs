/*
 * Fades a single prompt label in and out. Show sets its text and a target opacity of one, and Hide
 * sets the target to zero. Update moves the canvas group's alpha toward that target each frame
 * using unscaled time, so fading still runs while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionPromptUI : MonoBehaviour
{
    [SerializeField] private CanvasGroup group;
    [SerializeField] private Text label;
    [SerializeField] private float fadeSpeed = 14f;

    public static InteractionPromptUI Instance { get; private set; }

    private float targetAlpha;

    private void Awake()
    {
        Instance = this;
        if (group == null)
            group = GetComponentInChildren<CanvasGroup>(true);
        if (label == null)
            label = GetComponentInChildren<Text>(true);

        if (group != null)
        {
            // Starts hidden and never blocks raycasts or takes input.
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
        }

        targetAlpha = 0f;
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void Show(string text)
    {
        if (label != null && label.text != text)
            label.text = text;

        targetAlpha = 1f;
    }

    public void Hide()
    {
        targetAlpha = 0f;
    }

    private void Update()
    {
        if (group == null) return;
        // At the default speed of 14, a full fade from 0 to 1 takes about 0.07 seconds.
        group.alpha = Mathf.MoveTowards(group.alpha, targetAlpha, fadeSpeed * Time.unscaledDeltaTime);
    }
}
