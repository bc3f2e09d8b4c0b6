// Stand-in for the Unity engine (not the engine): physics, camera, input, time, sound, animation and
// UI as plain placeholders, printing what a screen or speaker would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine;

public class Collision { }

public abstract class Collider : Component
{
    public bool isTrigger;

    internal abstract (Vector3 min, Vector3 max) Bounds();

    internal bool Overlaps(Collider other)
    {
        // Overlap is tested on axis-aligned bounds, so a turned box counts as larger than it is.
        // Unity tests the actual shapes.
        var (a, b) = Bounds();
        var (c, d) = other.Bounds();
        return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
    }
}

public class BoxCollider : Collider
{
    public Vector3 center, size = new Vector3(1, 1, 1);

    // The world-space box that holds the turned one.
    internal override (Vector3 min, Vector3 max) Bounds()
    {
        N.Matrix4x4 m = N.Matrix4x4.CreateFromQuaternion(transform.rotation.q);
        Vector3 c = transform.position + transform.rotation * center, e = size / 2;
        var extent = new Vector3(
            Math.Abs(m.M11) * e.x + Math.Abs(m.M21) * e.y + Math.Abs(m.M31) * e.z,
            Math.Abs(m.M12) * e.x + Math.Abs(m.M22) * e.y + Math.Abs(m.M32) * e.z,
            Math.Abs(m.M13) * e.x + Math.Abs(m.M23) * e.y + Math.Abs(m.M33) * e.z);
        return (c - extent, c + extent);
    }
}

public struct RaycastHit
{
    public Collider collider;
    public Vector3 point;
}

public static class Physics
{
    // The nearest active collider along the ray, triggers included.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
    {
        hitInfo = default;
        float nearest = maxDistance;
        foreach (Collider c in Engine.Colliders())
        {
            var (min, max) = c.Bounds();
            // near starts at 0, so a ray whose origin lies inside a box hits it at distance 0.
            // Unity reports no hit for colliders containing the ray's origin, and it tests the
            // turned box rather than its bounds.
            float near = 0, far = nearest;
            bool hit = true;
            for (int i = 0; i < 3 && hit; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    hit = o >= min[i] && o <= max[i];
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                hit = near <= far;
            }
            if (hit)
            {
                nearest = near;
                hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * near };
            }
        }
        return hitInfo.collider != null;
    }
}

// A perspective camera over the whole screen.
public class Camera : Component
{
    public float fieldOfView = 60;

    public static Camera main => Engine.Active().Where(o => o.CompareTag("MainCamera")).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

    private float Tan => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
    private float Aspect => (float)Screen.width / Screen.height;

    public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position,
        transform.rotation * new Vector3((2 * pos.x / Screen.width - 1) * Tan * Aspect, (2 * pos.y / Screen.height - 1) * Tan, 1));

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new Vector3((p.x / p.z / Tan / Aspect + 1) * Screen.width / 2, (p.y / p.z / Tan + 1) * Screen.height / 2, p.z);
    }
}

public static class Screen
{
    public static int width = 1280, height = 720;
    public static bool fullScreen;

    public static void SetResolution(int width, int height, bool fullscreen)
    {
        Screen.width = width;
        Screen.height = height;
        fullScreen = fullscreen;
        Engine.Print($"Screen set to {width}x{height}{(fullscreen ? " full screen" : "")}");
    }
}

public static class Application
{
    public static bool quitRequested;

    public static void Quit()
    {
        quitRequested = true;
        Engine.Print("Application quit");
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static float timeScale = 1;
}

public enum KeyCode { Escape = 27 }

// What the host sets: buttons held and pressed this frame, keys pressed, the mouse.
public static class Input
{
    public static Vector3 mousePosition;
    public static bool[] held = new bool[3], pressed = new bool[3];
    public static float mouseX;
    public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

    public static bool GetMouseButton(int button) => held[button];
    public static bool GetMouseButtonDown(int button) => pressed[button];
    public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    /// <summary>
    /// Any other axis name gives 0, where Unity throws for an axis that is not set up.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : 0;

    internal static void EndFrame()
    {
        pressed = new bool[3];
        mouseX = 0;
        keys.Clear();
    }
}

public enum CursorMode { Auto }

public static class Cursor
{
    public static Texture2D texture;

    public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
}

public class Texture2D : Object
{
    public Texture2D(string name) => this.name = name;
}

public class AudioClip : Object
{
    public AudioClip(string name) => this.name = name;
}

public class AudioSource : Component
{
    public AudioClip clip;
    public bool loop, playOnAwake = true;
    public float volume = 1;

    public void Play() => PlayOneShot(clip);
    /// <summary>
    /// loop, volume and playOnAwake are never read. Each call only prints one line.
    /// </summary>
    public void PlayOneShot(AudioClip clip) => Engine.Print($"{gameObject.name} plays {clip.name}");
}

public class Animator : Component
{
    private Dictionary<string, bool> bools;

    public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;
    public bool GetBool(string name) => bools != null && bools.TryGetValue(name, out bool value) && value;
    /// <summary>
    /// The trigger is only printed, not stored, so the animator's state does not change.
    /// </summary>
    public void SetTrigger(string name) => Engine.Print($"{gameObject.name}: trigger {name}");
}

// Saved values, kept as key=value lines in one file that outlives the program.
public static class PlayerPrefs
{
    public static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs");

    private static Dictionary<string, string> Read() => File.Exists(file)
        ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
        : new Dictionary<string, string>();

    public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;

    public static void SetInt(string key, int value)
    {
        var values = Read();
        values[key] = value.ToString();
        File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
    }
}
