/*
 * Plays the player's part against the engine and reports what results. Each input command first
 * changes the keyboard or mouse state, then runs whole frames of FrameTime through Engine.Frame,
 * so scripts read the change during those frames. Wait, Key, Look, the mouse Click, the button
 * Click and Quit each run frames; Point runs none. Screen takes one snapshot of the active objects
 * and writes a line for each player, candle, door, light and monster, plus an indented tree for
 * each active canvas, built by Describe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StarterAssets;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>What the player does (frames of 0.02 s, keys, mouse, button clicks) and what the screen shows.</summary>
public static class Commands
{
    public const float FrameTime = 0.02f;

    /// <summary>
    /// A word missing from this map makes Key throw KeyNotFoundException, which Program turns into
    /// its usage line.
    /// </summary>
    private static readonly Dictionary<string, Key> Keys = new Dictionary<string, Key>
    {
        ["w"] = UnityEngine.InputSystem.Key.W, ["a"] = UnityEngine.InputSystem.Key.A, ["s"] = UnityEngine.InputSystem.Key.S,
        ["d"] = UnityEngine.InputSystem.Key.D, ["e"] = UnityEngine.InputSystem.Key.E,
        ["space"] = UnityEngine.InputSystem.Key.Space, ["escape"] = UnityEngine.InputSystem.Key.Escape
    };

    /// <summary>
    /// Runs Frames(seconds) frames and stops early once a quit has been carried out. For example,
    /// 0.5 s rounds to 25 frames of 0.02 s, while 0.005 s gives 0.25 steps, which rounds to 0, so
    /// no frame passes.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (int i = 0; i < Frames(seconds) && Engine.Running; i++)
        {
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>Presses a key and holds it for the given seconds (at least one frame).</summary>
    public static void Key(string key, float seconds = 0f)
    {
        KeyControl control = Keyboard.current[Keys[key]];
        // The press comes before any frame, so the first frame's Advance reports the key as
        // pressed this frame. Math.Max makes a hold of 0 last one frame (0.02 / 0.02 = 1). The
        // release is seen only by frames run after this call.
        control.Press();
        Wait(Math.Max(seconds, FrameTime));
        control.Release();
    }

    public static void Look(float dx, float dy)
    {
        // Move only queues the delta. The frame run here is the one whose Advance turns it into
        // Mouse.delta, so the look applies on exactly this frame.
        Mouse.current.Move(new Vector2(dx, dy));
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// Runs no frame, so the new position is first read on whatever frame the next command runs.
    /// </summary>
    public static void Point(float x, float y) => Mouse.current.WarpCursorPosition(new Vector2(x, y));

    /// <summary>Presses the left mouse button for one frame.</summary>
    public static void Click()
    {
        Mouse.current.leftButton.Press();
        Engine.Frame(FrameTime);
        Mouse.current.leftButton.Release();
    }

    /// <summary>Clicks a shown, interactable UI button, then lets one frame pass.</summary>
    public static string Click(string name)
    {
        // Engine.Objects holds the scene's objects, inactive ones too but not assets. The first
        // object of that name that carries a Button is taken, and the checks below say why it
        // can't be clicked.
        Button button = Engine.Objects.Where(o => o.name == name).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null)
        {
            return $"no button {name}";
        }
        if (!button.gameObject.activeInHierarchy)
        {
            return $"{name} is not shown";
        }
        if (!button.interactable)
        {
            return $"{name} is not interactable";
        }
        // Invokes the listeners directly, without pointer events. The frame after lets whatever
        // they queued, such as a scene load, be carried out at the end of that frame.
        button.onClick.Invoke();
        Engine.Frame(FrameTime);
        return $"clicked {name}";
    }

    public static void Quit()
    {
        // Application.Quit only requests the quit. The frame after it calls OnApplicationQuit and
        // clears Engine.Running, which ends both Wait's loop and Program's read loop.
        Application.Quit();
        Engine.Frame(FrameTime);
    }

    private static int Frames(float seconds) => (int)Math.Round(seconds / FrameTime);

    public static string Screen()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine($"scene {SceneManager.GetActiveScene().name}, timeScale {Time.timeScale:0.##}, cursor {Cursor.lockState}{(Cursor.visible ? "" : " (hidden)")}");
        List<GameObject> shown = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (PlayerController player in shown.Select(o => o.GetComponent<PlayerController>()).Where(c => c != null))
        {
            // The camera's parent is the object that pitches. Passing true lets
            // GetComponentInChildren find the camera even when it is inactive.
            Transform holder = player.GetComponentInChildren<Camera>(true).transform.parent;
            // Euler angles come back in 0..360, so a holder tilted to 350 reads as pitch -10,
            // while 30 stays 30.
            float pitch = holder.localEulerAngles.x > 180f ? holder.localEulerAngles.x - 360f : holder.localEulerAngles.x;
            s.AppendLine($"player at {player.transform.position}, yaw {player.transform.eulerAngles.y:0.#}, pitch {pitch:0.#}"
                + (player.enabled ? "" : " (no control)"));
        }
        foreach (Flame flame in shown.Select(o => o.GetComponent<Flame>()).Where(c => c != null))
        {
            s.AppendLine($"candle {flame.Remaining:0.0} s left, stage {flame.CurrentStage}{(flame.BurnedOut ? " (burned out)" : "")}");
        }
        foreach (Canvas canvas in shown.Select(o => o.GetComponent<Canvas>()).Where(c => c != null))
        {
            s.AppendLine($"ui {canvas.name}:");
            foreach (Transform child in canvas.transform)
            {
                Describe(child, 1, s);
            }
        }
        foreach (DoorController door in shown.Select(o => o.GetComponent<DoorController>()).Where(c => c != null))
        {
            s.AppendLine($"door {door.name}: {(door.IsOpen ? "open" : "closed")}, {(door.IsLocked ? "locked" : "unlocked")}");
        }
        foreach (Light light in shown.Select(o => o.GetComponent<Light>()).Where(c => c != null))
        {
            s.AppendLine($"light {light.name}: {light.color}");
        }
        foreach (MonsterAI monster in shown.Select(o => o.GetComponent<MonsterAI>()).Where(c => c != null))
        {
            s.AppendLine($"monster {monster.name} at {monster.transform.position}{(monster.enabled ? "" : " (stopped)")}");
        }
        return s.ToString();
    }

    /// <summary>One line for each shown UI element: panels, texts, buttons, images, canvas groups.</summary>
    private static void Describe(Transform t, int depth, StringBuilder s)
    {
        // An inactive element hides its whole subtree, children included.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        string indent = new string(' ', depth * 2);
        List<string> parts = new List<string>();
        if (t.GetComponent<Text>() is Text text)
        {
            parts.Add($"text \"{text.text}\"");
        }
        if (t.GetComponent<Button>() is Button button)
        {
            parts.Add(button.interactable ? "button" : "button (not interactable)");
        }
        if (t.GetComponent<Image>() is Image image)
        {
            parts.Add($"image {(image.sprite != null ? image.sprite.name : "(no sprite)")}");
            if (image.material != null)
            {
                Vector4 center = image.material.GetVector("_Center");
                parts.Add($"material {image.material.shader.name}, light at ({center.x:0}, {center.y:0}), radius {image.material.GetFloat("_Radius"):0.0}");
            }
        }
        if (t.GetComponent<CanvasGroup>() is CanvasGroup group)
        {
            parts.Add($"alpha {group.alpha:0.00}");
        }
        // An element with none of the listed components shows as a panel only when it has
        // children. An empty leaf gets no line.
        if (parts.Count == 0 && t.childCount > 0)
        {
            parts.Add("panel");
        }
        if (parts.Count > 0)
        {
            s.AppendLine($"{indent}{t.name}: {string.Join(", ", parts)}");
        }
        // Children are still described one indent step deeper, even when this element printed no
        // line.
        foreach (Transform child in t)
        {
            Describe(child, depth + 1, s);
        }
    }
}
