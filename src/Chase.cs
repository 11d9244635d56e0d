/*
 * Pursues the player each frame. While the player is visible it refreshes a last known position.
 * While the player is within CatchDistance it runs a catch countdown; otherwise it walks to the
 * last known position. Once there without sight of the player, it waits LostPlayerDelay seconds
 * and hands control back to the patrol state. After the countdown triggers death, gameOver freezes
 * this state until StartState runs again.
 */
using UnityEngine;

public class Chase : AiState
{
    private Vector3 lastKnownPosition;
    private float catchTimer;
    private float lostTimer;
    private bool gameOver;
    private bool catchStarted;
    private bool waitingAtLastKnown;
    /// <summary>
    /// Time when the periodic trace log may next print; it is set to now at start so the first
    /// update logs at once, then pushed 0.5 s ahead each time.
    /// </summary>
    private float nextTraceTime;

    public override void StartState()
    {
        lastKnownPosition = _ai.PlayerPosition;
        catchTimer = 0f;
        lostTimer = 0f;
        gameOver = false;
        catchStarted = false;
        waitingAtLastKnown = false;
        nextTraceTime = Time.time;
        _ai.Log("Chase start. "
            + $"playerPos={_ai.PlayerPosition}, "
            + $"lastKnown={lastKnownPosition}, distance={_ai.DistanceToPlayer():F2}m");
    }

    public override void StopState()
    {
    }

    public override void UpdateState(float deltaTime)
    {
        // Set once the catch completes, so every later update does nothing and death handling runs
        // only once.
        if (gameOver)
        {
            return;
        }

        // Sight is tested every frame here, unlike the throttled scan in patrol, and the last
        // known position moves only while the player is seen.
        bool canSee = _ai.CanSeePlayer();
        if (canSee)
        {
            lastKnownPosition = _ai.PlayerPosition;
        }

        float distance = _ai.DistanceToPlayer();
        float toLastKnown = _ai.PlanarDistanceTo(lastKnownPosition);
        if (Time.time >= nextTraceTime)
        {
            nextTraceTime = Time.time + 0.5f;
            _ai.Log($"Chase trace: pos={_ai.transform.position}, playerDist={distance:F2}m, "
                + $"visible={canSee}, lastKnown={lastKnownPosition}, "
                + $"distToLastKnown={toLastKnown:F2}m, catchTimer={catchTimer:F2}, "
                + $"lostTimer={lostTimer:F2}");
        }

        // Catching takes priority over moving: inside CatchDistance the monster stops and only
        // turns toward the player. With CatchDelay 1 s and 0.02 s frames, the player must stay
        // close for 50 frames.
        if (distance <= _ai.CatchDistance)
        {
            if (!catchStarted)
            {
                catchStarted = true;
                _ai.PlayScreech();
                _ai.Log($"Catch countdown started. playerDist={distance:F2}m, "
                    + $"threshold={_ai.CatchDistance:F2}m, delay={_ai.CatchDelay:F2}s");
            }

            catchTimer += deltaTime;
            _ai.FaceTowards(_ai.PlayerPosition, deltaTime);
            if (catchTimer >= _ai.CatchDelay)
            {
                gameOver = true;
                _ai.Log("Catch delay finished, player is still close.");
                _ai.TriggerDeath();
            }
            return;
        }

        if (catchStarted)
        {
            catchStarted = false;
            _ai.Log($"Catch countdown cancelled. playerDist={distance:F2}m > "
                + $"threshold={_ai.CatchDistance:F2}m");
        }
        // Leaving the catch radius resets the countdown, so the whole delay must pass in one
        // unbroken stay.
        catchTimer = 0f;

        // While visible, lastKnownPosition equals the current player position, so this chases the
        // player directly.
        if (canSee)
        {
            if (waitingAtLastKnown)
            {
                waitingAtLastKnown = false;
                _ai.Log("Player became visible again while waiting at the last known position.");
            }
            lostTimer = 0f;
            _ai.MoveTowards(lastKnownPosition, _ai.ChaseSpeed, deltaTime);
            return;
        }

        // Not visible: walk to where the player was last seen until within WaypointTolerance,
        // keeping the lost timer at zero on the way.
        if (toLastKnown > _ai.WaypointTolerance)
        {
            if (waitingAtLastKnown)
            {
                waitingAtLastKnown = false;
                _ai.Log("Player is still lost, moving to the last known position again.");
            }
            lostTimer = 0f;
            _ai.MoveTowards(lastKnownPosition, _ai.ChaseSpeed, deltaTime);
            return;
        }

        if (!waitingAtLastKnown)
        {
            waitingAtLastKnown = true;
            _ai.Log($"Reached last known position {lastKnownPosition}. "
                + $"Waiting {_ai.LostPlayerDelay:F2}s before returning to patrol "
                + $"(playerDist={distance:F2}m).");
        }

        // The lost timer runs only while standing at the last known position; seeing the player or
        // being pushed away from that spot resets it.
        lostTimer += deltaTime;
        if (lostTimer >= _ai.LostPlayerDelay)
        {
            _ai.Log("Player was not found near the last known position. Returning to patrol.");
            _ai.ChangeState(_ai.PatrolState);
        }
    }
}
