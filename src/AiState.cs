/*
 * Base for monster states; Init must bind the MonsterAI before StartState, UpdateState or
 * StopState runs.
 */
using UnityEngine;

public abstract class AiState
{
    protected MonsterAI _ai;

    public void Init(MonsterAI ai)
    {
        _ai = ai;
    }

    public abstract void StartState();
    public abstract void StopState();
    public abstract void UpdateState(float deltaTime);
}
