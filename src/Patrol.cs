/*
 * Walks the monster around its patrol points in array order, starting from the nearest point with
 * a clear path, and periodically checks sight to switch to chase. Null points are skipped, and a
 * missing target triggers a fresh nearest-point search.
 */
using UnityEngine;

public class Patrol : AiState
{
    /// <summary>
    /// -1 until StartState; it also stays -1 when no point exists, and GetPatrolPoint then yields
    /// null.
    /// </summary>
    private int currentPointIndex = -1;
    private float nextScanTime;

    public override void StartState()
    {
        currentPointIndex = _ai.FindNearestPatrolPointIndex(true);
        // Set to now so the first update scans immediately.
        nextScanTime = Time.time;
        Transform start = _ai.GetPatrolPoint(currentPointIndex);
        _ai.Log($"Patrol start. point #{currentPointIndex}={(start != null ? start.name : "NULL")}, "
            + $"monsterPos={_ai.transform.position}");
    }

    public override void StopState()
    {
    }

    public override void UpdateState(float deltaTime)
    {
        // Sight is checked only every ScanInterval seconds, while movement continues every frame.
        if (Time.time >= nextScanTime)
        {
            nextScanTime = Time.time + _ai.ScanInterval;
            if (_ai.CanSeePlayer())
            {
                _ai.Log($"Patrol detected the player at {_ai.DistanceToPlayer():F2}m. Switching to chase.");
                _ai.ChangeState(_ai.ChaseState);
                return;
            }
        }

        if (_ai.PatrolPointCount == 0)
        {
            return;
        }

        Transform target = _ai.GetPatrolPoint(currentPointIndex);
        if (target == null)
        {
            // Tyhjiksi mietitty reittipiste ei kaada monsteria; valitaan lähin elävä.
            currentPointIndex = _ai.FindNearestPatrolPointIndex(true);
            target = _ai.GetPatrolPoint(currentPointIndex);
            if (target == null)
            {
                return;
            }
        }

        // Within WaypointTolerance the point counts as reached, and the next one becomes the
        // target in the same frame.
        if (_ai.PlanarDistanceTo(target.position) <= _ai.WaypointTolerance)
        {
            int reachedIndex = currentPointIndex;
            currentPointIndex = GetNextPointIndex(currentPointIndex);
            target = _ai.GetPatrolPoint(currentPointIndex);
            _ai.Log($"Patrol reached point #{reachedIndex}, next point #{currentPointIndex}="
                + (target != null ? target.name : "NULL") + ".");
            if (target == null)
            {
                return;
            }
        }

        _ai.MoveTowards(target.position, _ai.PatrolSpeed, deltaTime);
    }

    private int GetNextPointIndex(int fromIndex)
    {
        for (int offset = 1; offset <= _ai.PatrolPointCount; offset++)
        {
            // Wraps around and skips null points: with four points, starting from index 3 with
            // point 0 null, it tries 0 and then returns 1. If every other point is null, an offset
            // equal to the count lands back on fromIndex.
            int candidate = (fromIndex + offset) % _ai.PatrolPointCount;
            if (_ai.GetPatrolPoint(candidate) != null)
            {
                return candidate;
            }
        }
        return fromIndex;
    }
}
