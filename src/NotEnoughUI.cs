/*
 * Flashes a canvas group visible when Show is called and hides it again by itself after a delay,
 * fading alpha with unscaled time.
 */
using UnityEngine;

public class NotEnoughUI : MonoBehaviour
{
    [SerializeField] private CanvasGroup group;
    [SerializeField] private float fadeSpeed = 14f;
    [SerializeField] private float delay = 1f;

    public static NotEnoughUI Instance { get; private set; }

    private float targetAlpha;
    private float pressTimestamp;

    private void Awake()
    {
        Instance = this;
    }

    public void Show()
    {
        targetAlpha = 1f;
        pressTimestamp = Time.time;
    }
    public void Hide()
    {
        targetAlpha = 0f;
    }

    private void Update()
    {
        if (group == null) return;
        group.alpha = Mathf.MoveTowards(group.alpha, targetAlpha, fadeSpeed * Time.unscaledDeltaTime);
        // The delay uses scaled Time.time: with a delay of 1, a Show at time 10 starts fading out
        // after time 11, and calling Show again restarts the wait.
        if (targetAlpha == 1f && Time.time > pressTimestamp + delay) Hide();
    }
}
