/*
 * Checks SaveSystem's file-backed progress and checkpoint slots. Saving writes save.json under
 * persistentDataPath, and IsValid rejects data with no flame time or no candles. Resetting copies
 * only a valid checkpoint over progress, and Continue in the menu deletes unreadable progress
 * instead of loading it.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests : GameTest
{
    [Fact]
    public void ProgressIsSavedToTheDataFolderAndLoadedBack()
    {
        SaveSystem.SaveProgress(new SaveData { sceneName = "SampleScene", posX = 1.5f, flameRemaining = 30f, candleCount = 2 });

        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.json")));
        SaveData loaded = SaveSystem.LoadProgress();
        Assert.Equal("SampleScene", loaded.sceneName);
        Assert.Equal(1.5f, loaded.posX);
        Assert.True(SaveSystem.IsValid(loaded));
        // A zero flameRemaining or a zero candleCount each makes the data invalid on its own.
        Assert.False(SaveSystem.IsValid(new SaveData { flameRemaining = 0f, candleCount = 2 }));
        Assert.False(SaveSystem.IsValid(new SaveData { flameRemaining = 30f, candleCount = 0 }));
    }

    [Fact]
    public void ResetToCheckpointCopiesAValidCheckpointElseDeletesProgress()
    {
        SaveSystem.SaveProgress(new SaveData { posZ = 5f, flameRemaining = 30f, candleCount = 2 });
        SaveSystem.SaveCheckpoint(new SaveData { posZ = 10f, flameRemaining = 240f, candleCount = 1 });
        SaveSystem.ResetProgressToCheckpoint();
        Assert.Equal(10f, SaveSystem.LoadProgress().posZ);

        // This checkpoint fails IsValid because its flame is 0, so the reset deletes progress
        // instead of copying.
        SaveSystem.SaveCheckpoint(new SaveData { posZ = 10f, flameRemaining = 0f, candleCount = 1 });
        SaveSystem.ResetProgressToCheckpoint();
        Assert.False(SaveSystem.HasProgress);
    }

    [Fact]
    public void ContinueDeletesASaveThatWentBadAndStaysInTheMenu()
    {
        SaveSystem.SaveProgress(new SaveData { sceneName = "SampleScene", flameRemaining = 30f, candleCount = 1 });
        Load("MainMenu");
        // The file is corrupted after the menu has loaded, so Continue finds it unreadable,
        // deletes it and stays in MainMenu.
        File.WriteAllText(SaveSystem.ProgressPath, "{ not json");

        Commands.Click("Continue");

        Assert.False(SaveSystem.HasProgress);
        Assert.Equal("MainMenu", Scene);
    }
}
