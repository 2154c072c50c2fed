// Stands in for the Unity engine, which no registry serves: only the members that the game's
// scripts and its start call, doing the real work (frames, input, 2D ray casts, copies of a prefab).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum Space { Self }

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y;

    public Vector3(float x, float y) { this.x = x; this.y = y; }

    public static Vector3 up => new Vector3(0, 1);
    public static Vector3 down => new Vector3(0, -1);
    public static Vector3 right => new Vector3(1, 0);
    public static Vector3 left => new Vector3(-1, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y);
    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f);

    public override string ToString() => $"({x:0.00}, {y:0.00})";
}

public struct Color
{
    public float r, g, b;

    public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }

    public static Color black => new Color(0, 0, 0);
    public static Color white => new Color(1, 1, 1);

    public static Color Lerp(Color from, Color to, float t)
    {
        t = Math.Clamp(t, 0, 1);
        return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t);
    }

    public override string ToString() => $"({r:0.00}, {g:0.00}, {b:0.00})";
}

public static class Random
{
    private static readonly System.Random random = new System.Random();

    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time
{
    public static float deltaTime => 0.02f;
    public static int frameCount { get; internal set; }
}

/// <summary>Keys by their engine names ("left", "space"); the axes come from the arrow keys.</summary>
public static class Input
{
    private static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();

    /// <summary>Holds these keys from the next frame on, and only these; they go down in that frame.</summary>
    public static void Hold(params string[] keys)
    {
        held = new HashSet<string>(keys);
        down = new HashSet<string>(keys);
    }

    internal static void EndFrame() => down.Clear();

    public static bool GetKeyDown(string key) => down.Contains(key);

    public static float GetAxis(string axis) => axis == "Horizontal" ? Key("right") - Key("left") : Key("up") - Key("down");

    private static float Key(string key) => held.Contains(key) ? 1 : 0;
}

/// <summary>The one world: its objects in the order they were made, and the frames that run them.</summary>
public static class World
{
    internal static readonly List<GameObject> objects = new List<GameObject>();

    public static void Begin()
    {
        objects.Clear();
        Time.frameCount = 0;
        Input.Hold();
    }

    /// <summary>Starts the scripts not started yet, then runs FixedUpdate and Update on each.</summary>
    public static void Frame()
    {
        Time.frameCount++;
        MonoBehaviour script;
        while ((script = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(s => s.enabled && !s.started)) != null)
        {
            script.started = true;
            script.Send("Start");
        }
        var scripts = Object.FindObjectsOfType<MonoBehaviour>();
        foreach (var message in new[] { "FixedUpdate", "Update" })
            foreach (var s in scripts.Where(s => s.isActiveAndEnabled))
                s.Send(message);
        Input.EndFrame();
    }
}

public class Object
{
    /// <summary>The components of a type on active objects.</summary>
    public static T[] FindObjectsOfType<T>() =>
        World.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

    /// <summary>Copies the object with its children and their components; references inside the
    /// copied objects are pointed at the copies.</summary>
    public static GameObject Instantiate(GameObject original)
    {
        var copies = new Dictionary<object, object>();
        var copy = Copy(original, null, copies);
        foreach (var component in copies.Values.OfType<Component>())
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.GetValue(component) is object value && copies.TryGetValue(value, out var copied))
                    field.SetValue(component, copied);
        return copy;
    }

    private static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> copies)
    {
        var copy = new GameObject();
        copies[original] = copy;
        copies[original.transform] = copy.transform;
        copy.SetActive(original.activeSelf);
        copy.transform.position = original.transform.position;
        copy.transform.parent = parent;
        foreach (var component in original.components)
            copies[component] = copy.Add(component.Clone());
        foreach (var child in World.objects.Where(o => o.transform.parent == original.transform).ToList())
            Copy(child, copy.transform, copies);
        return copy;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();

    public GameObject()
    {
        transform = new Transform { gameObject = this };
        World.objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;

    /// <summary>Hidden when it or any parent is hidden.</summary>
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>Sends OnEnable to its scripts when a hidden object is shown.</summary>
    public void SetActive(bool value)
    {
        var shown = value && !activeSelf;
        activeSelf = value;
        if (shown)
            components.OfType<MonoBehaviour>().Where(s => s.isActiveAndEnabled).ToList().ForEach(s => s.Send("OnEnable"));
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new() => Add(new T());

    internal T Add<T>(T component) where T : Component
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal virtual Component Clone() => (Component)MemberwiseClone();
}

/// <summary>Position in the world; the parent only hides or shows its children.</summary>
public class Transform : Component
{
    public Vector3 position;
    public Transform parent;

    public void Translate(Vector3 translation, Space relativeTo) => position += translation;
}

public class Behaviour : Component
{
    public bool enabled = true;
    public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
}

/// <summary>Base of the scripts, whose messages Start, FixedUpdate and Update are found by name.</summary>
public class MonoBehaviour : Behaviour
{
    internal bool started;

    internal void Send(string message) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class Material
{
    public Color color = Color.white;
}

public class Renderer : Component
{
    public Material material = new Material();

    internal override Component Clone()
    {
        var copy = (Renderer)base.Clone();
        copy.material = new Material { color = material.color };
        return copy;
    }
}

public class ParticleSystem : Component
{
    public bool loop;
    private int playedFrame = -1;

    /// <summary>One that loops plays on; one that does not plays for the frame it was started in.</summary>
    public bool isPlaying => playedFrame >= 0 && (loop || playedFrame == Time.frameCount);

    public void Play() => playedFrame = Time.frameCount;
}

public class Collider2D : Component { }

/// <summary>A box of this size, centred on its object.</summary>
public class BoxCollider2D : Collider2D
{
    public Vector2 size;
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Transform transform => collider?.transform;
}

public static class Physics2D
{
    /// <summary>Meets the nearest box of an active object within the distance along the direction.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
    {
        var hit = new RaycastHit2D();
        var length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
        if (length == 0)
            return hit;
        var dx = direction.x / length;
        var dy = direction.y / length;
        foreach (var box in Object.FindObjectsOfType<BoxCollider2D>())
        {
            float near = 0, far = distance;
            Vector2 centre = box.transform.position;
            Slab(origin.x, dx, centre.x, box.size.x / 2, ref near, ref far);
            Slab(origin.y, dy, centre.y, box.size.y / 2, ref near, ref far);
            if (near <= far)
            {
                distance = near;
                hit = new RaycastHit2D { collider = box };
            }
        }
        return hit;
    }

    /// <summary>Narrows the ray's span [near, far] to where it lies within one axis of a box.</summary>
    private static void Slab(float origin, float direction, float centre, float half, ref float near, ref float far)
    {
        if (direction == 0)
        {
            if (Math.Abs(origin - centre) > half)
                near = float.PositiveInfinity;
            return;
        }
        var a = (centre - half - origin) / direction;
        var b = (centre + half - origin) / direction;
        near = Math.Max(near, Math.Min(a, b));
        far = Math.Min(far, Math.Max(a, b));
    }
}
