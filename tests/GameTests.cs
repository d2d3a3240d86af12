// The game's tests: one a job, on the scenes that the start builds, driven as the host does.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Program;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job (J1 to J11) with the rules it rests on, each in a new Level1.</summary>
public class GameTests
{
    /// <summary>
    /// The first active Character-tagged object. In a fresh Level1 that is the unparented prefab
    /// from Build, so tests that need spawned copies use Spawned.
    /// </summary>
    static Character character => GameObject.FindGameObjectWithTag("Character").GetComponent<Character>();

    static PipeBasic pipe => tile.GetComponent<PipeBasic>();

    static GameTests() => SceneManager.sceneLoaded += Build;

    /// <summary>
    /// Each test first loads Level1 and runs one frame, so Build has replaced the scene and the
    /// Program fields. Those fields are shared statics, which is why the tests run one at a time.
    /// </summary>
    public GameTests()
    {
        SceneManager.LoadScene("Level1");
        Engine.Frame();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    static void Mouse(string message) => tile.gameObject.SendMessage(message);

    // Drags the tile to (x, y) over a frame: returns where it was before the release.
    static Vector3 Drag(float x, float y)
    {
        // The press happens at the tile's own position, and the mouse then moves for one frame so
        // the tile can follow before the release.
        Input.mousePosition = tile.transform.position;
        Mouse("OnMouseDown");
        Input.mousePosition = new(x, y, 0);
        Engine.Frame();
        Vector3 dragged = tile.transform.position;
        Mouse("OnMouseUp");
        return dragged;
    }

    /// <summary>
    /// Each call makes a fresh object with the given tag as the thing hit; speed becomes the y of
    /// the relative velocity.
    /// </summary>
    static void Hit(string tag, float speed) => character.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = new GameObject(tag) { tag = tag }.AddComponent<Collider2D>(), relativeVelocity = new Vector3(0, speed, 0) });

    /// <summary>
    /// Spawned copies sit under the characters layer; the prefab has no parent and is left out.
    /// </summary>
    static GameObject[] Spawned() => GameObject.FindGameObjectsWithTag("Character").Where(c => c.transform.parent != null).ToArray();

    /// <summary>
    /// While held, the tile is expected to track the mouse exactly and then land on the slot at (0,
    /// 2). A drop away from any slot should send it back to (4, -2) and free the slot, and an
    /// occupied slot should refuse it.
    /// </summary>
    [Fact]
    public void J1_TileFollowsTheMouseAndSnapsToAFreeSlotElseGoesBack()
    {
        Assert.Equal(new Vector3(0.5f, 2.5f, 0), Drag(0.5f, 2.5f));
        Assert.Equal((new Vector3(0, 2, 0), true), (tile.transform.position, slot.occupied));
        Drag(4, 0);
        Assert.Equal((new Vector3(4, -2, 0), false), (tile.transform.position, slot.occupied));
        slot.occupied = true;
        Drag(0, 2);
        Assert.Equal(new Vector3(4, -2, 0), tile.transform.position);
    }

    /// <summary>
    /// The test expects 0 within 1 degree when starting from 100: 100 snaps to 90, the nearest
    /// quarter, and a quarter turn clockwise then gives 0.
    /// </summary>
    [Fact]
    public void J2_ClickSnapsToTheNearestDirectionThenTurnsClockwise()
    {
        Drag(0, 2);
        tile.transform.rotation = Quaternion.AngleAxis(100, Vector3.forward);
        Drag(0, 2);
        Assert.Equal(0, Quaternion.Angle(Quaternion.identity, tile.transform.rotation), 1);
    }

    /// <summary>
    /// The colours are set here so the expected values are known. At the end, once dragging and
    /// hover are over, both the indicator and the tile shape are expected to be transparent white.
    /// </summary>
    [Fact]
    public void J3_SlotUnderADraggedTileLightsUpAndHoverTintsTheTile()
    {
        (slot.greenColor, slot.redColor, tile.mouseOverColor) = (new Color(0, 1, 0, 1), new Color(1, 0, 0, 1), new Color(1, 1, 0, 1));
        Mouse("OnMouseEnter");
        Mouse("OnMouseDown");
        Input.mousePosition = new(0, 2, 0);
        Engine.Frame();
        Mouse("OnMouseExit");
        Assert.Equal((slot.greenColor, tile.mouseOverColor), (slot.indicator.color, tile.shape.color));
        slot.occupied = true;
        Engine.Frame();
        Assert.Equal(slot.redColor, slot.indicator.color);
        Mouse("OnMouseUp");
        Engine.Frame();
        Mouse("OnMouseExit");
        Assert.Equal((new Color(1, 1, 1, 0), new Color(1, 1, 1, 0)), (slot.indicator.color, tile.shape.color));
    }

    /// <summary>
    /// finished is preset to 5 to show that TogglePlay resets it; tofinish 1 matches the single
    /// spawning entry. With restartAfter 0.1, a spawn point still running would spawn again within
    /// the 60 frames (1.2 s), but the test expects none.
    /// </summary>
    [Fact]
    public void J4_PlayLocksTilesAndSpawnsAndEditStopsSpawnsAndPipeRides()
    {
        Assert.True(mode.playButton.activeSelf && !mode.editButton.activeSelf);
        spawn.restartAfter = 0.1f;
        mode.finished = 5;
        mode.TogglePlay();
        Assert.Equal((false, true, 0, 1), (mode.playButton.activeSelf, mode.editButton.activeSelf, mode.finished, mode.tofinish));
        Assert.Equal(new Vector3(4, -2, 0), Drag(0, 2));
        Assert.Single(Spawned());
        character.EnterPipe(pipe);
        mode.ToggleEdit();
        Frames(60);
        Assert.Equal((0, false), (Spawned().Length, character.GetComponent<Rigidbody2D>().simulated));
        Assert.Equal(new Vector3(0, 2, 0), Drag(0, 2));
    }

    /// <summary>
    /// At 0.02 s per frame, the entry due at 0.1 s appears within 5 frames. Another 12 frames (0.24
    /// s) pass restartAfter 0.2, and a third character is expected, with tofinish at 4.
    /// </summary>
    [Fact]
    public void J5_SpawnPointSpawnsEachThingAtItsTimeAndRestarts()
    {
        spawn.spawning.Add(new SpawnThing { time = 0.1f, prefab = character.gameObject });
        spawn.restartAfter = 0.2f;
        mode.TogglePlay();
        Engine.Frame();
        Transform first = Assert.Single(Spawned()).transform;
        Assert.Equal((new Vector3(0, 5, 0), GameObject.FindGameObjectWithTag("CharactersLayer").transform), (first.position, first.parent));
        Frames(5);
        Assert.Equal(2, Spawned().Length);
        Frames(12);
        Assert.Equal((3, 4), (Spawned().Length, mode.tofinish));
    }

    /// <summary>
    /// The obstacle hit at speed 1 must not splash. Two Splash objects are expected because Build's
    /// splash prefab at (0, -20) carries the tag too; the copy made at (1, 2) comes after it in the
    /// object list.
    /// </summary>
    [Fact]
    public void J6_CharacterSplashesOnTheFloorUnlessAnObstacleLandsSoftly()
    {
        character.transform.position = new(1, 2, 0);
        character.isObstacle = true;
        Hit("Floor", 1);
        character.EnterPipe(pipe);
        Assert.True(character.GetComponent<Rigidbody2D>().simulated);
        Hit("Floor", 6);
        GameObject[] splashes = GameObject.FindGameObjectsWithTag("Splash");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Character"));
        Assert.Equal((2, new Vector3(1, 2, 0)), (splashes.Length, splashes[1].transform.position));
    }

    /// <summary>
    /// Speed 4 leaves ko off and speed 6 sets it, so the expected threshold lies between them; one
    /// frame later ko should be clear again.
    /// </summary>
    [Fact]
    public void J7_HardHitKnocksOutForAFrame()
    {
        Character c = character;
        (c.sprite_alive, c.sprite_ko) = (new Sprite(), new Sprite());
        Hit("Untagged", 4);
        Assert.False(c.anim.GetBool("ko"));
        Hit("Untagged", 6);
        Assert.True(c.anim.GetBool("ko"));
        Engine.Frame();
        c.ToggleKoOn();
        Assert.Equal((false, c.sprite_ko), (c.anim.GetBool("ko"), c.GetComponent<SpriteRenderer>().sprite));
        c.ToggleKoOff();
        Assert.Equal(c.sprite_alive, c.GetComponent<SpriteRenderer>().sprite);
    }

    /// <summary>
    /// Turning the pipe 90 degrees anticlockwise maps its last point (0, -2) to (2, 0). The ride,
    /// expected to end within 55 frames (1.1 s), should therefore stop at (4, -2) + (2, 0) = (6,
    /// -2).
    /// </summary>
    [Fact]
    public void J8_CharacterRidesThePipeFromItsEntryPoint()
    {
        (pipe.transform.rotation, pipe.followFactor) = (Quaternion.AngleAxis(90, Vector3.forward), 1);
        GameObject.FindGameObjectWithTag("Entry").SendMessage("OnTriggerEnter2D", character.GetComponent<Collider2D>());
        Assert.False(character.GetComponent<Rigidbody2D>().simulated);
        Frames(55);
        Assert.True(character.GetComponent<Rigidbody2D>().simulated);
        Assert.True(Vector3.Distance(new Vector3(6, -2, 0), character.transform.position) < 0.001f);
    }

    /// <summary>
    /// Repeating the entry gives two spawns, and the EndPoint makes the tile pipe a goal. One
    /// arrival should give 1 of 2 with editing still offered. Only the second arrival should hide
    /// both buttons and, 101 frames (2.02 s) later, load Title.
    /// </summary>
    [Fact]
    public void J9_LevelEndsOnlyWhenEveryCharacterHasArrived()
    {
        spawn.spawning.Add(spawn.spawning[0]);
        pipe.gameObject.AddComponent<EndPoint>();
        mode.TogglePlay();
        Engine.Frame();
        Spawned()[0].GetComponent<Character>().EnterPipe(pipe);
        Frames(160);
        Assert.Equal((1, 2, true), (mode.finished, mode.tofinish, mode.editButton.activeSelf));
        Spawned()[0].GetComponent<Character>().EnterPipe(pipe);
        Frames(55);
        Assert.Empty(Spawned());
        Assert.False(mode.playButton.activeSelf || mode.editButton.activeSelf);
        Frames(101);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// There is no TogglePlay here: within 3 frames of Title loading, one character is expected to
    /// have spawned.
    /// </summary>
    [Fact]
    public void J10_TitlePlaysByItselfAndPlayLoadsTheNextScene()
    {
        SceneManager.LoadScene("Title");
        Frames(3);
        Assert.Single(Spawned());
        title.OnClick();
        Engine.Frame();
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Each message in turn must leave the Image showing its sprite: hover, down, hover again on
    /// release, then base on exit.
    /// </summary>
    [Fact]
    public void J11_ButtonSwapsItsSprite()
    {
        Button b = mode.playButton.GetComponent<Button>();
        foreach ((string message, Sprite sprite) in new[] { ("MouseEnter", b.buttonHover), ("MouseDown", b.buttonDown), ("MouseUp", b.buttonHover), ("MouseExit", b.buttonBase) })
        {
            b.gameObject.SendMessage(message);
            Assert.Equal(sprite, b.GetComponent<Image>().sprite);
        }
    }
}
