// Plays the game through the host's scenes and commands, one test a job, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Collects everything the game writes to the console. Play clears it before each batch, but
    /// WalkInto runs commands without clearing, so output.ToString() holds everything since the
    /// last Play.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    // A fresh world in the menu, with a PlayerPrefs file of its own.
    public GameTests()
    {
        // Redirecting the console lets the tests search the game's messages, such as "MenuManager
        // plays cheer" or "Lamp: trigger Touched".
        Console.SetOut(output);
        // Each test gets its own PlayerPrefs file, so a level saved in one test is not seen by the
        // next.
        PlayerPrefs.file = Path.GetTempFileName();
        Restart();
    }

    /// <summary>
    /// Rebuilds the world and starts the host again in the menu. PlayerPrefs.file is left alone, so
    /// a restarted game still finds the level saved before it.
    /// </summary>
    private static void Restart()
    {
        Engine.Reset();
        Host.Start();
    }

    /// <summary>
    /// Runs the commands in order and returns only the text they printed, because the writer is
    /// cleared first.
    /// </summary>
    private string Play(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands) Host.Run(command);
        return output.ToString();
    }

    private static GameObject Boris => GameObject.FindGameObjectWithTag("Player");
    private static GameManager Game => UnityEngine.Object.FindObjectOfType<GameManager>();
    private static Vector3 Spot(string name) => GameObject.Find(name).transform.position;
    private static bool Walking => Boris.GetComponent<Animator>().GetBool("Walking");
    /// <summary>
    /// Drops the height so that distances and directions are measured on the floor plane.
    /// </summary>
    private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    /// <summary>
    /// Reads a private instance field by reflection, for state the game keeps to itself, such as a
    /// camera list or camera spots.
    /// </summary>
    private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    // Walks to a point just short of the target, then clicks the floor just beyond it, in line with
    // Boris, until he stands on it.
    private static void WalkInto(Vector3 target)
    {
        // Example: Boris at the origin and target (10,0,0) give before = (8.5,0,0). The wait that
        // follows is the flat distance divided by 4 plus 0.5, so 8.5/4 + 0.5 = 2.625 seconds.
        Vector3 before = target - Flat(target - Boris.transform.position).normalized * 1.5f;
        // Invariant formatting always writes a decimal point, whatever the machine's culture, so
        // the host can parse the numbers.
        Host.Run(FormattableString.Invariant($"click {before.x} {before.z}"));
        Host.Run(FormattableString.Invariant($"wait {Flat(before - Boris.transform.position).magnitude / 4 + 0.5f}"));
        // Each click aims 1.5 past the target, on the line from Boris, so he walks through it
        // instead of stopping short. The loop ends once he is within 0.3, or after 500 clicks if
        // he never gets there; the test's own asserts then fail instead of hanging.
        for (int i = 0; i < 500 && Flat(Boris.transform.position - target).magnitude > 0.3f; i++)
        {
            Vector3 beyond = target + Flat(target - Boris.transform.position).normalized * 1.5f;
            Host.Run(FormattableString.Invariant($"click {beyond.x} {beyond.z}"));
        }
    }

    [Fact]
    public void MenuButtonsCheerQuitPlayAndTheResolutionIsSet()
    {
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        // Splitting on a phrase gives one more part than it has occurrences, so 3 parts means
        // exactly two cheers.
        Assert.Equal(3, Play("button Cheer", "button Cheer").Split("MenuManager plays cheer").Length);
        Play("button Quit");
        Assert.True(Application.quitRequested);
        Play("button Play");
        // The Play button's scene load must have taken effect by the time the command returns.
        Assert.Equal("GameScene", Engine.scene);
    }

    [Fact]
    public void TheHouseHoldsEachRoomOnceOneRoomWidthApartWithBorisInTheKitchen()
    {
        // The layout is rebuilt three times from scratch, so the checks below hold for more than
        // one house.
        for (int house = 0; house < 3; house++)
        {
            Restart();
            Play("button Play");
            var rooms = GameObject.FindGameObjectsWithTag("Room");
            // Names are sorted before comparing, so the order in which rooms were spawned does not
            // matter.
            Assert.Equal(new[] { "Bathroom(Clone)", "Bedroom(Clone)", "Kitchen(Clone)", "LivingRoom(Clone)" }, rooms.Select(r => r.name).OrderBy(n => n));
            // Four distinct positions means no two rooms share a spot.
            Assert.Equal(4, rooms.Select(r => r.transform.position.ToString()).Distinct().Count());
            // Every room has another room 10 away, within 0.01, so none stands apart from the
            // rest.
            Assert.All(rooms, r => Assert.Contains(rooms, o => Math.Abs(Vector3.Distance(o.transform.position, r.transform.position) - 10) < 0.01f));
            Assert.True(Vector3.Distance(Boris.transform.position, Spot("Kitchen(Clone)")) < 5);
            // No door spawn left to pick sits on a room, so no room can be stacked on another.
            Assert.All(UnityEngine.Object.FindObjectOfType<RoomManager>().spawns, s => Assert.True(s.gameObject.activeSelf));
        }
    }

    [Fact]
    public void EachRoomHasARigAndOnlyTheRigOfBorissRoomIsOn()
    {
        Play("button Play");
        var rigs = Field<List<GameObject>>(UnityEngine.Object.FindObjectOfType<CameraManager>(), "cameras");
        var rooms = GameObject.FindGameObjectsWithTag("Room").Select(r => r.transform.position).ToList();
        Assert.Equal(rooms.Select(p => p.ToString()).OrderBy(p => p), rigs.Select(r => r.transform.position.ToString()).OrderBy(p => p));
        // Picks a room whose position lies 10 from the origin.
        Vector3 next = rooms.First(p => Math.Abs(p.magnitude - 10) < 0.01f);
        WalkInto(next);
        Play("wait 0.5");
        // Half a second after Boris arrives, exactly one rig is on, and it is the one at the room
        // he entered.
        Assert.Equal(next, rigs.Single(r => r.activeSelf).transform.position);
    }

    [Fact]
    public void ARightButtonDragTurnsTheCameraUnlessLocked()
    {
        Play("button Play");
        var pivot = UnityEngine.Object.FindObjectOfType<CameraRotater>();
        // Mouse movement with no drag must leave the pivot facing forward.
        Input.mouseX = 10;
        Play("wait 0");
        Assert.Equal(Vector3.forward, pivot.transform.forward);
        Play("drag 10");
        Vector3 turned = pivot.transform.forward;
        Assert.NotEqual(Vector3.forward, turned);
        // While locked, a drag changes nothing, so the direction stays as the last turn left it.
        pivot.locked = true;
        Play("drag 10");
        Assert.Equal(turned, pivot.transform.forward);
    }

    [Fact]
    public void AFloorClickWalksBorisThereWithOneStepSoundInFiveSeconds()
    {
        Play("button Play");
        string said = Play("click 4 0", "wait 0.2");
        // forward.x above 0.5 means Boris faces the +x side, toward (4,0,0), while still walking.
        Assert.True(Boris.transform.forward.x > 0.5f && Walking);
        said += Play("wait 3");
        Assert.True(Vector3.Distance(Boris.transform.position, new Vector3(4, 0, 0)) < 0.5f && !Walking);
        said += Play("click 0 0", "wait 1");
        // The two walks span 4.2 seconds in all, and two parts means only one step sound was
        // played.
        Assert.Equal(2, said.Split("SoundManager plays step").Length);
    }

    [Fact]
    public void TheFirstClickFadesTheTutorialOut()
    {
        Play("button Play", "wait 1.2");
        var image = GameObject.Find("Tutorial").GetComponent<Image>();
        // The tutorial is fully shown after 1.2 seconds. The first floor click then fades both the
        // image and its text to zero within a second.
        Assert.Equal(1, image.color.a);
        Play("click 0 2", "wait 1");
        Assert.True(image.color.a <= 0 && GameObject.Find("TutorialText").GetComponent<Text>().color.a <= 0);
    }

    [Fact]
    public void TheCursorChangesOverInteractiveObjectsOnly()
    {
        // Frames before the first camera is picked pass without an error.
        Assert.DoesNotContain("Exception", Play("button Play", "click Lamp"));
        // Pointing at the lamp gives the hand cursor, and the floor click that follows clears it
        // to null.
        Assert.Equal("hand", Cursor.texture.name);
        Play("click 0 2");
        Assert.Null(Cursor.texture);
    }

    [Fact]
    public void WalkingIntoAnInteractiveObjectTriggersIt()
    {
        Play("button Play");
        WalkInto(Spot("Lamp"));
        // The lamp message comes from WalkInto's commands, which are still in output because
        // nothing cleared it.
        Assert.Contains("Lamp: trigger Touched", output.ToString());
    }

    [Fact]
    public void AfterOneSecondOneItemStandsOnAPieceOfFurniture()
    {
        Play("button Play", "wait 1.2");
        Vector3 item = GameObject.FindGameObjectsWithTag("Item").Single().transform.position;
        // Collects every piece listed in each room's roomFurni. The item must sit exactly on one
        // of them.
        var furniture = GameObject.FindGameObjectsWithTag("Room").SelectMany(r => r.GetComponentInChildren<Furniture>().roomFurni);
        Assert.Contains(furniture, f => f.transform.position == item);
    }

    [Fact]
    public void TheItemFollowsBorisOnlyAfterHeTouchedItAndTheTimerRunsAtTheLevelsRate()
    {
        // The level is saved before Play, so the round starts at level 2.
        PlayerPrefs.SetInt("level", 2);
        Play("button Play", "wait 1.2");
        Vector3 spot = Spot("Item(Clone)");
        Play("click Item(Clone)", "wait 1");
        // An item Boris has not touched stays where it is when clicked. The timer is still at 20
        // after a second.
        Assert.Equal((spot, 20f), (Spot("Item(Clone)"), Game.timer));
        WalkInto(spot);
        float timer = Game.timer;
        Vector3 room = GameObject.FindGameObjectsWithTag("Room").Select(r => r.transform.position).OrderBy(p => Vector3.Distance(p, spot)).First();
        Play(FormattableString.Invariant($"click {room.x} {room.z}"), "wait 8");
        // Once the item is touched, 8 seconds take 16 off the timer, which is 2 per second at
        // level 2.
        Assert.Equal(timer - 16, Game.timer, 0.1);
        Play("click Item(Clone)", "wait 0.5");
        // After the touch, a click puts the item at Boris's position plus (1,1,0).
        Assert.Equal(Boris.transform.position + new Vector3(1, 1, 0), Spot("Item(Clone)"));
    }

    [Fact]
    public void TheItemAtTheMicrowaveInTimeWinsAndTheNextRoundIsOneLevelUp()
    {
        Play("button Play", "wait 1.2");
        WalkInto(Spot("Item(Clone)"));
        Play("click Item(Clone)");
        WalkInto(Spot("Microwave"));
        Assert.True(Game.winPanel.activeSelf);
        // Once the win shows, 5.2 seconds pass and the level goes from 0 to 1. The text then reads
        // 2021, one year past level 0's 2020.
        Play("wait 5.2");
        Assert.Equal(1, Game.currentLevel);
        Assert.StartsWith("Year: 2021", GameObject.Find("LevelText").GetComponent<Text>().text);
    }

    [Fact]
    public void TheItemAtTheMicrowaveAfterTheTimerRanOutLosesToLevelZero()
    {
        PlayerPrefs.SetInt("level", 2);
        Play("button Play", "wait 1.2");
        WalkInto(Spot("Item(Clone)"));
        // At 2 a second, ten seconds empty the 20-second timer before Boris reaches the microwave,
        // so the round is lost and the level drops to 0.
        Play("wait 10");
        WalkInto(Spot("Microwave"));
        Play("wait 5.2");
        Assert.Equal(0, Game.currentLevel);
    }

    [Fact]
    public void TheLevelTextShowsForFiveSeconds()
    {
        Play("button Play");
        Assert.Equal("Year: 2020 \n Location: 10 Downing Street", GameObject.Find("LevelText").GetComponent<Text>().text);
        Play("wait 5.2");
        Assert.Null(GameObject.Find("LevelText"));
    }

    [Fact]
    public void EscapePausesResumesAndTheMenuKeepsTheLevel()
    {
        PlayerPrefs.SetInt("level", 1);
        Play("button Play", "key Escape", "click 0 4", "wait 1");
        // Pausing sets timeScale to 0, and the floor click given during the pause leaves Boris at
        // the origin.
        Assert.Equal((Vector3.zero, 0f, true), (Boris.transform.position, Time.timeScale, (bool)GameObject.Find("PausePanel")));
        Play("key Escape", "wait 1");
        Assert.Equal((1f, false), (Time.timeScale, (bool)GameObject.Find("PausePanel")));
        // After the second Escape, the click given during the pause moves Boris once time runs
        // again.
        Assert.NotEqual(Vector3.zero, Boris.transform.position);
        Play("key Escape", "button Resume");
        Assert.Equal((1f, false), (Time.timeScale, (bool)GameObject.Find("PausePanel")));
        Play("key Escape", "button Menu");
        // Leaving through Menu sets timeScale back to 1 from the paused 0.
        Assert.Equal(("Menu", 1f), (Engine.scene, Time.timeScale));
        Play("button Play");
        Assert.Equal(1, Game.currentLevel);
    }

    [Fact]
    public void ALevelReachedIsThereAfterANewStart()
    {
        Play("button Play");
        // Calling WinCondition directly raises the level, and Restart keeps the PlayerPrefs file
        // that stores it.
        Game.WinCondition();
        Restart();
        Play("button Play");
        Assert.Equal(1, Game.currentLevel);
    }

    [Fact]
    public void BorisIsHereMovesTheCameraToTheFarthestSpotUntilBorisIsGone()
    {
        Play("button Play");
        var kitchen = GameObject.Find("Kitchen(Clone)").GetComponent<Room>();
        var spots = Field<Transform[]>(kitchen, "cameraPositions");
        // BorisIsHere puts the main camera on the first spot. Walking to (-2,-1) moves it to the
        // second spot, and after BorisIsGone a walk to (2,1) leaves it there.
        kitchen.BorisIsHere();
        Assert.Equal(spots[0].position, Camera.main.transform.position);
        Play("click -2 -1", "wait 2");
        Assert.Equal(spots[1].position, Camera.main.transform.position);
        kitchen.BorisIsGone();
        Play("click 2 1", "wait 2");
        Assert.Equal(spots[1].position, Camera.main.transform.position);
    }

    [Fact]
    public void NoWinWithoutTheItemNoTimerAtLevelZeroAndRoomsOnOneSpotRebuildTheHouse()
    {
        Play("button Play", "wait 1.2");
        WalkInto(Spot("Microwave"));
        Play("wait 1");
        // Reaching the microwave without the item shows no win.
        Assert.False(Game.winPanel.activeSelf);
        WalkInto(Spot("Item(Clone)"));
        Play("wait 1");
        // At level 0, touching the item leaves the timer at 20.
        Assert.Equal(20, Game.timer);
        var rooms = GameObject.FindGameObjectsWithTag("Room");
        // Puts two rooms on one spot, then calls the private CheckRooms. The "wait 0" lets the
        // load queued for the end of the frame run, and the rebuilt house again has four distinct
        // positions.
        rooms[1].transform.position = rooms[0].transform.position;
        int loads = Engine.loads;
        typeof(RoomManager).GetMethod("CheckRooms", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(UnityEngine.Object.FindObjectOfType<RoomManager>(), null);
        Play("wait 0");
        Assert.True(Engine.loads > loads);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Room").Select(r => r.transform.position.ToString()).Distinct().Count());
    }
}
