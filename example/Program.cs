// The start: on the Unity engine stand-in, builds the Title and Level1 scenes from the game's classes and plays them as a user would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Builds each scene when it loads, delivers the mouse, UI clicks and physics, and prints each step.</summary>
static class Program
{
    /// <summary>
    /// Drop per frame for a simulated character; the floor contact reports it as a speed of Fall /
    /// 0.02 = 5 per second, because each stub frame is 0.02 s.
    /// </summary>
    const float Fall = 0.1f;
    /// <summary>
    /// Holds one entry per character that Run has seen. The value is true if the character was in a
    /// pipe (its Rigidbody2D not simulated) at the last frame. A missing key means the character is
    /// new, so Run reports it as a spawn.
    /// </summary>
    static readonly Dictionary<GameObject, bool> riding = new();
    /// <summary>
    /// Build sets these on each scene load: title only in Title, tile, slot and mode only in
    /// Level1. Until a later Build replaces them, they keep pointing at the objects of an earlier
    /// scene.
    /// </summary>
    internal static PlayButton title;
    internal static TogglePlayMode mode;
    internal static MoveableTile tile;
    /// <summary>
    /// After Build this is the second FreeTile made, the one at (0, 2), where the mouse path in
    /// Main ends.
    /// </summary>
    internal static FreeTile slot;
    internal static SpawnPoint spawn;

    static void Main()
    {
        // LoadScene only records the name. The scene is cleared and Build runs inside the next
        // Engine.Frame, so the handler must be attached first and the fields are valid only after
        // a Run.
        SceneManager.sceneLoaded += Build;
        SceneManager.LoadScene("Title");
        Run(10);
        title.OnClick();
        // One frame lets any scene the click requested load and rebuild the fields before mode is
        // read.
        Run(1);
        GameObject play = mode.playButton;
        play.SendMessage("MouseEnter");
        play.SendMessage("MouseDown");
        Input.mousePosition = tile.transform.position;
        tile.gameObject.SendMessage("OnMouseDown");
        // Moves the mouse one unit left and up per frame: (3, -1), (2, 0), (1, 1), then (0, 2),
        // where slot is.
        for (int i = 1; i <= 4; i++)
        {
            Input.mousePosition = new(4 - i, -2 + i, 0);
            Run(1);
        }
        tile.gameObject.SendMessage("OnMouseUp");
        Tile("dropped");
        // A press and a release at the same mouse position with no frame between them: the click
        // case that Tile("clicked") reports.
        tile.gameObject.SendMessage("OnMouseDown");
        tile.gameObject.SendMessage("OnMouseUp");
        Tile("clicked");
        play.SendMessage("MouseUp");
        mode.TogglePlay();
        Console.WriteLine($"play: {Buttons()}");
        // Stops once the active scene is no longer Level1, or after 1000 frames (20 s of stub
        // time).
        for (int i = 0; i < 1000 && SceneManager.GetActiveScene().name == "Level1"; i++)
            Run(1);
    }

