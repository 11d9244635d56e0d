/*
 * Builds the game's two scenes in code. Register adds one builder per scene to the engine's build
 * list, and the engine runs a builder when that scene loads. The engine holds back Awake and
 * OnEnable until the builder returns, so every field set with With is in place before any script
 * wakes. The builders place objects through small helpers that give each a position and a box
 * collider or UI parts. They wire components to each other, to prefabs made with Engine.Asset, and
 * to clips and sprites that carry only names.
 */
using System;
using System.Linq;
using System.Reflection;
using SlimUI.ModernMenu;
using StarterAssets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's two scenes, built in code as the Unity editor would have saved them: objects, their
/// components and serialized fields. The art is blank: prefabs are empty objects, sprites and clips
/// have names only. README.md has the map of the game scene.
/// </summary>
public static class Scenes
{
    /// <summary>The build list: index 0 is the main menu, index 1 the game.</summary>
    public static void Register()
    {
        // Build index follows call order: MainMenu is 0 and SampleScene is 1. MainMenuPlay's
        // gameScene string must match the second name.
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        Engine.RegisterScene("SampleScene", BuildGame);
    }

    private static void BuildMainMenu()
    {
        Transform canvas = Canvas("Menu");
        Ui("Torch", canvas).AddComponent<TorchCursor>();
        Button continueButton = Ui("Continue", canvas).AddComponent<Button>();
        Button newGameButton = Ui("NewGame", canvas).AddComponent<Button>();
        UIMenuManager menuManager = new GameObject("MenuManager").AddComponent<UIMenuManager>();
        new GameObject("MenuController").AddComponent<MainMenuPlay>()
            .With("continueButton", continueButton)
            .With("newGameButton", newGameButton)
            .With("gameScene", "SampleScene")
            .With("menuManager", menuManager);
        Music();
    }

