/*
 * Plays the game's jobs end to end, one xUnit fact each. A test loads a scene, drives it with
 * Commands key presses, mouse moves, clicks and waits, then asserts on named scene objects, on the
 * saves through SaveSystem, and on the lines the game printed. Objects are looked up by their
 * scene names, so renaming one in the scenes breaks these tests. Many asserted numbers follow from
 * two rates the tests rely on: 750 Look units turn the view 90°, and 0.5 s of w walks from z 0 to
 * z 3.
 */
using System.IO;
using System.Linq;
using StarterAssets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, played through the example's scenes.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Fixture save whose fields all differ from a fresh SampleScene start (the restart tests put
    /// the player back at z 0), so ContinueRestoresTheSaveAndABadSaveIsDeleted can see each one
    /// come back: z 11, yaw 90, pitch 12, flame 100, two candles, checkpoint 1. Its pickedCandles
    /// entry has to be CandleA's key, since that test expects CandleA gone.
    /// </summary>
    private static SaveData Saved() => new SaveData
    {
        sceneName = "SampleScene", posZ = 11f, yaw = 90f, pitch = 12f, flameRemaining = 100f, candleCount = 2,
        checkpointOrder = 1, pickedCandles = { "SampleScene_0.00_1.60_2.00" }, usedCheckpoints = { "SampleScene_cp_0.00_0.00_10.00" }
    };

    [Fact]
    public void NewGameDeletesBothSavesAndLoadsTheGame()
    {
        // Both saves are written before the menu loads, so the HasProgress and HasCheckpoint
        // asserts show that NewGame deletes them.
        SaveSystem.SaveProgress(Saved());
        SaveSystem.SaveCheckpoint(Saved());
        Load("MainMenu");

        Assert.Equal("clicked NewGame", Commands.Click("NewGame"));

        Assert.False(SaveSystem.HasProgress);
        Assert.False(SaveSystem.HasCheckpoint);
        Assert.Equal("SampleScene", Scene);
    }

    [Fact]
    public void ContinueRestoresTheSaveAndABadSaveIsDeleted()
    {
        // A save with no flame left is unusable: the menu must hide Continue for it, and Click
        // reports that instead of clicking.
        SaveSystem.SaveProgress(new SaveData { flameRemaining = 0f, candleCount = 1 });
        Load("MainMenu");
        Assert.Equal("Continue is not shown", Commands.Click("Continue"));

        SaveSystem.SaveProgress(Saved());
        Load("MainMenu");
        Assert.Equal("clicked Continue", Commands.Click("Continue"));
        Commands.Wait(0.04f);

        // Precision 2 compares to two decimals, so the player must land within 0.005 of the saved
        // z 11; the flame gets 0.1 of slack for the frames run since loading.
        Assert.Equal(11f, PlayerAt.z, 2);
        Assert.Equal(90f, PlayerController.instance.transform.eulerAngles.y, 1);
        Assert.Equal(12f, Find<FirstPersonController>("Player").Pitch);
        Assert.InRange(Find<Flame>("Flame").Remaining, 99.9f, 100f);
        Assert.Equal(2, Find<CandleInventory>("CandleInventory").Count);
        Assert.Null(Object("CandleA"));
        Assert.Equal(1, SaveSystem.CheckpointOrder);
        Assert.Contains("SampleScene_cp_0.00_0.00_10.00", SaveSystem.UsedCheckpoints);
    }

    [Fact]
    public void TheTorchFollowsTheMouseAndFlickers()
    {
        Load("MainMenu");
        Material torch = Find<Image>("Torch").material;
        Commands.Point(100f, 100f);
        float[] radii = Enumerable.Range(0, 20).Select(_ =>
        {
            Commands.Wait(0.1f);
            return torch.GetFloat("_Radius");
        }).ToArray();

        // The torch centre is the pointer minus the rect's position, as RectTransformUtility
        // computes it: 100 − 480 = −380 and 100 − 270 = −170, so the torch rect is expected at
        // (480, 270).
        Assert.Equal(-380f, torch.GetVector("_Center").x, 1);
        Assert.Equal(-170f, torch.GetVector("_Center").y, 1);
        // Twenty samples 0.1 s apart must all stay within 300 ± 24, and more than ten distinct
        // values among them shows the radius flickers instead of holding still.
        Assert.All(radii, r => Assert.InRange(r, 276f, 324f));
        Assert.True(radii.Distinct().Count() > 10);
    }

    [Fact]
    public void ThePlayerWalksJumpsLooksAndTakesTheCursorBackWithAClick()
    {
        Load("SampleScene");
        Commands.Key("w", 0.5f);
        // 0.5 s of w from z 0 ends at z 3, a walk of 6 units a second.
        Assert.Equal(3f, PlayerAt.z, 2);
        Commands.Key("space");
        Commands.Wait(0.1f);
        // 0.1 s after the jump the player is above 0.3; one more second brings them back to y 0.
        Assert.True(PlayerAt.y > 0.3f);
        Commands.Wait(1f);
        Assert.Equal(0f, PlayerAt.y, 2);

        // 750 units across turn 90°; the −2000 vertical is far past what pitch allows, and the
        // camera holder stops at 90°.
        Commands.Look(750f, -2000f);
        Assert.Equal(90f, PlayerController.instance.transform.eulerAngles.y, 1);
        Assert.Equal(90f, Object("CameraHolder").transform.localEulerAngles.x, 1);
        // Facing +x, a free second of w would cover 6 units, yet x must stop at 1.6 with z still
        // 3, so the walk is expected to be stopped short.
        Commands.Key("w", 1f);
        Assert.Equal(1.6f, PlayerAt.x, 2);
        Assert.Equal(3f, PlayerAt.z, 2);

        Commands.Key("escape");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // After PauseContinue the same Look leaves the yaw at 90: turning waits for a plain Click,
        // after which the 750 adds another 90° to reach 180.
        Commands.Click("PauseContinue");
        Commands.Look(750f, 0f);
        Assert.Equal(90f, PlayerController.instance.transform.eulerAngles.y, 1);
        Commands.Click();
        Commands.Look(750f, 0f);
        Assert.True(PlayerController.instance.IsCursorLocked);
        Assert.Equal(180f, PlayerController.instance.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void LookingAtAnInteractableFadesInItsPromptAndEUsesIt()
    {
        Load("SampleScene");
        CanvasGroup prompt = Find<CanvasGroup>("Prompt");
        Commands.Look(750f, 0f);
        // Right after turning onto the switch the prompt is part way through its fade; 0.2 s later
        // it is fully shown.
        Assert.InRange(prompt.alpha, 0.01f, 0.99f);
        Commands.Wait(0.2f);
        Assert.Equal(1f, prompt.alpha);
        Assert.Equal("Press E", Find<Text>("PromptText").text);

        Commands.Key("e");
        // E on what the 90° turn faces hides ToggleLamp, the switch's lamp; looking 90° off it
        // vertically fades the prompt back to 0.
        Assert.False(Shown("ToggleLamp"));
        Commands.Look(0f, -750f);
        Commands.Wait(0.2f);
        Assert.Equal(0f, prompt.alpha);
    }

    [Fact]
    public void DoorsOpenAndCloseAndALockedDoorSaysSo()
    {
        Load("SampleScene");
        DoorController door = Find<DoorController>("Door");
        // The door's first child is the leaf it swings: open puts it at local yaw 100, closed back
        // at 0.
        Transform leaf = door.transform.Cast<Transform>().First();
        Commands.Look(-750f, 0f);
        Commands.Key("e");
        Commands.Wait(1.5f);
        Assert.True(door.IsOpen);
        Assert.Contains("plays DoorOpen", Output);
        Assert.Equal(100f, leaf.localEulerAngles.y, 1);
        // At 90° per 750 units, −208 turns about 25° more and −542 about 65° more; with the first
        // −750 they add up to −1500, a half turn, where the locked door is expected.
        Commands.Look(-208f, 0f);
        Commands.Key("e");
        Commands.Wait(1.5f);
        Assert.False(door.IsOpen);
        Assert.Contains("plays DoorClose", Output);
        Assert.Equal(0f, leaf.localEulerAngles.y, 1);

        Commands.Look(-542f, 0f);
        Commands.Key("e");
        // Trying a locked door sets the prompt text and plays a sound but leaves it shut.
        Assert.Equal("Locked", Find<Text>("PromptText").text);
        Assert.Contains("LockedDoor plays DoorLocked", Output);
        Assert.False(Find<DoorController>("LockedDoor").IsOpen);
    }

    [Fact]
    public void TheSwitchFlipsItsLamp()
    {
        Load("SampleScene");
        Commands.Look(750f, 0f);
        Commands.Key("e");
        // Each E flips the lamp: the first press hides it, the second shows it again.
        Assert.False(Shown("ToggleLamp"));
        Commands.Key("e");
        Assert.True(Shown("ToggleLamp"));
    }

    [Fact]
    public void APickedCandleAddsASpareAndStaysGoneAfterAReload()
    {
        Load("SampleScene");
        // With PlayerInteractor off, E can act only through the candle pickup, whose prompt shows
        // at the start without moving.
        Find<PlayerInteractor>("Player").enabled = false;
        Assert.True(Shown("PickupPrompt"));
        Commands.Key("e");
        Commands.Wait(0.04f);
        Assert.Null(Object("CandleA"));
        // The pick raises the inventory to 2 and the Candles row to two children.
        Assert.Equal(2, Find<CandleInventory>("CandleInventory").Count);
        Assert.Equal(2, Object("Candles").transform.childCount);

        // Pause, main menu and Continue reload from the save, and the picked candle has to stay
        // gone.
        Commands.Key("escape");
        Commands.Click("PauseMainMenu");
        Commands.Click("Continue");
        Commands.Wait(0.04f);
        Assert.Null(Object("CandleA"));
        Assert.Equal(2, Object("Candles").transform.childCount);
    }

    [Fact]
    public void TheCandleBurnsDownASpareRelightsItAndNoneLeftIsGameOver()
    {
        Load("SampleScene");
        // E picks CandleA first, the spare that later relights the flame.
        Commands.Key("e");
        Commands.Wait(120f);
        Assert.Equal(2, Find<Flame>("Flame").CurrentStage);
        Assert.Equal("Wear2", Object("Candles").GetComponentInChildren<Image>().sprite.name);

        // 120 + 121 = 241 s, 1 s past the first flame's 240 s: the spare is lit, one fewer
        // remains, 230 to 240 s of flame are left, and the sprite is back to Wear0.
        Commands.Wait(121f);
        Assert.Equal(1, Find<CandleInventory>("CandleInventory").Count);
        Assert.InRange(Find<Flame>("Flame").Remaining, 230f, 240f);
        Assert.Equal("Wear0", Object("Candles").GetComponentInChildren<Image>().sprite.name);
        Assert.False(Shown("GameOverPanel"));

        // 240 more seconds, 481 in all, burns the last candle out with none to relight it.
        Commands.Wait(240f);
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal(0, Object("Candles").transform.childCount);
    }

    [Fact]
    public void GameOverRestartsFromTheCheckpointOrGoesToTheMainMenu()
    {
        Load("SampleScene");
        Commands.Key("w", 0.5f);
        // With no spare picked, one 240 s flame ends the game and sets the time scale to 0;
        // Restart goes back to z 0, because 0.5 s of walking (z 3) never reached the checkpoint at
        // z 10.
        Commands.Wait(240f);
        Assert.Equal(0f, Time.timeScale);
        Commands.Click("GameOverRestart");
        Commands.Wait(0.04f);
        Assert.Equal(0f, PlayerAt.z, 2);
        Assert.False(Shown("GameOverPanel"));
        Assert.Equal(1f, Time.timeScale);

        Commands.Wait(240f);
        Commands.Click("GameOverMainMenu");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void TheLastFragmentOpensTheEventDoor()
    {
        Load("SampleScene");
        // Picking every fragment brings the count to 3 and opens the event door at once;
        // FragmentB, picked last, is hidden.
        PickAllFragments();
        Assert.Equal("3", Find<Text>("Fragments").text);
        Assert.True(Find<DoorController>("EventDoor").IsOpen);
        Assert.False(Shown("FragmentB"));
    }

    [Fact]
    public void AfterAContinueTheFragmentsStandingAloneStillOpenTheEventDoor()
    {
        Load("SampleScene");
        PickAllFragments();
        // Quit writes the progress, and NewSession starts the engine over with the save folder
        // kept.
        Commands.Quit();
        NewSession();
        Load("MainMenu");
        Commands.Click("Continue");
        Commands.Wait(0.04f);
        Assert.Null(Object("CandleB"));

        // 1500 units is a half turn; these turns, presses and the short walk pick what still
        // stands, and the count must reach 3 again.
        Commands.Look(1500f, 0f);
        Commands.Key("e");
        Commands.Look(1500f, 0f);
        Commands.Key("e");
        Commands.Key("w", 0.2f);
        Commands.Key("e");
        Assert.Equal("3", Find<Text>("Fragments").text);
        Assert.True(Find<DoorController>("EventDoor").IsOpen);
    }

    [Fact]
    public void TheMechanismButtonWantsEnoughFragments()
    {
        Load("SampleScene");
        // After 2.5 s of w and a left turn, E on the mechanism button without fragments shows
        // NotEnough at full alpha; 1.6 s in it has faded out and the door is still shut.
        Commands.Key("w", 2.5f);
        Commands.Look(-750f, 0f);
        Commands.Key("e");
        Commands.Wait(0.1f);
        Assert.Equal(1f, Find<CanvasGroup>("NotEnough").alpha);
        Commands.Wait(1.5f);
        Assert.Equal(0f, Find<CanvasGroup>("NotEnough").alpha);
        Assert.False(Find<DoorController>("MechanismDoor").IsOpen);

        // A second Load resets the scene; with all fragments, the same button, reached by 1.8 s of
        // w, opens the door.
        Load("SampleScene");
        PickAllFragments();
        Commands.Key("w", 1.8f);
        Commands.Look(-750f, 0f);
        Commands.Key("e");
        Assert.True(Find<DoorController>("MechanismDoor").IsOpen);
    }

    [Fact]
    public void TheSymbolPuzzleWantsTheRightOrder()
    {
        Load("SampleScene");
        SymbolPuzzle puzzle = Find<SymbolPuzzle>("SymbolPuzzle");
        Light lamp = Find<Light>("PuzzleLamp");
        Commands.Key("w", 2.5f);
        Commands.Look(750f, 0f);
        // Each 0.2 s of a or d steps sideways between the symbols; the first press, one step left,
        // is wrong, so the lamp's green drops and PuzzleError plays.
        Commands.Key("a", 0.2f);
        Commands.Key("e");
        Commands.Wait(0.1f);
        Assert.True(lamp.color.g < 0.3f);
        Assert.Contains("plays PuzzleError", Output);

        // Back to the middle, then one step left and another: this order solves it, after which
        // the puzzle is inactive, the lamp's green is full, its door opens and no prompt shows.
        Commands.Key("d", 0.2f);
        Commands.Key("e");
        Commands.Key("a", 0.2f);
        Commands.Key("e");
        Commands.Key("a", 0.2f);
        Commands.Key("e");
        Commands.Wait(0.5f);
        Assert.False(puzzle.IsActive);
        Assert.Equal(1f, lamp.color.g);
        Assert.True(Find<DoorController>("PuzzleDoor").IsOpen);
        Assert.Equal(0f, Find<CanvasGroup>("Prompt").alpha);
    }

    /// <summary>
    /// The −750 turn faces the same door as DoorsOpenAndClose; opening it lets the monster see the
    /// player, and WaitFor runs frames until the catch is printed or its time runs out.
    /// </summary>
    private void OpenTheMonstersDoorAndWait()
    {
        Load("SampleScene");
        Commands.Look(-750f, 0f);
        Commands.Key("e");
        WaitFor("Player caught");
    }

    [Fact]
    public void TheMonsterPatrolsSeesThePlayerThroughTheOpenDoorAndCatchesThem()
    {
        Load("SampleScene");
        Vector3 start = Object("Monster").transform.position;
        // Three seconds of patrol must move the monster, with no growl while the door is shut.
        Commands.Wait(3f);
        Assert.NotEqual(start, Object("Monster").transform.position);
        Assert.DoesNotContain("Growl", Output);

        Commands.Look(-750f, 0f);
        Commands.Key("e");
        WaitFor("Player caught");
        Assert.Contains("Monster plays Growl", Output);
        Assert.Contains("Monster plays Footstep", Output);
        Assert.Contains("Monster plays Screech", Output);
        Assert.True(Shown("DeathPanel"));
    }

    [Fact]
    public void TheDeathScreenStopsEverythingAndRestartReloads()
    {
        OpenTheMonstersDoorAndWait();
        Commands.Wait(0.1f);
        // The death screen stops time and turns off both the monster and the player; Restart must
        // bring these back and leave the door closed, as it was at load.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Find<MonsterAI>("Monster").enabled);
        Assert.False(PlayerController.instance.enabled);

        Commands.Click("DeathRestart");
        Commands.Wait(0.04f);
        Assert.False(Shown("DeathPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(PlayerController.instance.enabled);
        Assert.False(Find<DoorController>("Door").IsOpen);
    }

    [Fact]
    public void EnteringACheckpointSavesItOnce()
    {
        Load("SampleScene");
        // 2 s of w crosses the checkpoint at z 10, which writes checkpoint save 1; walking back
        // out and in again must not print its save line a second time.
        Commands.Key("w", 2f);
        Assert.Equal(1, SaveSystem.LoadCheckpoint().checkpointOrder);
        Assert.Equal(10f, SaveSystem.LoadCheckpoint().posZ);
        Commands.Key("s", 1f);
        Commands.Key("w", 1f);
        Assert.Equal(1, Count("(№1) сохранён"));
    }

    [Fact]
    public void ThePauseMenuStopsTheGameAndOffersItsThreeWays()
    {
        Load("SampleScene");
        // Escape saves progress at once (z 3 after 0.5 s of walking), stops time, and turns off
        // every player script and the mouse look.
        Commands.Key("w", 0.5f);
        Commands.Key("escape");
        Assert.Equal(3f, SaveSystem.LoadProgress().posZ, 2);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("PausePanel"));
        Assert.False(PlayerController.instance.enabled || Find<PlayerInteractor>("Player").enabled || Find<CandlePicker>("Player").enabled);
        Assert.False(Find<FirstPersonController>("Player").enabled || Find<StarterAssetsInputs>("Player").cursorInputForLook);

        Commands.Click("PauseContinue");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(PlayerController.instance.enabled && Find<FirstPersonController>("Player").enabled);

        Commands.Key("escape");
        // Restart reloads to z 0; Main Menu keeps the z 3 progress save, so Continue is offered.
        Commands.Click("PauseRestart");
        Commands.Wait(0.04f);
        Assert.Equal(0f, PlayerAt.z, 2);

        Commands.Key("w", 0.5f);
        Commands.Key("escape");
        Commands.Click("PauseMainMenu");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(3f, SaveSystem.LoadProgress().posZ, 2);
        Assert.True(Shown("Continue"));
    }

    [Fact]
    public void QuittingSavesProgressOrResetsItToTheCheckpointWhenLost()
    {
        Load("SampleScene");
        Commands.Key("w", 0.5f);
        // Quit stops the engine and saves z 3; after a lost game (240 s with no spare), quitting
        // instead writes the start state, z 0 with a full 240 s flame.
        Commands.Quit();
        Assert.False(Engine.Running);
        Assert.Equal(3f, SaveSystem.LoadProgress().posZ, 2);

        NewSession();
        Load("SampleScene");
        Commands.Key("w", 0.5f);
        Commands.Wait(240f);
        Commands.Quit();
        Assert.Equal(0f, SaveSystem.LoadProgress().posZ, 2);
        Assert.Equal(240f, SaveSystem.LoadProgress().flameRemaining);
    }

    /// <summary>
    /// Picks every fragment, walks to the symbols and presses them in the order
    /// TheSymbolPuzzleWantsTheRightOrder accepts (middle, left, left), turns a half turn to press
    /// once more, then turns back and walks 3.5 s to the finish.
    /// </summary>
    private static void PlayThrough()
    {
        PickAllFragments();
        Commands.Key("w", 1.8f);
        Commands.Look(750f, 0f);
        Commands.Key("e");
        Commands.Key("a", 0.2f);
        Commands.Key("e");
        Commands.Key("a", 0.2f);
        Commands.Key("e");
        Commands.Look(-1500f, 0f);
        Commands.Key("a", 0.4f);
        Commands.Key("e");
        Commands.Look(750f, 0f);
        Commands.Key("w", 3.5f);
    }

    [Fact]
    public void ZonesAdvanceTheObjectiveAndTheFinishWins()
    {
        Load("SampleScene");
        Text objective = Find<Text>("Objective");
        Assert.Equal("start", objective.text);
        PlayThrough();
        // The zones along the way take the objective from start to finish, and the final panel
        // turns off the monster and the player.
        Assert.Equal("finish", objective.text);
        Assert.True(Shown("FinalPanel"));
        Assert.False(Find<MonsterAI>("Monster").enabled);
        Assert.False(PlayerController.instance.enabled);

        // FinalRestart reloads with the objective back at start; after a second run, FinalExit
        // stops the engine.
        Commands.Click("FinalRestart");
        Commands.Wait(0.04f);
        Assert.Equal("start", Find<Text>("Objective").text);
        Assert.False(Shown("FinalPanel"));

        NewSession();
        Load("SampleScene");
        PlayThrough();
        Commands.Click("FinalExit");
        Assert.False(Engine.Running);
    }

    [Fact]
    public void OneMusicManagerPlaysCalmThenChaseMusic()
    {
        Load("MainMenu");
        // The menu's MusicManager must carry over into SampleScene as the only one and start the
        // calm music once.
        MusicManager music = MusicManager.instance;
        Commands.Click("NewGame");
        Commands.Wait(0.04f);
        Assert.Same(music, MusicManager.instance);
        Assert.Single(Engine.Objects, o => o.GetComponent<MusicManager>() != null);
        Assert.Equal(1, Count("Music plays CalmMusic"));

        Commands.Look(-750f, 0f);
        Commands.Key("e");
        // The open door lets the monster chase: chase music plays, and after the catch the calm
        // music is printed a second time.
        WaitFor("Music plays ChaseMusic");
        WaitFor("Player caught");
        Assert.Equal(2, Count("Music plays CalmMusic"));
    }
}
