/*
 * Plays looping 2D music and switches between the calm and chase clips. Awake destroys any later
 * duplicate object, so the surviving instance keeps playing across scene reloads; only a root
 * object is kept with DontDestroyOnLoad. SetAnyMonsterChasing swaps tracks only when the chase
 * flag changes. PlayTrack does not restart a clip that is already playing unless forced.
 */
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    [Range(0f, 1f)]
    [SerializeField] private float volume = 0.5f;
    [SerializeField] private bool persistBetweenScenes = true;
    [SerializeField] private AudioClip calmClip;
    [SerializeField] private AudioClip chaseClip;

    // Трек, который играет сейчас
    private AudioSource source;
    /// <summary>
    /// Starts false to match the calm track started in Awake, so an early call with false changes
    /// nothing.
    /// </summary>
    private bool chaseMusicActive;

    private void Awake()
    {
        // Singleton: если музыка уже есть — убираем дубликат (важно при перезагрузке сцены)
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        // Пережить смену сцен — только если это корневой объект (иначе Unity выдаст ошибку)
        if (persistBetweenScenes && transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }

        source = GetComponent<AudioSource>();
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }

        source.playOnAwake = false;
        source.loop = true;
        source.spatialBlend = 0f;
        source.volume = volume;
        // Forcing is what makes a missing calm clip log a warning.
        PlayTrack(calmClip, force: true);
    }

    // Переключить музыку: погоня или спокойная
    public void SetAnyMonsterChasing(bool anyChasing)
    {
        if (chaseMusicActive == anyChasing)
        {
            return;
        }

        chaseMusicActive = anyChasing;
        // The flag still flips when the chosen clip is null, so later calls with the same value
        // are ignored even though the music did not change.
        PlayTrack(anyChasing ? chaseClip : calmClip, false);
    }

    // Проиграть клип
    public void PlayMusic(AudioClip clip, bool loop = true)
    {
        if (clip == null || source == null)
        {
            return;
        }

        source.loop = loop;
        source.clip = clip;
        // Always restarts from the beginning, even for the clip already loaded; only PlayTrack
        // guards against that.
        source.Play();
    }

    // Изменить громкость
    public void SetVolume(float value)
    {
        // Clamped into 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
        volume = Mathf.Clamp01(value);
        if (source != null)
        {
            source.volume = volume;
        }
    }

    // Остановить музыку
    public void Stop()
    {
        if (source != null)
        {
            source.Stop();
        }
    }

    private void PlayTrack(AudioClip clip, bool force)
    {
        if (clip == null)
        {
            if (force)
            {
                Debug.LogWarning("[Music] No music clip assigned.");
            }
            return;
        }

        // Skips only when the same clip is already playing. A calm, chase, calm sequence restarts
        // each track from its beginning.
        if (!force && source != null && source.clip == clip && source.isPlaying)
        {
            return;
        }

        PlayMusic(clip, loop: true);
    }
}
