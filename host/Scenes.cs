// The host's scenes, in place of the engine's scene files: "Menu" and "GameScene" built from blank
// placeholder objects (no art), with the scripts of src/ and their serialized fields set.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    // The buttons of the scene shown, each usable while its owner is active.
    public static readonly Dictionary<string, (GameObject owner, Action press)> buttons = new Dictionary<string, (GameObject, Action)>();

    /// <summary>
    /// Each builder runs inside Engine.Load after the previous scene's objects have left the scene,
    /// so it builds everything anew.
    /// </summary>
    public static void Register()
    {
        Engine.Register("Menu", Menu);
        Engine.Register("GameScene", Game);
    }

    private static void Menu()
    {
        // The old scene's objects leave Engine's list but still report active. Without this Clear,
        // Play would still be accepted in the game scene.
        buttons.Clear();
        // Add sets the named fields by reflection, private ones included, before the first frame
        // sends Start.
        var menu = Add<MenuManager>(Make("MenuManager"), ("cheeringSound", new AudioClip("cheer")));
        Make("Resolution").AddComponent<ResolutionSetter>();
        buttons["Play"] = (menu.gameObject, () => menu.LoadScene("GameScene"));
        buttons["Cheer"] = (menu.gameObject, menu.Cheer);
        buttons["Quit"] = (menu.gameObject, menu.Quit);
    }

    private static void Game()
    {
        buttons.Clear();
        // Item and ProgressTracker are turned into templates by Engine.Prefab below, so they
        // appear in the scene only if a script instantiates them.
        var item = Make("Item", tag: "Item");
        Box(item, new Vector3(0, 0.3f, 0), new Vector3(0.6f, 0.6f, 0.6f), true);
        var tracker = Make("ProgressTracker");
        tracker.AddComponent<ProgressTracker>();
        var panel = Make("Tutorial");
        panel.AddComponent<Image>();
        // TutorialText is a child of the panel, so deactivating the panel also hides the text from
        // Find and FindObjectOfType.
        var text = Make("TutorialText", panel.transform).AddComponent<Text>();
        text.text = "Click the floor to walk. Find the item and bring it to the microwave.";
        var win = Make("WinPanel");
        win.SetActive(false);
        Add<GameManager>(Make("GameManager"), ("hiddenObject", Engine.Prefab(item)), ("progressTracker_Prefab", Engine.Prefab(tracker)),
            ("panel", panel), ("text", text), ("winPanel", win), ("cursor", new Texture2D("hand")));
        // Each Room call returns a template. The kitchen is kept apart from roomList, the player
        // is a template too, and spawnedRooms starts empty.
        Add<RoomManager>(Make("RoomManager"), ("kitchen", Room("Kitchen")),
            ("roomList", new List<GameObject> { Room("Bedroom"), Room("Bathroom"), Room("LivingRoom") }), ("playerPrefab", Boris()), ("spawnedRooms", new List<GameObject>()));
        Add<CameraManager>(Make("CameraManager"), ("camera_Prefab", Rig()));
        Add<SoundManager>(Make("SoundManager"), ("borisSounds", new[] { new AudioClip("step1"), new AudioClip("step2"), new AudioClip("step3") }));
        var pause = Make("PausePanel");
        // Resume and Menu belong to this panel, so Host accepts them only while it is active.
        pause.SetActive(false);
        var levelText = Make("LevelText").AddComponent<Text>();
        var ui = Add<UIManager>(Make("UI"), ("levelText", levelText), ("pausePanel", pause));
        Add<LevelIndicator>(ui.gameObject, ("text", levelText));
        buttons["Resume"] = (pause, ui.Resume);
        buttons["Menu"] = (pause, ui.QuitToMenu);
    }

    // A room 10 wide around its root, with a door spawn one room-width away on each side.
    private static GameObject Room(string name)
    {
        // The Room tag lets Host list each room's position after a load.
        var root = Make(name, tag: "Room");
        var room = root.AddComponent<Room>();
        // The floor box spans y −0.1 to 0, so its top lies at y = 0, where click X Z aims. It is
        // not a trigger, so standing on it sends no OnTriggerEnter.
        Box(Make("Floor", root.transform, tag: "Floor"), new Vector3(0, -0.05f, 0), new Vector3(10, 0.1f, 10), false);
        foreach (var (x, z) in new[] { (10, 0), (-10, 0), (0, 10), (0, -10) })
            room.availableSpawns.Add(Make("Spawn", root.transform, x, 0, z).AddComponent<RoomSpawn>().transform);
        // The furniture tops stand half a unit above the floor.
        var furniture = Make("Furniture", root.transform, 0, 0.5f, 0).AddComponent<Furniture>();
        // As children of Furniture, the table and cupboard sit at (−3, 0.5, −3) and (−3, 0.5, 3)
        // relative to the room root.
        furniture.roomFurni = new[] { Make("Table", furniture.transform, -3, 0, -3), Make("Cupboard", furniture.transform, -3, 0, 3) };
        // The lamp's trigger box fills y 0 to 1 at (3, 0, −3). Boris's box entering it sends
        // OnTriggerEnter to Boris's scripts.
        var lamp = Make("Lamp", root.transform, 3, 0, -3, "Interactive");
        lamp.AddComponent<Animator>();
        Box(lamp, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1), true);
        Set(room, "cameraPositions", new[] { Spot(root, -4, -4), Spot(root, 4, 4) });
        // Only the kitchen gets a Microwave-tagged trigger, the same size as the item's.
        if (name == "Kitchen") Box(Make("Microwave", root.transform, 3, 0, 3, "Microwave"), new Vector3(0, 0.3f, 0), new Vector3(0.6f, 0.6f, 0.6f), true);
        // Prefab takes the root and every child out of the scene.
        return Engine.Prefab(root);
    }

    private static Transform Spot(GameObject room, float x, float z)
    {
        var spot = Make("CameraSpot", room.transform, x, 6, z).transform;
        // The spot looks toward the room root. For example, the spot at (−4, 6, −4) faces along
        // (4, −6, 4), down and inward.
        spot.rotation = Quaternion.LookRotation(new Vector3(-x, -6, -z));
        return spot;
    }

    private static GameObject Boris()
    {
        var boris = Make("Boris", tag: "Player");
        // Target becomes a template, and its transform is handed over as inputPrefab. The Animator
        // is added to Boris and also stored in the animator field.
        Add<Character_Controller>(boris, ("inputPrefab", Engine.Prefab(Make("Target")).transform), ("animator", boris.AddComponent<Animator>()));
        // The box is 0.8 wide and 2 high, with its base at Boris's origin. As a non-trigger, it is
        // the side that receives OnTriggerEnter on overlapping the item, the lamp or the
        // microwave.
        Box(boris, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f), false);
        return Engine.Prefab(boris);
    }

    // The scripts find the camera at GetChild(0).GetChild(0): rig, pivot, camera.
    private static GameObject Rig()
    {
        var rig = Make("CameraRig");
        var pivot = Make("Pivot", rig.transform);
        pivot.AddComponent<CameraRotater>();
        // The camera sits 20 up and 3 back from the pivot and looks along (0, −20, 3), back at the
        // pivot's origin. Its MainCamera tag lets Camera.main find an instantiated copy.
        var camera = Make("Camera", pivot.transform, 0, 20, -3, "MainCamera");
        camera.AddComponent<Camera>();
        camera.transform.localRotation = Quaternion.LookRotation(new Vector3(0, -20, 3));
        return Engine.Prefab(rig);
    }

    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
    {
        // The parent is set before localPosition. The parent setter keeps the world pose, so
        // setting the position afterwards leaves x, y, z as offsets from the parent.
        var o = new GameObject(name) { tag = tag };
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    private static void Box(GameObject o, Vector3 center, Vector3 size, bool trigger)
    {
        var box = o.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
    }

    private static T Add<T>(GameObject o, params (string field, object value)[] fields) where T : Component, new()
    {
        // AddComponent calls no script method, so these fields are in place before Start is first
        // sent.
        T c = o.AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        return c;
    }

    /// <summary>
    /// If no field of that name is found, GetField returns null and SetValue throws.
    /// </summary>
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
