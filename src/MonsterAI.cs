/*
 * Runs one monster. A MonoBehaviour owns a patrol and a chase state object and forwards each
 * frame's Update to the current state. It gives those states movement, sight and path raycasts,
 * audio and logging helpers. States decide transitions and call ChangeState, which also reports
 * chase status to a static count shared by all monsters so music can react to any pursuit. A
 * static list of enabled monsters lets DisableAll shut every one down on a win or a fallback
 * restart, and deathTriggered silences further audio.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// AI-monsteri: partioi reittipisteiden välillä, jahtaa näkemäänsä pelaajaa ja saa tämän kiinni lyhyen viiveen jälkeen.
/// </summary>
public class MonsterAI : MonoBehaviour
{
    /// <summary>
    /// Filled in OnEnable and emptied in OnDisable, so it holds only enabled monsters.
    /// </summary>
    private static readonly List<MonsterAI> activeMonsters = new List<MonsterAI>();
    /// <summary>
    /// Number of monsters whose isChasing is true; each monster changes it only through SetChasing.
    /// </summary>
    private static int chasingMonsterCount;

    [Header("Patrol")]
    [SerializeField] private Transform[] patrolPoints;
    [SerializeField] private float patrolSpeed = 1.5f;
    [SerializeField] private float waypointTolerance = 0.4f;

    [Header("Chase")]
    [SerializeField] private float chaseSpeed = 4.0f;
    [SerializeField] private float catchDistance = 1.0f;
    [SerializeField] private float catchDelay = 1.0f;
    [SerializeField] private float lostPlayerDelay = 1.0f;

    [Header("Detection")]
    [SerializeField] private float detectionRange = 15f;
    [SerializeField] private float scanInterval = 0.2f;
    [SerializeField] private float eyeHeight = 1.8f;
    [SerializeField] private float playerTargetHeight = 1f;
    [SerializeField] private float pathCheckHeight = 0.5f;
    [SerializeField] private float turnSpeed = 360f;
    /// <summary>
    /// The default includes every layer; the player's colliders must be on a masked layer for the
    /// sight ray to hit them.
    /// </summary>
    [SerializeField] private LayerMask obstacleMask = ~0;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip growlClip;
    [SerializeField] private AudioClip screechClip;
    [SerializeField] private AudioClip footstepClip;
    [SerializeField] private float growlVolume = 1f;
    [SerializeField] private float screechVolume = 1f;
    [SerializeField] private float footstepVolume = 0.85f;
    [SerializeField] private float footstepDistance = 1.4f;
    [SerializeField] private float audioMaxDistance = 25f;
    /// <summary>
    /// Screech cooldown used when no screech clip is assigned.
    /// </summary>
    [SerializeField] private float screechCooldownFallback = 1.5f;

    [Header("Debug")]
    [SerializeField] private bool debugLogs = true;
    [SerializeField] private float sightLogInterval = 0.5f;

    [HideInInspector] public PlayerController player;

    private AiState currentState;
    private CharacterController controller;
    private Collider playerCollider;
    /// <summary>
    /// Scratch buffer shared by sight and path raycasts; at most 16 hits are reported per cast.
    /// </summary>
    private readonly RaycastHit[] hitBuffer = new RaycastHit[16];
    /// <summary>
    /// Last logged sight result and when an identical one may be logged again; see LogSight.
    /// </summary>
    private bool hasSightResult;
    private bool lastSightResult;
    private float nextSightLogTime;
    /// <summary>
    /// Set by a catch or by Shutdown; once true, CanPlayAudio refuses every sound and TriggerDeath
    /// does nothing more.
    /// </summary>
    private bool deathTriggered;
    /// <summary>
    /// Distance moved since the last footstep sound.
    /// </summary>
    private float footstepTravel;
    private float nextScreechTime;
    /// <summary>
    /// Whether this monster is currently counted in chasingMonsterCount.
    /// </summary>
    private bool isChasing;

    private Patrol patrol;
    private Chase chase;

    // Julkiset tilaviitteet ja asetusluvut omille tilaluokille
    public Patrol PatrolState => patrol;
    public Chase ChaseState => chase;
    public float PatrolSpeed => patrolSpeed;
    public float ChaseSpeed => chaseSpeed;
    public float WaypointTolerance => waypointTolerance;
    public float CatchDistance => catchDistance;
    public float CatchDelay => catchDelay;
    public float LostPlayerDelay => lostPlayerDelay;
    public float ScanInterval => scanInterval;

    /// <summary>
    /// Zero when the array is unassigned, so state code can loop over points without a null check.
    /// </summary>
    public int PatrolPointCount => patrolPoints != null ? patrolPoints.Length : 0;

    private void Awake()
    {
        // The controller may be absent; MoveTowards then moves the transform directly.
        controller = GetComponent<CharacterController>();
        EnsureAudioSource();

        // States are plain objects bound to this component here, before Start selects the first
        // one.
        patrol = new Patrol();
        patrol.Init(this);
        chase = new Chase();
        chase.Init(this);
    }

    private void OnEnable()
    {
        if (!activeMonsters.Contains(this))
        {
            activeMonsters.Add(this);
        }
    }

    private void OnDisable()
    {
        // Removing itself from the chase count keeps the shared music flag correct when a chasing
        // monster is disabled or destroyed.
        SetChasing(false);
        activeMonsters.Remove(this);
        StopMonsterAudio();
    }

    public static void DisableAll()
    {
        // Iterates backwards because Shutdown disables the monster, and OnDisable removes it from
        // this same list during the loop.
        for (int i = activeMonsters.Count - 1; i >= 0; i--)
        {
            MonsterAI monster = activeMonsters[i];
            if (monster != null)
            {
                monster.Shutdown();
            }
        }
    }

    public void Shutdown()
    {
        // Already disabled and silent means nothing is left to stop, so repeated calls do nothing.
        if (!enabled && (audioSource == null || !audioSource.isPlaying))
        {
            return;
        }

        Log("Shutting down monster AI.");

        deathTriggered = true;
        SetChasing(false);
        // With no current state, Update no longer drives any behaviour.
        currentState = null;
        StopMonsterAudio();
        enabled = false;
    }

    private void Start()
    {
        // PlayerController.instance may not exist yet; Update keeps retrying, and until then sight
        // checks fail and the monster only patrols.
        player = PlayerController.instance;
        Log("Start. player=" + (player != null ? player.name : "NULL")
            + ", " + $"patrolPoints={PatrolPointCount}, monsterPos={transform.position}, "
            + $"monsterRoot={transform.root.name}, obstacleMask={obstacleMask.value}");

        if (player == null)
        {
            Debug.LogWarning("[Monster] Player was not found. Monster will only patrol.");
        }
        else
        {
            // The first child collider's bounds centre becomes the sight ray's aim point.
            playerCollider = player.GetComponentInChildren<Collider>();
            Collider[] colliders = player.GetComponentsInChildren<Collider>();
            string colliderDump = "";
            for (int i = 0; i < colliders.Length; i++)
            {
                if (i > 0)
                {
                    colliderDump += ", ";
                }
                colliderDump += $"{colliders[i].name}(layer {colliders[i].gameObject.layer}, enabled {colliders[i].enabled})";
            }
            Log($"Player diagnostics: pos={player.transform.position}, "
                + $"distance={PlanarDistanceTo(player.transform.position):F2}m, "
                + "aimTarget=" + (playerCollider != null ? playerCollider.bounds.center.ToString() : "NO COLLIDER")
                + ", " + $"colliders={colliders.Length} [{colliderDump}]");
        }

        if (PatrolPointCount == 0)
        {
            Debug.LogWarning("[Monster] No patrol points assigned.");
        }

        // Patrol is always the first state; it picks the nearest reachable point itself.
        ChangeState(patrol);
    }

    private void Update()
    {
        // The late lookup also caches the player collider for sight checks.
        if (player == null)
        {
            player = PlayerController.instance;
            if (player != null)
            {
                playerCollider = player.GetComponentInChildren<Collider>();
                Log("Player resolved late: '" + player.name + "', aimTarget="
                    + (playerCollider != null ? playerCollider.bounds.center.ToString() : "NO COLLIDER"));
            }
        }

        if (currentState != null)
        {
            currentState.UpdateState(Time.deltaTime);
        }
    }

    public void Log(string message)
    {
        if (debugLogs)
        {
            Debug.Log("[Monster] " + message);
        }
    }

    public void ChangeState(AiState nextState)
    {
        // Re-entering the current state is ignored, so StartState never resets a running chase or
        // patrol.
        if (nextState == null || nextState == currentState)
        {
            return;
        }

        string fromName = currentState != null ? currentState.GetType().Name : "none";
        // Captured before the switch; the growl plays only for a patrol-to-chase change.
        bool isChaseStart = currentState == patrol && nextState == chase;

        currentState?.StopState();
        currentState = nextState;
        Log("State: " + fromName + " -> " + currentState.GetType().Name);
        currentState.StartState();
        // Any switch into chase counts this monster as chasing; any switch away removes it.
        SetChasing(currentState == chase);

        if (isChaseStart)
        {
            PlayGrowl();
        }
    }

    private void SetChasing(bool chasing)
    {
        // Repeated calls with the same value change nothing, so one monster is never counted
        // twice.
        if (isChasing == chasing)
        {
            return;
        }

        isChasing = chasing;
        if (chasing)
        {
            chasingMonsterCount++;
        }
        else
        {
            // Clamped so the count cannot drop below zero.
            chasingMonsterCount = Mathf.Max(0, chasingMonsterCount - 1);
        }

        if (MusicManager.instance != null)
        {
            // The music is told only whether at least one monster is chasing, not how many.
            MusicManager.instance.SetAnyMonsterChasing(chasingMonsterCount > 0);
        }
    }

    public void PlayGrowl()
    {
        if (!CanPlayAudio())
        {
            return;
        }

        PlayClip(growlClip, growlVolume);
    }

    public void PlayScreech()
    {
        if (!CanPlayAudio() || Time.time < nextScreechTime)
        {
            return;
        }

        // The cooldown is the clip's own length, so a screech never overlaps itself: a 2.3 s clip
        // at time 10 blocks the next one until 12.3. Without a clip, screechCooldownFallback is
        // used, and at least 0.05 s always applies.
        float cooldown = screechClip != null ? screechClip.length : screechCooldownFallback;
        nextScreechTime = Time.time + Mathf.Max(0.05f, cooldown);
        PlayClip(screechClip, screechVolume);
    }

    public Transform GetPatrolPoint(int index)
    {
        // Out-of-range indices, including the -1 from FindNearestPatrolPointIndex, give null
        // rather than throwing.
        if (patrolPoints == null || index < 0 || index >= patrolPoints.Length)
        {
            return null;
        }

        return patrolPoints[index];
    }

    /// <summary>
    /// Lähin reittipiste; tasaetäisyydellä indeksi pienimpi, eli ensimmäinen kierrossa.
    /// </summary>
    public int FindNearestPatrolPointIndex(bool requireClearPath)
    {
        // Stays -1 when there are no points or all are null; callers then get no target.
        int nearest = -1;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < PatrolPointCount; i++)
        {
            Transform point = patrolPoints[i];
            if (point == null)
            {
                Log($"Patrol point #{i}: NULL");
                continue;
            }

            float distance = PlanarDistanceTo(point.position);
            // The path raycast is skipped entirely when a clear path is not required.
            bool clear = !requireClearPath || HasClearPath(point.position);
            Log($"Patrol point #{i}: dist={distance:F2}, clear={clear}, pos={point.position}");
            if (requireClearPath && !clear)
            {
                continue;
            }
            // Example: points at 3 m (blocked) and 5 m (clear) select the 5 m one; without
            // requiring a clear path the 3 m one wins.
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = i;
            }
        }

        // The fallback recursion runs at most once because its argument is false, and it may still
        // return -1.
        if (nearest == -1 && requireClearPath)
        {
            Log("No route point with a clear path found, falling back to the closest point.");
            return FindNearestPatrolPointIndex(false);
        }

        Log($"Selected patrol point #{nearest} at {nearestDistance:F2}m.");
        return nearest;
    }

    /// <summary>
    /// Ignores height: from the origin to (3, 10, 4) gives 5, so a point on another floor level
    /// still counts as close.
    /// </summary>
    public float PlanarDistanceTo(Vector3 worldPosition)
    {
        Vector3 delta = worldPosition - transform.position;
        delta.y = 0f;
        return delta.magnitude;
    }

    public float DistanceToPlayer()
    {
        // Infinity keeps every distance test in chase, such as the catch radius, false while no
        // player is known.
        if (player == null)
        {
            return float.PositiveInfinity;
        }

        return PlanarDistanceTo(player.transform.position);
    }

    public Vector3 PlayerPosition
    {
        get
        {
            // Without a player this is the monster's own position, so chase would treat it as
            // already reached.
            return player != null ? player.transform.position : transform.position;
        }
    }

    public Vector3 EyePosition
    {
        get { return transform.position + Vector3.up * eyeHeight; }
    }

    /// <summary>
    /// Näkeekö monsteri pelaajan: etäisyys ja esteraycast.
    /// Diagnostiikka näkee mitä raycast osuu, esim. jos kapea hylly
    /// sulkee monsterin näön täysin.
    /// </summary>
    public bool CanSeePlayer()
    {
        if (player == null)
        {
            LogSight(false, "player is NULL");
            return false;
        }

        if (playerCollider == null)
        {
            playerCollider = player.GetComponentInChildren<Collider>();
        }

        // Unlike DistanceToPlayer, range here is the full 3D distance from eye height to the aim
        // point.
        Vector3 eye = EyePosition;
        Vector3 target = playerCollider != null
            ? playerCollider.bounds.center
            : player.transform.position + Vector3.up * playerTargetHeight;

        Vector3 toTarget = target - eye;
        float distance = toTarget.magnitude;
        if (distance > detectionRange)
        {
            LogSight(false, $"out of range: {distance:F2}m > {detectionRange:F2}m, "
                + $"monsterPos={transform.position}, playerPos={player.transform.position}, "
                + $"aimTarget={target}");
            return false;
        }

        // Guards the division below against a zero-length direction.
        if (distance < 0.001f)
        {
            LogSight(true, "player is exactly at the eye position");
            return true;
        }

        toTarget /= distance;
        // Triggers are ignored, and RaycastNonAlloc returns hits in no defined order, so the loop
        // below finds the nearest one itself.
        int hitCount = Physics.RaycastNonAlloc(eye, toTarget, hitBuffer, distance, obstacleMask,
            QueryTriggerInteraction.Ignore);
        Collider closestHit = null;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < hitCount; i++)
        {
            RaycastHit hitInfo = hitBuffer[i];
            // The monster's own colliders are skipped so the ray can start inside its body.
            if (IsSelfCollider(hitInfo.collider) || hitInfo.distance >= closestDistance)
            {
                continue;
            }
            closestDistance = hitInfo.distance;
            closestHit = hitInfo.collider;
        }

        // No usable hit means the player collider itself was not hit, for example when it is not
        // on obstacleMask, so sight fails.
        if (closestHit == null)
        {
            string bufferNote = hitCount >= hitBuffer.Length ? " (buffer is full!)" : "";
            LogSight(false, $"ray hit nothing usable, hits={hitCount}, dist={distance:F2}m{bufferNote}");
            return false;
        }

        // Visible only if the nearest non-self hit belongs to the player's hierarchy; anything
        // nearer blocks sight.
        bool visible = IsPlayerCollider(closestHit);
        if (visible)
        {
            LogSight(true, $"visible: hit '{closestHit.name}' at {closestDistance:F2}m, "
                + $"dist to player={distance:F2}m");
        }
        else
        {
            LogSight(false, $"blocked by '{closestHit.name}' at {closestDistance:F2}m "
                + $"(root '{closestHit.transform.root.name}', layer {closestHit.gameObject.layer}), "
                + $"dist to player={distance:F2}m, hits={hitCount}");
        }
        return visible;
    }

    /// <summary>
    /// Reittipisteisiin tullessa: suora viiva ei saa osua seinään eikä hyllyyn.
    /// </summary>
    public bool HasClearPath(Vector3 targetWorldPosition)
    {
        // Both ends are lifted by pathCheckHeight, so the line runs that far above the monster and
        // above the target.
        Vector3 from = transform.position + Vector3.up * pathCheckHeight;
        Vector3 to = targetWorldPosition + Vector3.up * pathCheckHeight;
        Vector3 delta = to - from;
        float distance = delta.magnitude;
        if (distance < 0.001f)
        {
            return true;
        }

        delta /= distance;
        int hitCount = Physics.RaycastNonAlloc(from, delta, hitBuffer, distance, obstacleMask,
            QueryTriggerInteraction.Ignore);
        for (int i = 0; i < hitCount; i++)
        {
            Collider hitCollider = hitBuffer[i].collider;
            // Any hit other than the monster or the player blocks the path; hit order does not
            // matter because one blocker is enough.
            if (IsSelfCollider(hitCollider) || IsPlayerCollider(hitCollider))
            {
                continue;
            }
            Log($"Path blocked by '{hitCollider.name}' at {hitBuffer[i].distance:F2}m "
                + $"(target {targetWorldPosition})");
            return false;
        }
        return true;
    }

    private bool IsSelfCollider(Collider collider)
    {
        return collider.transform == transform || collider.transform.IsChildOf(transform);
    }

    private bool IsPlayerCollider(Collider collider)
    {
        if (player == null)
        {
            return false;
        }
        return collider.transform == player.transform || collider.transform.IsChildOf(player.transform);
    }

    private void LogSight(bool result, string details)
    {
        if (!debugLogs)
        {
            return;
        }
        // Repeats of the same result log at most once per sightLogInterval, while a change logs at
        // once. With 0.5 s and scans every 0.2 s, false at 0, 0.2, 0.4 and 0.6 logs at 0 and 0.6,
        // and a true at 0.8 logs immediately.
        if (hasSightResult && lastSightResult == result && Time.time < nextSightLogTime)
        {
            return;
        }
        hasSightResult = true;
        lastSightResult = result;
        nextSightLogTime = Time.time + sightLogInterval;
        Debug.Log($"[Monster] Sight {result}: {details}");
    }

    public void MoveTowards(Vector3 targetWorldPosition, float speed, float deltaTime)
    {
        Vector3 direction = targetWorldPosition - transform.position;
        direction.y = 0f;
        // Already at the target horizontally: no turning or movement, which also avoids
        // normalizing a near-zero vector.
        if (direction.sqrMagnitude < 0.0001f)
        {
            return;
        }

        direction.Normalize();
        FaceDirection(direction, deltaTime);
        // The step is speed times frame time; for example, 4 m/s over 0.02 s moves 0.08 m.
        float distance = speed * deltaTime;
        Vector3 motion = direction * distance;
        if (controller != null && controller.enabled)
        {
            // CharacterController.Move applies collisions; the direct transform fallback does not.
            controller.Move(motion);
        }
        else
        {
            transform.position += motion;
        }

        // Footsteps count the requested step, not the distance actually travelled after
        // collisions.
        RegisterFootstepTravel(distance);
    }

    private void EnsureAudioSource()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        // Fully 3D sound with logarithmic falloff from 2 m out to audioMaxDistance and no Doppler
        // pitch shift; these settings are reapplied on every call.
        audioSource.playOnAwake = false;
        audioSource.loop = false;
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
        audioSource.minDistance = 2f;
        audioSource.maxDistance = audioMaxDistance;
        audioSource.dopplerLevel = 0f;
    }

    private void PlayClip(AudioClip clip, float volume)
    {
        if (!CanPlayAudio() || clip == null)
        {
            return;
        }

        EnsureAudioSource();
        // Footsteps leave a random pitch on the shared source, so it is reset before other clips.
        audioSource.pitch = 1f;
        audioSource.PlayOneShot(clip, volume);
    }

    private void RegisterFootstepTravel(float distance)
    {
        // A footstepDistance of 0.01 or less disables footsteps.
        if (!CanPlayAudio() || footstepClip == null || footstepDistance <= 0.01f)
        {
            return;
        }

        footstepTravel += distance;
        if (footstepTravel < footstepDistance)
        {
            return;
        }

        // Leftover distance is discarded: at 0.08 m per frame and 1.4 m spacing, a step sounds on
        // the 18th frame (1.44 m) and counting restarts from zero.
        footstepTravel = 0f;
        EnsureAudioSource();
        audioSource.pitch = Random.Range(0.92f, 1.08f);
        audioSource.PlayOneShot(footstepClip, footstepVolume * Random.Range(0.85f, 1f));
    }

    private bool CanPlayAudio()
    {
        // After a catch or shutdown, no sound from this monster plays again, even while the
        // component stays enabled.
        return enabled && isActiveAndEnabled && !deathTriggered;
    }

    private void StopMonsterAudio()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// Kääntyy kohti pelaajaa myös liikkumatta, jotta jahtaus paikallaan
    /// ei jää suuntaan, johon monsteri viimeksi ehti.
    /// </summary>
    public void FaceTowards(Vector3 targetWorldPosition, float deltaTime)
    {
        Vector3 direction = targetWorldPosition - transform.position;
        direction.y = 0f;
        if (direction.sqrMagnitude < 0.0001f)
        {
            return;
        }

        FaceDirection(direction.normalized, deltaTime);
    }

    private void FaceDirection(Vector3 direction, float deltaTime)
    {
        Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
        // Turning is capped at turnSpeed degrees per second: 360 at 0.02 s frames allows 7.2
        // degrees, so a half turn takes 0.5 s.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, turnSpeed * deltaTime);
    }

    public void RestartScene()
    {
        Scene scene = SceneManager.GetActiveScene();
        Log($"Restarting scene '{scene.name}' (buildIndex {scene.buildIndex}).");
        // timeScale is global and survives scene loads, so it is reset before reloading.
        Time.timeScale = 1f;
        // A buildIndex of -1 means the scene is not in the build list, so it is loaded by name
        // instead.
        if (scene.buildIndex >= 0)
        {
            SceneManager.LoadScene(scene.buildIndex);
        }
        else
        {
            SceneManager.LoadScene(scene.name);
        }
    }

    public void TriggerDeath()
    {
        // Runs at most once per monster; Shutdown also sets this flag, which blocks it afterwards.
        if (deathTriggered)
        {
            return;
        }

        deathTriggered = true;
        Log("Player caught. Showing death screen.");

        // With a death screen present, monsters stay enabled; the chase state stops updating
        // itself instead.
        if (DeathUI.instance != null)
        {
            DeathUI.instance.Show();
        }
        else
        {
            // Without the death screen, every monster is shut down and the scene reloads.
            DisableAll();
            Debug.LogError("[Monster] DeathUI instance is missing. Restarting scene as fallback.");
            RestartScene();
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // The sphere is centred on the monster's feet, while sight range is measured from the eye.
        Gizmos.DrawWireSphere(transform.position, detectionRange);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, catchDistance);

        if (patrolPoints == null)
        {
            return;
        }

        Gizmos.color = Color.green;
        // Lines run from the monster through the points in array order, skipping nulls; the last
        // point is not joined back to the first.
        Vector3 previous = transform.position;
        for (int i = 0; i < patrolPoints.Length; i++)
        {
            Transform point = patrolPoints[i];
            if (point == null)
            {
                continue;
            }
            Gizmos.DrawLine(previous, point.position);
            Gizmos.DrawWireSphere(point.position, 0.25f);
            previous = point.position;
        }
    }
}
