using System;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Shared by the job tests: the player started on a data folder as a new process would be, mouse input in GUI
// pixels (origin top-left) and what the last frame drew.
public static class Play
{
    private static string ResourcesFolder([CallerFilePath] string testFile = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "src", "Assets", "Resources"));
    }

    // A new machine (an empty data folder) with the player's tables, in scene `scene`; returns the data folder.
    public static string Start(string scene)
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Restart(scene, data);
        return data;
    }

    // The player started anew on data folder `data`, in scene `scene`. ProfileManager loads the saved profiles in
    // its static constructor, once a process: it is run again (once the level's Awake has made it TheLevelBase,
    // as in a run, where the first level's Start is the first to use it), so no profile of an earlier run stays.
    public static void Restart(string scene, string data)
    {
        Host.Reset();
        Host.LogWriter = null;
        Host.ResourcesRoot = ResourcesFolder();
        Host.PersistentDataPath = data;
        Player.Prefabs.RegisterAll();
        Host.SetSceneBuilder(name => Player.Scenes.Build(name));
        Host.LoadScene(scene);
        ProfileManager.DestroyAllProfiles();    // the constructor keeps an active profile when it finds none
        DynamicMethod rerun = new DynamicMethod("RerunProfileManager", null, Type.EmptyTypes, typeof(ProfileManager).Module, true);
        ILGenerator il = rerun.GetILGenerator();
        il.Emit(OpCodes.Call, typeof(ProfileManager).TypeInitializer);
        il.Emit(OpCodes.Ret);
        ((Action)rerun.CreateDelegate(typeof(Action)))();
    }

    // A new player at the title menu: the first flag, then `name` typed and confirmed, then the main menu shown.
    public static string NewPlayer(string name)
    {
        string data = Start(Main.MainMenuLevelName);
        Host.RunFrames(30);
        Click(256, 320, 5);     // the first flag
        Click(982, 742, 30);    // next
        Click(512, 384, 0);     // the name field
        Host.Type(name);
        Host.RunFrames(5);
        Click(992, 752, 300);   // ok
        return data;
    }

    // A left click at (x, y), then `frames` frames.
    public static void Click(float x, float y, int frames)
    {
        Host.MouseMove(x, Screen.height - y);
        Host.MouseDown(0);
        Host.RunFrame();
        Host.MouseUp(0);
        Host.RunFrames(1 + frames);
    }

    // Pressed at the first point, moved to the second over 10 frames, released.
    public static void Drag(float x1, float y1, float x2, float y2)
    {
        Host.MouseMove(x1, Screen.height - y1);
        Host.MouseDown(0);
        Host.RunFrame();
        for (int i = 1; i <= 10; ++i)
        {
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

    public static void AssertNoException()
    {
        Assert.DoesNotContain(Host.LogLines, line => line.StartsWith("Exception:") || line.StartsWith("Error:"));
    }
}