    // Frames, each with the host's physics: characters fall onto pipe entries and the floor.
    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // Taken before the frame, so that a change made during the frame can be printed below.
            int finished = mode?.finished ?? 0;
            Engine.Frame();
            // Looked up again each frame because a scene load inside Engine.Frame replaces all
            // objects. Only characters under the layer are moved, which leaves out the unparented
            // prefab at (0, -20).
            Transform layer = GameObject.FindGameObjectWithTag("CharactersLayer").transform, floor = GameObject.FindGameObjectWithTag("Floor").transform;
            foreach (GameObject c in GameObject.FindGameObjectsWithTag("Character").Where(c => c.transform.parent == layer))
            {
                Rigidbody2D body = c.GetComponent<Rigidbody2D>();
                Vector3 p = c.transform.position;
                if (body.simulated)
                {
                    // Contacts are tested against p, the position before this drop, so Reached
                    // sees the whole step from p.y down to p.y - Fall.
                    c.transform.position = p - new Vector3(0, Fall, 0);
                    foreach (GameObject entry in GameObject.FindGameObjectsWithTag("Entry").Where(e => Reached(p, e.transform)))
                        entry.SendMessage("OnTriggerEnter2D", c.GetComponent<Collider2D>());
                    if (Reached(p, floor))
                        c.SendMessage("OnCollisionEnter2D", new Collision2D { collider = floor.GetComponent<Collider2D>(), relativeVelocity = new Vector3(0, Fall / 0.02f, 0) });
                }
                // A value equal to simulated marks a change. True with simulated means the
                // character left a pipe since the last frame; false with not simulated means it
                // entered one.
                if (!riding.ContainsKey(c))
                    Console.WriteLine($"character spawns at {At(c.transform)}");
                else if (riding[c] == body.simulated)
                    Console.WriteLine($"character {(body.simulated ? "leaves" : "enters")} a pipe at {At(c.transform)}");
                riding[c] = !body.simulated;
            }
            if (mode != null && mode.finished != finished)
                Console.WriteLine($"character leaves the goal pipe, goal: {mode.finished}/{mode.tofinish}, {Buttons()}");
        }
    }

    /// <summary>
    /// True when the spot lies within 0.5 in x and the step down by Fall crosses its height. For a
    /// spot at y = -3, p.y = -2.95 hits (-3.05 &lt;= -3), but p.y = -3 does not, because the start
    /// must be strictly above.
    /// </summary>
    static bool Reached(Vector3 p, Transform spot) => Mathf.Abs(p.x - spot.position.x) < 0.5f && p.y > spot.position.y && p.y - Fall <= spot.position.y;

    internal static void Build(Scene scene)
    {
        Console.WriteLine($"{scene.name} loaded");
        // Both scenes get the grid, the characters layer, the floor at y = -3, a Character prefab
        // parked at (0, -20) and a spawn point at (0, 5); Title then only adds its play button.
        Transform grid = Make(0, 0, null, "Grid").transform;
        Make(0, 0, grid, "CharactersLayer");
        Make(0, -3, null, "Floor").AddComponent<Collider2D>();
        GameObject prefab = Make(0, -20, null, "Character");
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<Collider2D>();
        prefab.AddComponent<SpriteRenderer>();
        Character character = prefab.AddComponent<Character>();
        (character.anim, character.splashPrefab) = (prefab.AddComponent<Animator>(), Make(0, -20, null, "Splash").transform);
        spawn = Make(0, 5, grid).AddComponent<SpawnPoint>();
        spawn.spawning = new() { new() { prefab = prefab } };
        if (scene.name == "Title")
        {
            title = Make(0, 0).AddComponent<PlayButton>();
            title.nextScene = "Level1";
            return;
        }
        // Camera.main finds this camera by its MainCamera tag. With the camera at x = y = 0, the
        // stub's ScreenPointToRay maps a mouse position to the same world x and y.
        Make(0, 0, null, "MainCamera").AddComponent<Camera>().transform.position = new(0, 0, -10);
        foreach (float x in new[] { 2f, 0f })
        {
            slot = Make(x, 2, grid, "Tile").AddComponent<FreeTile>();
            slot.indicator = slot.gameObject.AddComponent<SpriteRenderer>();
        }
        // the pipe leads down; turned once on its slot, to the goal
        tile = Pipe(grid, 4, -2, new Vector3(0, -1, 0), new Vector3(0, -2, 0)).gameObject.AddComponent<MoveableTile>();
        // The draggable pipe sits at (4, -2) with points as offsets below it. The goal pipe with
        // EndPoint sits at (-2, 0).
        tile.shape = tile.gameObject.AddComponent<SpriteRenderer>();
        Pipe(grid, -2, 0, new Vector3(0, -1, 0)).gameObject.AddComponent<EndPoint>();
        mode = Make(0, 0, null, "GameController").AddComponent<TogglePlayMode>();
        (mode.playButton, mode.editButton, mode.nextScene) = (UIButton(), UIButton(), "Title");
    }

    static GameObject Make(float x, float y, Transform parent = null, string tag = "Untagged")
    {
        // The name doubles as the tag. The parent is set before the position, so the position is
        // taken as world coordinates.
        var o = new GameObject(tag) { tag = tag };
        o.transform.parent = parent;
        o.transform.position = new(x, y, 0);
        return o;
    }

    static PipeBasic Pipe(Transform grid, float x, float y, params Vector2[] points)
    {
        PipeBasic pipe = Make(x, y, grid).AddComponent<PipeBasic>();
        pipe.points = points;
        // The Entry child sits at the pipe's own position and points back to the pipe; Run sends
        // it OnTriggerEnter2D for characters falling through.
        Make(x, y, pipe.transform, "Entry").AddComponent<EntryPoint>().pipe = pipe;
        return pipe;
    }

    static GameObject UIButton()
    {
        Button b = Make(0, 0).AddComponent<Button>();
        (b.buttonBase, b.buttonHover, b.buttonDown) = (new Sprite(), new Sprite(), new Sprite());
        // Returns the GameObject that holds both the Button, with its three sprites, and an Image.
        return b.gameObject.AddComponent<Image>().gameObject;
    }

    static void Tile(string step) => Console.WriteLine($"tile {step}: at {At(tile.transform)}, turned {Quaternion.Angle(Quaternion.identity, tile.transform.rotation):0}°, slot occupied: {slot.occupied}");

    static string Buttons() => $"play button shown: {mode.playButton.activeSelf}, edit button shown: {mode.editButton.activeSelf}";

    /// <summary>
    /// Adding 0 turns a rounded -0 into 0, so an x of -0.001 prints as 0.
    /// </summary>
    static string At(Transform t) => $"({Math.Round(t.position.x, 2) + 0}, {Math.Round(t.position.y, 2) + 0})";
}
