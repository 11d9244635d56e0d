/*
 * A state whose update does nothing; starting it only records the current time.
 */
using UnityEngine;

public class Idle : AiState
{
    private float scanInterval = 0.5f;
    private float lastScanTime;

    public override void StartState()
    {
        lastScanTime = Time.time;
    }

    public override void StopState()
    {
    }

    public override void UpdateState(float deltaTime)
    {
    }
}
