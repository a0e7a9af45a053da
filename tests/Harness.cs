// The shared start of every test (fresh engine, save folder and host), fast frame steps, clicks and private fields.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class H
{
    public static string Dir;
    public static StringWriter Log;   // what the game writes through Debug.Log (analytics events among it)

    // A fresh engine and save folder (or the given one), then the host's scenes; debug builds the battle alone.
    public static void Start(bool debug = false, string dir = null, string config = null)
    {
        if (Dir != null && Dir != dir && Directory.Exists(Dir)) Directory.Delete(Dir, true);
        Dir = dir ?? Directory.CreateTempSubdirectory("car-battle-").FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Dir);
        Environment.SetEnvironmentVariable("GAME_CONFIG_DIR", config);
        Console.SetOut(Log = new StringWriter());
        EngineLoop.Reset();
        GBNHZinit.isLoaded = false;
        Host.Setup(debug);
        if (debug) Step(0.1f);
    }

    // Start, then on to the menu.
    public static void Menu(string dir = null, string config = null)
    {
        Start(false, dir, config);
        Until(() => Scene == "Menu", 15);
        Step(1);
    }

    // From the main menu into arena n, until its scene is built.
    public static GameController Arena(int n = 0)
    {
        Click("btnPlay");
        Click("btnLevel", n);
        Until(() => Scene == "Game_" + n, 10);
        return Gc;
    }

    // Until the countdown has ended and the round runs.
    public static void Race() { Until(() => GameObject.Find("Timer") != null, 10); }

    public static string Scene { get { return SceneManager.GetActiveScene().name; } }
    public static GameData Data { get { return SaverGameData.Instance.gameData; } }
    public static GameController Gc { get { return Singleton<GameController>.Instance; } }
    public static string[] Shown() { return Host.Command("show").Split('\n'); }

    // Frames at full speed: game time only (UniRx's Delay alone needs the wall clock: EngineLoop.Run).
    public static void Step(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++) EngineLoop.Frame();
    }

    // Frames until done, at full speed or in real time; fails after maxSeconds.
    public static void Until(Func<bool> done, float maxSeconds, bool realTime = false)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < maxSeconds / 0.02f, "timed out");
            if (realTime) EngineLoop.Run(0.02f);
            else EngineLoop.Frame();
        }
    }

    // Presses a visible, enabled button as a user does, then lets fades and popups settle.
    public static void Click(string name, int n = 0)
    {
        Assert.Equal("", Host.Command("click " + name + " " + n));
        Step(0.6f);
    }

    // A field of any access; a Type stands for its static fields.
    public static T Get<T>(object o, string field) { return (T)Field(o, field).GetValue(o is Type ? null : o); }
    public static void Set(object o, string field, object value) { Field(o, field).SetValue(o is Type ? null : o, value); }

    static FieldInfo Field(object o, string name)
    {
        for (Type t = o as Type ?? o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new ArgumentException(name);
    }
}
