/*
 * Persists SaveData as indented JSON in two files under the persistent data path: a progress file
 * for the latest save and a checkpoint file to fall back on. Static sets of picked candles and
 * used checkpoints, plus the checkpoint order counter, carry progress between scenes. SetPending
 * replaces these from loaded data and marks that data for the next scene to apply. Reads and
 * writes catch exceptions and log them instead of throwing, so a failed load returns null.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class SaveData
{
    public string sceneName;
    public float posX;
    public float posY;
    public float posZ;
    public float pitch;
    public float yaw;
    public float flameRemaining;
    public int candleCount;
    public int checkpointOrder;
    /// <summary>
    /// These are lists rather than sets because JsonUtility serializes List&lt;T&gt; but not
    /// HashSet.
    /// </summary>
    public List<string> pickedCandles = new List<string>();
    public List<string> usedCheckpoints = new List<string>();
}

public static class SaveSystem
{
    public static SaveData PendingLoad;
    public static HashSet<string> PickedCandles = new HashSet<string>();
    public static HashSet<string> UsedCheckpoints = new HashSet<string>();
    public static int CheckpointOrder = 0;

    public static string ProgressPath => Path.Combine(Application.persistentDataPath, "save.json");
    public static string CheckpointPath => Path.Combine(Application.persistentDataPath, "checkpoint.json");

    public static bool HasProgress => File.Exists(ProgressPath);
    public static bool HasCheckpoint => File.Exists(CheckpointPath);

    public static void SetPending(SaveData d)
    {
        PendingLoad = d;
        // A null argument clears both sets and zeroes the order, giving a fresh start.
        PickedCandles = (d != null && d.pickedCandles != null) ? new HashSet<string>(d.pickedCandles) : new HashSet<string>();
        UsedCheckpoints = (d != null && d.usedCheckpoints != null) ? new HashSet<string>(d.usedCheckpoints) : new HashSet<string>();
        CheckpointOrder = d != null ? d.checkpointOrder : 0;
    }

    /// <summary>
    /// A save counts as playable only with some flame time left and at least one candle.
    /// </summary>
    public static bool IsValid(SaveData d) => d != null && d.flameRemaining > 0f && d.candleCount > 0;

    public static void SaveProgress(SaveData data) => Write(ProgressPath, data);
    public static void SaveCheckpoint(SaveData data) => Write(CheckpointPath, data);

    public static SaveData LoadProgress() => Read(ProgressPath);
    public static SaveData LoadCheckpoint() => Read(CheckpointPath);

    public static void DeleteProgress()
    {
        if (File.Exists(ProgressPath)) File.Delete(ProgressPath);
    }

    public static void DeleteCheckpoint()
    {
        if (File.Exists(CheckpointPath)) File.Delete(CheckpointPath);
    }

    public static void DeleteAll()
    {
        DeleteProgress();
        DeleteCheckpoint();
    }

    public static void ResetProgressToCheckpoint()
    {
        SaveData cp = LoadCheckpoint();
        // A missing or invalid checkpoint deletes the progress file, so HasProgress becomes false.
        if (IsValid(cp)) SaveProgress(cp);
        else DeleteProgress();
    }

    private static void Write(string path, SaveData data)
    {
        try
        {
            File.WriteAllText(path, JsonUtility.ToJson(data, true));
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Не удалось сохранить игру: " + ex.Message);
        }
    }

    private static SaveData Read(string path)
    {
        // A missing file yields null without logging an error.
        if (!File.Exists(path)) return null;
        try
        {
            return JsonUtility.FromJson<SaveData>(File.ReadAllText(path));
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Не удалось загрузить сохранение: " + ex.Message);
            return null;
        }
    }
}
