// Stand-in for the Unity engine (not the engine): the scene, the frame loop and the console that
// the host (host/) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    internal class Timer
    {
        public MonoBehaviour target;
        public string method;
        public IEnumerator routine;
        public float at, rate;
    }

    public static float step = 0.02f;
    public static string scene;
    public static int loads;
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Timer> timers = new List<Timer>();
    private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
    private static string pending, last;
    private static int repeats;

    public static void Register(string name, Action build) => scenes[name] = build;

    // Takes a hierarchy out of the scene: a template that never starts, updates or gets found.
    public static GameObject Prefab(GameObject root)
    {
        objects.Remove(root);
        foreach (Transform child in root.transform.children) Prefab(child.gameObject);
        return root;
    }

    public static void Reset()
    {
        objects.Clear();
        timers.Clear();
        contacts.Clear();
        scenes.Clear();
        pending = scene = null;
        Flush();
        Time.time = 0;
        Time.timeScale = 1;
        Input.held = new bool[3];
        Input.EndFrame();
        Cursor.texture = null;
        Screen.width = 1280;
        Screen.height = 720;
        Screen.fullScreen = Application.quitRequested = false;
    }

    // Destroys all but the DontDestroyOnLoad objects, then builds the scene registered under the name.
    public static void Load(string name)
    {
        objects.RemoveAll(o => !Root(o).persistent);
        timers.RemoveAll(t => !objects.Contains(t.target.gameObject));
        contacts.Clear();
        scene = name;
        loads++;
        scenes[name]();
    }

    internal static void LoadAtEndOfFrame(string name)
    {
        if (scenes.ContainsKey(name)) pending = name;
        else Print($"Scene '{name}' couldn't be loaded: no scene of that name is registered");
    }

    public static void Frame()
    {
        // deltaTime here is the fixed step times timeScale, not measured frame time as in Unity.
        Time.deltaTime = step * Time.timeScale;
        Time.time += Time.deltaTime;
        for (var fresh = Unstarted(); fresh.Count > 0; fresh = Unstarted())
            foreach (MonoBehaviour b in fresh)
            {
                b.started = true;
                Send(b, "Start");
            }
        foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
        foreach (Timer t in timers.Where(t => t.routine == null && t.at <= Time.time).ToList())
            if (timers.Contains(t))
            {
                if (t.rate > 0) t.at += t.rate;
                else timers.Remove(t);
                Send(t.target, t.method);
            }
        foreach (Timer t in timers.Where(t => t.routine != null && t.at <= Time.time).ToList())
        {
            timers.Remove(t);
            Resume(t);
        }
        Touch();
        Input.EndFrame();
        if (pending != null)
        {
            string name = pending;
            pending = null;
            Load(name);
        }
    }

    // The console: identical lines in a row collapse into one with a count.
    public static void Print(string line)
    {
        if (line == last)
        {
            repeats++;
            return;
        }
        Flush();
        last = line;
        repeats = 1;
    }

    public static void Flush()
    {
        if (last != null) Console.WriteLine(repeats > 1 ? $"{last} (x{repeats})" : last);
        last = null;
    }

    internal static List<GameObject> Active() => objects.Where(o => o.activeInHierarchy).ToList();
    internal static IEnumerable<Collider> Colliders() => Active().SelectMany(o => o.components.OfType<Collider>());
    private static List<MonoBehaviour> Behaviours() => Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    private static List<MonoBehaviour> Unstarted() => Behaviours().Where(b => !b.started).ToList();
    private static GameObject Root(GameObject o) => o.transform.parent == null ? o : Root(o.transform.parent.gameObject);

    // Calls a message by reflection, private or not; what a script throws is printed and the frame goes on.
    internal static object Send(MonoBehaviour target, string method, params object[] args)
    {
        MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (m == null || m.GetParameters().Length != args.Length) return null;
        try
        {
            return m.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Report(e.InnerException);
            return null;
        }
    }

    internal static void Resume(Timer t)
    {
        try
        {
            if (!t.routine.MoveNext()) return;
        }
        catch (Exception e)
        {
            Report(e);
            return;
        }
        t.at = Time.time + (t.routine.Current is WaitForSeconds w ? w.seconds : 0);
        timers.Add(t);
    }

    private static void Report(Exception e) => Print($"{e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");

    // OnTriggerEnter(other) once when a collider of the behaviour's object starts to overlap a trigger.
    private static void Touch()
    {
        // Only the object of the overlapping collider gets OnTriggerEnter, never the trigger's own
        // object. No Rigidbody is needed, and OnTriggerStay and OnTriggerExit are never sent.
        // Unity sends the message to both objects and needs a Rigidbody on one.
        var colliders = Colliders().ToList();
        var now = new HashSet<(Collider, Collider)>();
        foreach (Collider a in colliders)
            foreach (Collider b in colliders)
                if (b.isTrigger && a.gameObject != b.gameObject && a.Overlaps(b))
                {
                    now.Add((a, b));
                    if (!contacts.Contains((a, b)))
                        foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter", b);
                }
        contacts = now;
    }
}

public static class Debug
{
    public static void Log(object message) => Engine.Print(Convert.ToString(message));
}