    private static void BuildGame()
    {
        // Floor, the corridor (x -2..2, z -2..36) and the monster's room (x -14..-2, z -6..6).
        Solid("Floor", new Vector3(0f, -0.5f, 15f), new Vector3(40f, 1f, 60f));
        // The back wall comes in two pieces, x -2.0..-0.6 and 0.6..2.0. This leaves the 1.2 m gap
        // that LockedDoor fills from its hinge at x -0.6.
        Solid("WallBackLeft", new Vector3(-1.3f, 1.5f, -2.1f), new Vector3(1.4f, 3f, 0.2f));
        Solid("WallBackRight", new Vector3(1.3f, 1.5f, -2.1f), new Vector3(1.4f, 3f, 0.2f));
        // The left wall likewise stops at z -0.6 and resumes at 0.6: WallLeftNear spans z
        // -6.0..-0.6 and WallLeft spans 0.6..36.0. Door's hinge sits at z -0.6, and its yaw of -90
        // turns the leaf's local X axis to world +z. The leaf therefore covers that gap and leads
        // into the monster's room.
        Solid("WallLeftNear", new Vector3(-2.1f, 1.5f, -3.3f), new Vector3(0.2f, 3f, 5.4f));
        Solid("WallLeft", new Vector3(-2.1f, 1.5f, 18.3f), new Vector3(0.2f, 3f, 35.4f));
        Solid("WallRight", new Vector3(2.1f, 1.5f, 17f), new Vector3(0.2f, 3f, 38f));
        Solid("WallEnd", new Vector3(0f, 1.5f, 36.1f), new Vector3(4f, 3f, 0.2f));
        // Each cross wall leaves the same 1.2 m gap at x -0.6..0.6. PuzzleDoor closes it at z 20,
        // MechanismDoor at 26 and EventDoor at 30.
        foreach (float z in new[] { 20f, 26f, 30f })
        {
            Solid("WallCross", new Vector3(-1.3f, 1.5f, z), new Vector3(1.4f, 3f, 0.2f));
            Solid("WallCross", new Vector3(1.3f, 1.5f, z), new Vector3(1.4f, 3f, 0.2f));
        }
        // Walls 12.4 m long centred on x -8 reach from x -14.2 to -1.8, meeting the corridor's
        // left wall.
        Solid("RoomBack", new Vector3(-8f, 1.5f, -6.1f), new Vector3(12.4f, 3f, 0.2f));
        Solid("RoomFront", new Vector3(-8f, 1.5f, 6.1f), new Vector3(12.4f, 3f, 0.2f));
        Solid("RoomFar", new Vector3(-14.1f, 1.5f, 0f), new Vector3(0.2f, 3f, 12.4f));

        // The player, with the held candle under the camera.
        GameObject player = Place("Player", Vector3.zero);
        player.tag = "Player";
        // With reaches properties as well as fields, so the collider's center and radius are set
        // through it too.
        player.AddComponent<CharacterController>().With("center", new Vector3(0f, 1f, 0f)).With("radius", 0.4f);
        // The holder at 1.6 m is the camera's parent, and Commands.Screen reads the pitch from it.
        // Pickups and fixtures sit at this same height.
        Transform holder = Place("CameraHolder", new Vector3(0f, 1.6f, 0f), player.transform).transform;
        GameObject cameraObject = Place("Main Camera", Vector3.zero, holder);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        Transform visual = Place("CandleVisual", new Vector3(0.3f, -0.3f, 0.5f), holder).transform;
        // The five stage prefabs run in burn order, full to burned out. Engine.Asset takes each
        // out of the scene, so it exists only as a source to instantiate.
        Flame flame = Place("Flame", Vector3.zero, holder).AddComponent<Flame>()
            .With("stagePrefabs", new[] { "CandleFull", "CandleThreeQuarters", "CandleHalf", "CandleQuarter", "CandleBurnedOut" }
                .Select(n => Engine.Asset(new GameObject(n))).ToArray())
            .With("visualRoot", visual);

        Transform hud = Canvas("HUD");
        GameObject pickupPrompt = Label("PickupPrompt", hud, "E: pick up");
        PlayerController playerController = player.AddComponent<PlayerController>().With("cameraHolder", holder);
        PlayerInteractor interactor = player.AddComponent<PlayerInteractor>();
        CandlePicker picker = player.AddComponent<CandlePicker>().With("promptUI", pickupPrompt);
        StarterAssetsInputs inputs = player.AddComponent<StarterAssetsInputs>();
        FirstPersonController firstPerson = player.AddComponent<FirstPersonController>();

        CandleInventory inventory = new GameObject("CandleInventory").AddComponent<CandleInventory>().With("flame", flame);
        new GameObject("GameSaveManager").AddComponent<GameSaveManager>().With("player", player.transform);
        // Four objects below carry InteractableFragment (FragmentA, CandleB, FragmentB,
        // FragmentC), one more than this target.
        new GameObject("GameManager").AddComponent<GameManager>().fragmentsTarget = 3;
        new GameObject("ObjectiveManager").AddComponent<ObjectiveManager>();
        Music();

        // The HUD: candles, prompts, fragments, objective, and the menus' panels.
        GameObject candles = Ui("Candles", hud);
        // The icon is a UI prefab with a RectTransform, kept out of the scene by Engine.Asset.
        Image icon = Engine.Asset(new GameObject("CandleIcon", typeof(RectTransform)).AddComponent<Image>());
        candles.AddComponent<CandleHUD>()
            .With("flame", flame).With("inventory", inventory).With("container", candles.transform).With("iconPrefab", icon)
            .With("wearSprites", Enumerable.Range(0, 5).Select(i => new Sprite { name = "Wear" + i }).ToArray());
        GameObject prompt = Ui("Prompt", hud);
        prompt.AddComponent<InteractionPromptUI>()
            .With("group", prompt.AddComponent<CanvasGroup>())
            .With("label", Label("PromptText", prompt.transform, "").GetComponent<Text>());
        GameObject fragments = Label("Fragments", hud, "0");
        fragments.AddComponent<FragmentsUI>().With("count", fragments.GetComponent<Text>());
        GameObject objective = Label("Objective", hud, "");
        objective.AddComponent<ObjectiesUI>().With("objectivesText", objective.GetComponent<Text>());
        GameObject notEnough = Ui("NotEnough", hud);
        CanvasGroup notEnoughGroup = notEnough.AddComponent<CanvasGroup>();
        notEnoughGroup.alpha = 0f;
        Label("NotEnoughText", notEnough.transform, "Not enough fragments");
        notEnough.AddComponent<NotEnoughUI>().With("group", notEnoughGroup);

        GameObject pausePanel = Ui("PausePanel", hud);
        // The pause buttons live under PausePanel, an object separate from the one holding
        // PauseMenu. PauseMenu also receives the three player scripts in disableWhilePaused and
        // the starter inputs.
        PauseMenu pauseMenu = Ui("PauseMenu", hud).AddComponent<PauseMenu>()
            .With("continueButton", Button("PauseContinue", pausePanel.transform))
            .With("restartButton", Button("PauseRestart", pausePanel.transform))
            .With("mainMenuButton", Button("PauseMainMenu", pausePanel.transform))
            .With("pausePanel", pausePanel)
            .With("disableWhilePaused", new MonoBehaviour[] { playerController, interactor, picker })
            .With("starterInputs", inputs);
        GameObject gameOverPanel = Ui("GameOverPanel", hud);
        Label("GameOverText", gameOverPanel.transform, "The candle has burned out");
        // Besides its panel and two buttons, GameOver is wired to the inventory, the pause menu
        // and the first-person controller.
        Ui("GameOver", hud).AddComponent<GameOver>()
            .With("inventory", inventory)
            .With("gameOverPanel", gameOverPanel)
            .With("restartButton", Button("GameOverRestart", gameOverPanel.transform))
            .With("mainMenuButton", Button("GameOverMainMenu", gameOverPanel.transform))
            .With("pauseMenu", pauseMenu)
            .With("controller", firstPerson);
        GameObject deathPanel = Ui("DeathPanel", hud);
        Label("DeathText", deathPanel.transform, "You were caught");
        DeathUI death = Ui("DeathUI", hud).AddComponent<DeathUI>();
        // DeathUI and FinalUI expose public fields, which are set directly rather than through
        // With.
        death.panel = deathPanel;
        death.restartButton = Button("DeathRestart", deathPanel.transform);
        GameObject finalPanel = Ui("FinalPanel", hud);
        Label("FinalText", finalPanel.transform, "You escaped");
        FinalUI final = Ui("FinalUI", hud).AddComponent<FinalUI>();
        final.panel = finalPanel;
        final.restartButton = Button("FinalRestart", finalPanel.transform);
        final.exitButton = Button("FinalExit", finalPanel.transform);
        // Only the final panel is made inactive here; the other panels are built active.
        finalPanel.SetActive(false);

        // Ahead of the start, on the corridor's middle line at eye height: candles and fragments.
        Pickup("CandleA", 2f).AddComponent<CandleItem>().With("pickupSound", Clip("CandlePickup", 0.5f));
        Pickup("FragmentA", 3.5f).AddComponent<InteractableFragment>().With("pickupClip", Clip("FragmentPickup", 0.5f));
        GameObject candleB = Pickup("CandleB", 5f);
        candleB.AddComponent<CandleItem>().With("pickupSound", Clip("CandlePickup", 0.5f));
        candleB.AddComponent<InteractableFragment>().With("pickupClip", Clip("FragmentPickup", 0.5f));
        Pickup("FragmentB", 6.5f).AddComponent<InteractableFragment>().With("pickupClip", Clip("FragmentPickup", 0.5f));
        Pickup("FragmentC", 7.75f).AddComponent<InteractableFragment>().With("pickupClip", Clip("FragmentPickup", 0.5f));

        // Around the start: the door to the monster's room on the left, the locked door behind, the
        // switch and its lamp on the right.
        Door("Door", new Vector3(-2.05f, 0f, -0.6f), -90f, false).gameObject.AddComponent<InteractableDoor>();
        Door("LockedDoor", new Vector3(-0.6f, 0f, -2.05f), 0f, true).gameObject.AddComponent<InteractableDoor>();
        GameObject lamp = Place("ToggleLamp", new Vector3(1.5f, 2.8f, 0f));
        lamp.AddComponent<Light>().color = new Color(1f, 0.8f, 0.5f);
        // The switch sits on the right wall at z 0, beside the start, and has the lamp object as
        // its only target.
        Fixture("ToggleSwitch", 1.95f, 0f).AddComponent<InteractableToggle>().With("targets", new[] { lamp });

        // Further on: the symbol puzzle (red, green, blue on the right wall) and its door.
        DoorController puzzleDoor = Door("PuzzleDoor", new Vector3(-0.6f, 0f, 20f), 0f, false);
        GameObject puzzleObject = Place("SymbolPuzzle", new Vector3(1.5f, 2.5f, 19.5f));
        GameObject puzzleLamp = Place("PuzzleLamp", new Vector3(0f, 2.6f, 19.8f));
        SymbolPuzzle puzzle = puzzleObject.AddComponent<SymbolPuzzle>();
        // The buttons sit on the right wall at z 15, 16.2 and 17.4, with symbolIndex 0, 1 and 2
        // for red, green and blue. Each points back at the puzzle.
        PuzzleButton[] buttons = new[] { "PuzzleRed", "PuzzleGreen", "PuzzleBlue" }
            .Select((n, i) => Fixture(n, 1.95f, 15f + 1.2f * i).AddComponent<PuzzleButton>().With("puzzle", puzzle).With("symbolIndex", i))
            .ToArray();
        // The status lamp object holds both a Renderer and a Light.
        puzzle.With("buttons", buttons).With("door", puzzleDoor)
            .With("statusLamp", puzzleLamp.AddComponent<Renderer>()).With("statusLight", puzzleLamp.AddComponent<Light>())
            .With("pressClip", Clip("PuzzlePress", 0.3f)).With("errorClip", Clip("PuzzleError", 0.8f)).With("successClip", Clip("PuzzleSolved", 1.5f));

        // The mechanism button, on the left wall across from the puzzle, opens the door after it;
        // the last fragment opens the event door.
        Fixture("MechanismButton", -1.95f, 15f).AddComponent<MechanismButton>().With("door", Door("MechanismDoor", new Vector3(-0.6f, 0f, 26f), 0f, true));
        DoorController eventDoor = Door("EventDoor", new Vector3(-0.6f, 0f, 30f), 0f, true);
        // EventDoorOpener sits on the same object as the door it is given.
        eventDoor.gameObject.AddComponent<EventDoorOpener>().door = eventDoor;

        // Checkpoints and objective zones lie low across the corridor, under the line of sight.
        Zone("Checkpoint1", 10f).AddComponent<Checkpoint>().With("order", 1);
        Zone("Checkpoint2", 23f).AddComponent<Checkpoint>().With("order", 2);
        Zone("ZoneStart", 8f).AddComponent<TriggerZone>().With("objectiveId", ObjectiveManager.ObjectiveId.start);
        Zone("ZoneInvestigate", 12f).AddComponent<TriggerZone>().With("objectiveId", ObjectiveManager.ObjectiveId.investigate);
        Zone("ZoneSolvePuzzle", 22f).AddComponent<TriggerZone>().With("objectiveId", ObjectiveManager.ObjectiveId.solvePuzzle);
        Zone("ZoneFindFragments", 32f).AddComponent<TriggerZone>().With("objectiveId", ObjectiveManager.ObjectiveId.findFragments);
        Zone("ZoneFinish", 34f).AddComponent<TriggerZone>().With("objectiveId", ObjectiveManager.ObjectiveId.finish);

        // The monster patrols its room, out of sight behind the closed door.
        GameObject monster = Place("Monster", new Vector3(-8f, 0f, -3f));
        monster.AddComponent<CharacterController>().With("center", new Vector3(0f, 1f, 0f)).With("radius", 0.4f);
        monster.AddComponent<MonsterAI>()
            .With("patrolPoints", new[] { Place("PatrolPoint1", new Vector3(-8f, 0f, -3f)).transform, Place("PatrolPoint2", new Vector3(-8f, 0f, 3f)).transform })
            .With("growlClip", Clip("Growl", 1.5f)).With("screechClip", Clip("Screech", 2.3f)).With("footstepClip", Clip("Footstep", 0.4f));
    }

