/*
 * Swings a door leaf between its closed rotation and an open rotation. Open, Close and Toggle only
 * change the isOpen flag and play sounds; Update animates the leaf toward the matching end over
 * openDuration. A locked door plays lockedClip on Open and stays shut. The opening creak plays
 * from a separate child AudioSource, so its pitch can differ without affecting the close and
 * locked clips.
 */
using UnityEngine;

public class DoorController : MonoBehaviour
{

    [Header("Behaviour")]
    [SerializeField] private bool startLocked = false;
    /// <summary>
    /// Degrees of rotation about the leaf's local Y axis, measured from the closed pose; a negative
    /// value swings the other way.
    /// </summary>
    [SerializeField] private float openAngle = 100f;
    [SerializeField] private float openDuration = 1.4f;
    [SerializeField] private bool allowClose = true;

    [Header("Leaf")]
    [SerializeField] private Transform doorLeaf;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip openClip;
    [SerializeField] private AudioClip closeClip;
    [SerializeField] private AudioClip lockedClip;
    [Tooltip("Playback speed of the opening creak. 2 makes it twice as fast.")]
    [SerializeField] private float openClipPitch = 2f;

    private Quaternion closedRotation;
    private Quaternion openRotation;
    private float progress;
    private bool isOpen;
    private bool isLocked;
    private AudioSource openAudioSource;

    public bool IsOpen => isOpen;
    public bool IsLocked => isLocked;
    public bool AllowClose => allowClose;

    private void Awake()
    {
        if (doorLeaf == null)
        {
            doorLeaf = transform;
        }

        closedRotation = doorLeaf.localRotation;
        // Both rotations are captured once from the leaf's local rotation at Awake. The open pose
        // is that rotation followed by openAngle about local Y.
        openRotation = closedRotation * Quaternion.Euler(0f, openAngle, 0f);
        isLocked = startLocked;

        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        if (audioSource == null)
        {
            // After this, audioSource always exists, so Play only returns early for a missing
            // clip.
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        audioSource.playOnAwake = false;
        // Full 3D sound with logarithmic falloff between 1 and 15 units; the creak source uses the
        // same settings.
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
        audioSource.minDistance = 1f;
        audioSource.maxDistance = 15f;

        openAudioSource = CreateOpenAudioSource();
    }

    private AudioSource CreateOpenAudioSource()
    {
        // A separate child object is used because pitch is a property of the whole source. Raising
        // it here leaves the main source at normal pitch.
        GameObject openSoundObject = new GameObject("OpenCreakAudio");
        openSoundObject.transform.SetParent(transform, false);

        AudioSource source = openSoundObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = false;
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Logarithmic;
        source.minDistance = 1f;
        source.maxDistance = 15f;
        source.pitch = Mathf.Max(0.01f, openClipPitch);

        return source;
    }

    private void Update()
    {
        float target = isOpen ? 1f : 0f;
        // Stops work once progress has reached its target, so an idle door costs only this check.
        if (Mathf.Approximately(progress, target))
        {
            return;
        }

        // Step is the fraction of the swing covered this frame. Example: with openDuration 1.4 and
        // deltaTime 0.014, the step is 0.01, so about 100 frames make a full swing. Durations of
        // 0.01 or less jump in one frame.
        float step = openDuration > 0.01f ? Time.deltaTime / openDuration : 1f;
        progress = Mathf.MoveTowards(progress, target, step);
        // SmoothStep eases the start and end of the swing. Reversing mid-swing continues from the
        // current progress rather than restarting.
        doorLeaf.localRotation = Quaternion.Slerp(closedRotation,
                                                    openRotation,
                                                    Mathf.SmoothStep(0f, 1f, progress));
    }

    public void Open()
    {
        if (isLocked)
        {
            // Each Open on a locked door replays the locked clip and leaves its state unchanged.
            Play(lockedClip);
            return;
        }

        if (isOpen)
        {
            return;
        }

        isOpen = true;
        PlayOpen();
    }

    private void PlayOpen()
    {
        if (openClip == null)
        {
            return;
        }

        if (openAudioSource == null)
        {
            Play(openClip);
            return;
        }

        // The pitch is set again on every open, so a changed openClipPitch takes effect; it is
        // clamped to at least 0.01.
        openAudioSource.pitch = Mathf.Max(0.01f, openClipPitch);
        openAudioSource.PlayOneShot(openClip);
    }

    public void Close()
    {
        // With allowClose false, a door that has opened stays open.
        if (!allowClose || !isOpen)
        {
            return;
        }

        isOpen = false;
        Play(closeClip);
    }

    public void Toggle()
    {
        if (isOpen)
        {
            Close();
            return;
        }

        Open();
    }

    public void Unlock()
    {
        // Unlocking does not open the door; a later Open or Toggle is still needed.
        isLocked = false;
    }

    public void SetLocked(bool locked)
    {
        isLocked = locked;
    }

    private void Play(AudioClip clip)
    {
        if (clip == null || audioSource == null)
        {
            return;
        }

        audioSource.PlayOneShot(clip);
    }
}
