using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Shared by the job tests: the player started on a data folder as a new process would be, mouse input in GUI
// pixels (origin top-left) and what the last frame drew.
public static class Play
{
    // src/Assets/Resources, the data files the player reads.
    public static readonly string ResourcesFolder = FindResources();

    /// <summary>
    /// CallerFilePath is filled in at compile time, so the folder is found from this source file
    /// wherever the tests run: two levels up, then src.
    /// </summary>
    private static string FindResources([CallerFilePath] string testFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "src", "Assets", "Resources"));
    }

    // A new machine (an empty data folder) with the player's tables, in scene `scene` (none if null: then no profile
    // is read either), each battle scene's Level given to `setup` before it wakes; returns the data folder.
    public static string Start(string scene, Action<Level> setup = null)
    {
        // A new folder per start, so no test sees another's profiles or prefs.
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Restart(scene, data, setup);
        return data;
    }

    // The player started anew on data folder `data`, in scene `scene`. ProfileManager loads the saved profiles in
    // its static constructor, once a process: it is run again (once the level's Awake has made it TheLevelBase,
    // as in a run, where the first level's Start is the first to use it), so no profile of an earlier run stays.
    public static void Restart(string scene, string data, Action<Level> setup = null)
    {
        Host.Reset();
        Host.LogWriter = null;
        Host.ResourcesRoot = ResourcesFolder;
        Host.PersistentDataPath = data;
        Player.Prefabs.RegisterAll();
        OnLevel(setup);
        // With no scene nothing is loaded and ProfileManager's constructor is not run again.
        if (scene == null)
            return;
        Host.LoadScene(scene);
        ProfileManager.DestroyAllProfiles();    // the constructor keeps an active profile when it finds none
        // C# cannot call a type initializer. A dynamic method that emits the call can, with
        // visibility checks skipped (the true argument).
        DynamicMethod rerun = new DynamicMethod("RerunProfileManager", null, Type.EmptyTypes, typeof(ProfileManager).Module, true);
        ILGenerator il = rerun.GetILGenerator();
        il.Emit(OpCodes.Call, typeof(ProfileManager).TypeInitializer);
        il.Emit(OpCodes.Ret);
        ((Action)rerun.CreateDelegate(typeof(Action)))();
    }

    // From now on the player builds the scenes, and gives each battle scene's Level to `setup` (if any) before it
    // wakes, as a level's scene would set its fields.
    public static void OnLevel(Action<Level> setup)
    {
        // The builder is used for every later scene load, so `setup` reaches each battle scene,
        // not only the first.
        Host.SetSceneBuilder(name =>
        {
            Player.Scenes.Build(name);
            Level level = (Level)UnityEngine.Object.FindObjectOfType(typeof(Level));
            // Menu scenes have no Level, so `setup` is skipped there.
            if (level != null && setup != null)
                setup(level);
        });
    }

    // The battle scene of a level without a game flow on a new machine, its objective to hold out and the AI's
    // director idle, unless `setup` (given the Level, which holds the director) changes them before the level wakes.
    // Returns the level after its first frame.
    public static Level Battle(Action<Level> setup)
    {
        Start("99_GP_Okinawa_Jungle", level =>
        {
            level.ConditionType = VictoryConditionType.TimedSurvival;
            level.ConditionTarget = "1000";
            // Off before the level wakes, so the AI stays idle unless `setup` turns it on.
            level.GetComponent<AIDirector>().IsActive = false;
            if (setup != null)
                setup(level);
        });
        Host.RunFrame();
        return Level.TheLevel;
    }

    // A new player at the title menu: the first flag, then `name` typed and confirmed, then the main menu shown.
    public static string NewPlayer(string name)
    {
        string data = Start(Main.MainMenuLevelName);
        Host.RunFrames(30);
        Click(256, 320, 5);     // the first flag
        Click(982, 742, 30);    // next
        // Even with 0 frames, Click runs one frame after the release before typing starts.
        Click(512, 384, 0);     // the name field
        Host.Type(name);
        Host.RunFrames(5);
        Click(992, 752, 300);   // ok
        return data;
    }

    // Plays the input script tests/Game.Tests/Scripts/`name` (the player's commands, see the README) as the player does,
    // until its end or until `stop` holds.
    public static void Script(string name, Func<bool> stop = null, [CallerFilePath] string testFile = "")
    {
        // The Scripts folder is found beside the calling test's source file.
        foreach (string line in File.ReadAllLines(Path.Combine(Path.GetDirectoryName(testFile), "Scripts", name)))
        {
            // Checked before each line. A battle that ends during a line stops the script at the
            // next one.
            if (stop != null && stop())
                return;
            // Every line must be accepted. The line itself is the failure message.
            Assert.True(Player.Program.Run(line), line);
        }
    }

    // Plays the battle with the input script `name` until it is won. Every battle has its own random seed and the
    // script wins most, not all: a battle lost is restarted from its summary, as a user would, and played again.
    public static void WinByScript(string name)
    {
        for (int attempt = 1; ; ++attempt)
        {
            Level level = Level.TheLevel;
            bool victory = false;
            Script(name, () => level.LevelEnded(out victory));
            // A script that runs out before the end leaves the battle up to 12000 frames to
            // finish.
            Assert.True(RunUntil(() => level.LevelEnded(out victory), 12000), "no end in battle " + attempt);
            if (victory)
                return;
            // Checked before restarting, so a third loss fails instead of starting a fourth
            // battle.
            Assert.True(attempt < 3, "three battles lost");
            Assert.True(RunUntil(() => Shows(Text(LocalizedStringID.Defeat)), 600));
            Click(980, 656, 0);     // restart
            // A new Level instance shows the reload has happened.
            Assert.True(RunUntil(() => Level.TheLevel != level, 120));
        }
    }

    // A battle's summary: once its tokens are counted and "Click for details" shows, a click on it opens the details.
    public static void SummaryDetails()
    {
        Host.RunFrames(300);
        Click(512, 404, 60);
        Assert.True(Showing("statsBody"));
    }

    // Where `side`'s units bar (player 1's at the bottom, player 2's at the top in multiplayer) shows its units
    // ("Action") or powers ("Power").
    public static List<Vector2> BarButtons(Side side, string kind)
    {
        // Bar sprites are placed through the UI camera, not the battle camera.
        Camera ui = GameObject.Find("UI Camera").camera;
        List<Vector2> buttons = new List<Vector2>();
        foreach (GameObject shown in Host.SceneObjects)
        {
            Vector2 at = OnScreen(ui, shown.transform.position);
            // The bars are told apart by GUI y: below 600 is player 1's bar, above 160 is player
            // 2's. Blank slots and hidden sprites are left out.
            if (shown.name.EndsWith(kind) && !shown.name.Contains("blank") && shown.renderer != null && shown.renderer.enabled && (side == Side.Left ? at.y > 600 : at.y < 160))
                buttons.Add(at);
        }
        return buttons;
    }

    // Runs frames until `condition` holds, at most `maxFrames`; false if it never did.
    public static bool RunUntil(Func<bool> condition, int maxFrames)
    {
        for (int frame = 0; frame < maxFrames && !condition(); ++frame)
            Host.RunFrame();
        // Checked once more, so a condition met on the last frame still gives true.
        return condition();
    }

    // A left click at (x, y), then `frames` frames.
    public static void Click(float x, float y, int frames)
    {
        // GUI y is flipped into screen y, whose origin is at the bottom left.
        Host.MouseMove(x, Screen.height - y);
        Host.MouseDown(0);
        Host.RunFrame();
        Host.MouseUp(0);
        // One frame for the release to be seen, then the `frames` asked for.
        Host.RunFrames(1 + frames);
    }

    // Where `camera` shows a world position, in GUI pixels.
    public static Vector2 OnScreen(Camera camera, Vector3 position)
    {
        Vector3 pixel = camera.WorldToScreenPoint(position);
        return new Vector2(pixel.x, Screen.height - pixel.y);
    }

    // A left click on what `camera` shows at a world position, then `frames` frames.
    public static void ClickOn(Camera camera, Vector3 position, int frames)
    {
        Vector2 pixel = OnScreen(camera, position);
        Click(pixel.x, pixel.y, frames);
    }

    // Pressed at the first point, moved to the second over 10 frames, released.
    public static void Drag(float x1, float y1, float x2, float y2)
    {
        Host.MouseMove(x1, Screen.height - y1);
        Host.MouseDown(0);
        Host.RunFrame();
        for (int i = 1; i <= 10; ++i)
        {
            // Ten equal steps, so the game sees a moving drag rather than a jump.
            Host.MouseMove(x1 + (x2 - x1) * i / 10, Screen.height - (y1 + (y2 - y1) * i / 10));
            Host.RunFrame();
        }
        Host.MouseUp(0);
        Host.RunFrame();
    }

    public static void Key(KeyCode key, int frames)
    {
        Host.KeyDown(key);
        Host.RunFrame();
        Host.KeyUp(key);
        Host.RunFrames(1 + frames);
    }

    // The current level's text for `id`.
    public static string Text(LocalizedStringID id)
    {
        return LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(id);
    }

    // True if the scene has the object `name` shown (active, with its renderer on).
    public static bool Showing(string name)
    {
        // Only the renderer is checked. An object without a renderer never counts.
        return Array.Exists(Host.SceneObjects, go => go.name == name && go.renderer != null && go.renderer.enabled);
    }

    // True if the last frame drew `text`.
    public static bool Shows(string text)
    {
        foreach (GUIDraw draw in Host.Draws)
        {
            if (draw.Text == text)
                return true;
        }
        return false;
    }

    // Clicks the middle of the label that shows `text`, then runs the two frames in which the level takes the click.
    public static void ClickText(string text)
    {
        foreach (GUIDraw draw in Host.Draws)
        {
            if (draw.Text == text)
            {
                // The first draw of the text wins when it is drawn more than once.
                Click(draw.Rect.x + 0.5f * draw.Rect.width, draw.Rect.y + 0.5f * draw.Rect.height, 1);
                return;
            }
        }
        Assert.Fail("'" + text + "' is not shown");
    }

    // True if the last frame drew a text that starts with `text`.
    public static bool ShowsTextStartingWith(string text)
    {
        foreach (GUIDraw draw in Host.Draws)
        {
            // Draws without text are skipped.
            if (draw.Text != null && draw.Text.StartsWith(text))
                return true;
        }
        return false;
    }

    public static void AssertNoException()
    {
        // Only lines with these two prefixes fail the test.
        Assert.DoesNotContain(Host.LogLines, line => line.StartsWith("Exception:") || line.StartsWith("Error:"));
    }
}