    /// <summary>The music manager, in both scenes; the first one is kept across loads.</summary>
    private static void Music()
    {
        new GameObject("Music").AddComponent<MusicManager>()
            .With("calmClip", Clip("CalmMusic", 120f)).With("chaseClip", Clip("ChaseMusic", 60f));
    }

    /// <summary>Sets a serialized field, as the editor does before Awake.</summary>
    public static T With<T>(this T target, string field, object value)
    {
        // Searches from the most derived type upward. DeclaredOnly with NonPublic finds a base
        // class's private fields, which a lookup on the derived type alone would miss. Within each
        // type a field wins over a property of the same name, and the first type that declares
        // either is used. A name found nowhere throws ArgumentException while the scene builds,
        // and SetValue throws if the value's type doesn't fit. Returns the target so calls chain.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo info = t.GetField(field, flags);
            PropertyInfo property = info == null ? t.GetProperty(field, flags) : null;
            if (info != null || property != null)
            {
                info?.SetValue(target, value);
                property?.SetValue(target, value);
                return target;
            }
        }
        throw new ArgumentException($"{target.GetType().Name} has no field {field}");
    }

    private static GameObject Place(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // With no parent, the local position is the world position. Passing false keeps the local
        // values as given instead of preserving a world placement.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    private static GameObject Solid(string name, Vector3 center, Vector3 size)
    {
        GameObject go = Place(name, center);
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>A door: its hinge at position, the leaf 1.2 m wide along its local X axis.</summary>
    private static DoorController Door(string name, Vector3 hinge, float yaw, bool locked)
    {
        GameObject door = Place(name, hinge);
        // Doors are root objects, so this world rotation is also their local one.
        door.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        GameObject leaf = Place("Leaf", Vector3.zero, door.transform);
        // A centre of 0.6 along X puts the hinge at the leaf's edge. The leaf spans local x 0..1.2
        // and y 0..2.2 and is 0.1 m thick.
        leaf.AddComponent<BoxCollider>().With("center", new Vector3(0.6f, 1.1f, 0f)).With("size", new Vector3(1.2f, 2.2f, 0.1f));
        return door.AddComponent<DoorController>().With("startLocked", locked).With("doorLeaf", leaf.transform)
            .With("openClip", Clip("DoorOpen", 1f)).With("closeClip", Clip("DoorClose", 1f)).With("lockedClip", Clip("DoorLocked", 0.5f));
    }

    private static GameObject Pickup(string name, float z)
    {
        GameObject go = Place(name, new Vector3(0f, 1.6f, z));
        go.AddComponent<BoxCollider>().With("size", new Vector3(0.3f, 0.3f, 0.3f)).isTrigger = true;
        return go;
    }

    /// <summary>A small fixture on a side wall at eye height.</summary>
    private static GameObject Fixture(string name, float x, float z)
    {
        GameObject go = Place(name, new Vector3(x, 1.6f, z));
        // The box is thin along x, 0.1 m, so the fixture lies flat against a side wall at x ±1.95.
        go.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.3f, 0.3f);
        return go;
    }

    private static GameObject Zone(string name, float z)
    {
        GameObject go = Place(name, new Vector3(0f, 0f, z));
        BoxCollider box = go.AddComponent<BoxCollider>();
        // A centre at y 0.6 with height 1.2 gives a box from the floor up to 1.2 m.
        box.center = new Vector3(0f, 0.6f, 0f);
        box.size = new Vector3(4f, 1.2f, 1f);
        box.isTrigger = true;
        return go;
    }

    /// <summary>An overlay canvas filling a 960 x 540 screen.</summary>
    private static Transform Canvas(string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.position = new Vector3(480f, 270f, 0f);
        go.AddComponent<Canvas>();
        return go.transform;
    }

    private static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    private static GameObject Label(string name, Transform parent, string text)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Text>().text = text;
        return go;
    }

    private static Button Button(string name, Transform parent) => Ui(name, parent).AddComponent<Button>();

    private static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };
}
