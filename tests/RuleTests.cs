/*
 * Exercises single game rules through GameTest's helpers. Each test loads a scene, sometimes after
 * seeding a pending save, and drives input with Commands. It then checks SaveSystem state,
 * component properties or the logged Output. Tests that need their own layout register a scene
 * with Engine or build GameObjects directly, setting named fields through With.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on, case by case.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void ACheckpointBelowTheSavedOrderIsUsedWithoutSaving()
    {
        // The seeded save already holds checkpoint order 2, so stepping onto Checkpoint1 (order 1)
        // must mark it used but leave no checkpoint saved.
        SaveSystem.SetPending(new SaveData { sceneName = "SampleScene", posZ = 11.5f, flameRemaining = 240f, candleCount = 1, checkpointOrder = 2 });
        Load("SampleScene");
        Commands.Key("s", 0.4f);

        Assert.Contains("Чекпоинт 'Checkpoint1' (№1) пропущен: уже есть №2", Output);
        // The checkpoint is recorded as used even though nothing was written to the checkpoint
        // slot.
        Assert.Contains("SampleScene_cp_0.00_0.00_10.00", SaveSystem.UsedCheckpoints);
        Assert.False(SaveSystem.HasCheckpoint);
    }

    [Fact]
    public void APlayerLoadedInsideACheckpointMustLeaveItFirst()
    {
        // posZ 10 starts the player inside the checkpoint trigger, so nothing is saved on load;
        // the checkpoint only saves after walking out (w) and back in (s).
        SaveSystem.SetPending(new SaveData { sceneName = "SampleScene", posZ = 10f, flameRemaining = 240f, candleCount = 1 });
        Load("SampleScene");
        Commands.Wait(0.1f);
        Assert.False(SaveSystem.HasCheckpoint);

        Commands.Key("w", 0.2f);
        Commands.Key("s", 0.2f);
        Assert.Equal(1, SaveSystem.LoadCheckpoint().checkpointOrder);
    }

    [Fact]
    public void AWrongPressRestartsThePuzzleFromTheFirstSymbol()
    {
        Load("SampleScene");
        SymbolPuzzle puzzle = Find<SymbolPuzzle>("SymbolPuzzle");
        // Walking forward and turning put the first correct symbol in front of the player, so this
        // press raises Progress to 1.
        Commands.Key("w", 2.5f);
        Commands.Look(750f, 0f);
        Commands.Key("e");
        Assert.Equal(1, puzzle.Progress);
        Commands.Key("a", 0.4f);
        // After strafing left, the press hits a wrong symbol and Progress drops to 0; the next
        // press, after a partial step back, must not resume the old sequence either.
        Commands.Key("e");
        Assert.Equal(0, puzzle.Progress);
        Commands.Key("d", 0.2f);
        Commands.Key("e");
        Assert.Equal(0, puzzle.Progress);
    }

    [Fact]
    public void LeavingCatchRangeRestartsTheCatchCountdown()
    {
        Load("SampleScene");
        Commands.Look(-750f, 0f);
        Commands.Key("e");
        WaitFor("Catch countdown started");
        Commands.Wait(0.8f);
        // The teleport cancels the first countdown, and the test expects a second one to start.
        PlayerController.instance.transform.position = new Vector3(1.5f, 0f, 2f);
        WaitFor("Catch countdown started", 2);
        Assert.Contains("Catch countdown cancelled", Output);
        // The first countdown had already run 0.8 s. The death panel only appears between 0.5 and
        // 1.1 s after the second start, which shows the timer began again from zero.
        Commands.Wait(0.5f);
        Assert.False(Shown("DeathPanel"));
        Commands.Wait(0.6f);
        Assert.True(Shown("DeathPanel"));
    }

    [Fact]
    public void ALostPlayerSendsTheMonsterBackToPatrolAfterTheDelay()
    {
        Load("SampleScene");
        Commands.Look(-750f, 0f);
        Commands.Key("e");
        WaitFor("Switching to chase");
        // Moving the player far away loses the monster's sight, so it heads for the last known
        // position instead.
        PlayerController.instance.transform.position = new Vector3(0f, 0f, 18f);
        WaitFor("Reached last known position");
        float reached = Time.time;
        WaitFor("Returning to patrol");

        // Reaching that position and returning to patrol are expected to be about one second
        // apart.
        Assert.InRange(Time.time - reached, 0.95f, 1.1f);
        Assert.Contains("State: Chase -> Patrol", Output);
    }

    [Fact]
    public void PatrolWrapsAroundAndSkipsEmptySlots()
    {
        Engine.RegisterScene("Arena", () =>
        {
            Transform a = new GameObject("A").transform;
            Transform b = new GameObject("B").transform;
            b.position = new Vector3(0f, 0f, 3f);
            // The null slots must be skipped and the index must wrap past the end, so the route
            // alternates between #0 and #2.
            new GameObject("Monster").AddComponent<MonsterAI>().With("patrolPoints", new[] { a, null, b, null });
        });
        Load("Arena");
        Commands.Wait(5f);

        Assert.Contains("Patrol reached point #0, next point #2=B.", Output);
        Assert.Contains("Patrol reached point #2, next point #0=A.", Output);
    }

    [Fact]
    public void ALockedDoorOnlyRattlesAndADoorThatMayNotCloseStaysOpen()
    {
        GameObject gate = new GameObject("Gate");
        DoorController door = gate.AddComponent<DoorController>().With("lockedClip", new AudioClip { name = "Rattle" });
        InteractableDoor handle = gate.AddComponent<InteractableDoor>();
        door.SetLocked(true);
        // Interact is called with a null interactor. A locked door stays shut, plays its
        // lockedClip and shows the Locked prompt.
        handle.Interact(null);
        Assert.False(door.IsOpen);
        Assert.Contains("Gate plays Rattle", Output);
        Assert.Equal("Locked", handle.InteractionPrompt);

        door.Unlock();
        // With allowClose false, the second Interact must leave the door open, and the handle then
        // refuses further interaction.
        door.With("allowClose", false);
        handle.Interact(null);
        handle.Interact(null);
        Assert.True(door.IsOpen);
        Assert.False(handle.CanInteract(null));
    }
}
