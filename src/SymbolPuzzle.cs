/*
 * Symbol-sequence lock. progress counts correct presses and indexes the next expected entry in
 * solution; Press advances or resets it, and the final correct press runs Solve. Feedback is
 * timed: StartFeedback sets a timer that Update spends blinking or holding the lamp before
 * restoring the idle color, and ApplyLamp writes every color to both the lamp renderer and the
 * status light.
 */
using UnityEngine;

/// <summary>
/// Symbol puzzle: buttons with symbols, plus a status lamp. The door stays locked until the correct symbol sequence
/// is entered, which unlocks and opens it; any wrong press resets the sequence with a red flash.
/// </summary>
public class SymbolPuzzle : MonoBehaviour
{
    [Header("Solution")]
    [Tooltip("Symbol indices in the correct order. 0 = red, 1 = green, 2 = blue.")]
    [SerializeField]
    private int[] solution = { 0, 1, 2 };

    [Header("Wiring")]
    [SerializeField]
    private PuzzleButton[] buttons;

    [SerializeField]
    private DoorController door;

    [Header("Feedback")]
    [SerializeField]
    private Renderer statusLamp;

    [SerializeField]
    private Light statusLight;

    [SerializeField]
    private Color idleColor = new Color(1f, 0.55f, 0.18f);

    [SerializeField]
    private Color successColor = new Color(0.2f, 1f, 0.35f);

    [SerializeField]
    private Color errorColor = new Color(1f, 0.14f, 0.1f);

    [SerializeField]
    private float errorFlashDuration = 1.2f;

    [SerializeField]
    private int errorFlashCount = 3;

    [SerializeField]
    private float confirmFlashDuration = 0.3f;

    [Header("Audio")]
    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip pressClip;

    [SerializeField]
    private AudioClip errorClip;

    [SerializeField]
    private AudioClip successClip;

    /// <summary>
    /// Property IDs are looked up once and shared by all instances instead of hashing the names on
    /// every lamp update.
    /// </summary>
    private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
    private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

    /// <summary>
    /// A property block recolors the lamp without creating a per-renderer material copy.
    /// </summary>
    private MaterialPropertyBlock propertyBlock;
    private int progress;
    private bool solved;
    private bool feedbackActive;
    private bool feedbackIsError;
    private float feedbackTimer;
    private float feedbackDuration;
    /// <summary>
    /// Captured in Awake and reapplied with every color, so the light keeps its authored
    /// brightness.
    /// </summary>
    private float lampIntensity = 1f;

    public bool IsActive => !solved;

    public int Progress => progress;

    private void Awake()
    {
        propertyBlock = new MaterialPropertyBlock();
        if (door != null)
        {
            // Locked at wake-up; in this class only Solve unlocks the door.
            door.SetLocked(true);
        }
        if (statusLight != null)
        {
            lampIntensity = statusLight.intensity;
        }
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 1f; // feedback from the mechanism is heard from its place
        ApplyLamp(idleColor);
    }

    private void Update()
    {
        // After solving, the lamp stays at the success color set by Solve.
        if (solved || !feedbackActive)
        {
            return;
        }

        feedbackTimer -= Time.deltaTime;
        if (feedbackTimer <= 0f)
        {
            feedbackActive = false;
            ApplyLamp(idleColor);
            return;
        }

        if (feedbackIsError)
        {
            float t = 1f - feedbackTimer / feedbackDuration;
            // With 1.2 s and 3 flashes, blink starts at 0.5, peaks at 1 when 1.1 s remain, and
            // completes three full cycles.
            float blink = 0.5f + 0.5f * Mathf.Sin(t * errorFlashCount * Mathf.PI * 2f);
            ApplyLamp(Color.Lerp(idleColor, errorColor, blink));
        }
        else
        {
            ApplyLamp(successColor);
        }
    }

    public void Press(PuzzleButton button)
    {
        if (solved || button == null)
        {
            return;
        }

        // A wrong press restarts from zero without counting as a new first press: with {0,1,2},
        // pressing 0 then 0 leaves progress at 0.
        bool correct = solution != null && progress < solution.Length && button.SymbolIndex == solution[progress];
        if (!correct)
        {
            progress = 0;
            Play(errorClip);
            // A new feedback overwrites any running one, so an error cuts a confirm flash short.
            StartFeedback(true, errorFlashDuration);
            return;
        }

        progress++;
        // The last correct press plays only the success clip, not the press clip.
        if (progress >= solution.Length)
        {
            Solve();
            return;
        }

        Play(pressClip);
        StartFeedback(false, confirmFlashDuration);
    }

    private void Solve()
    {
        solved = true;
        progress = solution.Length;
        // Drops any pending flash; Update also ignores feedback once solved.
        feedbackActive = false;
        ApplyLamp(successColor);
        Play(successClip);
        if (door != null)
        {
            door.Unlock();
            door.Open();
        }
    }

    private void StartFeedback(bool isError, float duration)
    {
        feedbackActive = true;
        feedbackIsError = isError;
        feedbackTimer = duration;
        feedbackDuration = duration;

        // The confirm color shows at once, while the error blink begins on the next Update.
        if (!isError)
        {
            ApplyLamp(successColor);
        }
    }

    private void Play(AudioClip clip)
    {
        if (clip != null && audioSource != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }

    private void ApplyLamp(Color color)
    {
        if (statusLamp != null)
        {
            // Reading the block first keeps other overrides already set on the renderer.
            statusLamp.GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor(BaseColorId, color);
            // Multiplying a Color by a float scales all four channels: idle (1, 0.55, 0.18, 1)
            // emits (2.2, 1.21, 0.396, 2.2).
            propertyBlock.SetColor(EmissionColorId, color * 2.2f);
            statusLamp.SetPropertyBlock(propertyBlock);
        }
        if (statusLight != null)
        {
            statusLight.color = color;
            statusLight.intensity = lampIntensity;
        }
    }
}
