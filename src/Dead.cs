/*
 * A state that does nothing on start, stop or update.
 */
using UnityEngine;

public class Dead : AiState
{
    public override void StartState()
    {
    }

    public override void StopState()
    {
    }

    public override void UpdateState(float deltaTime)
    {
    }
}
