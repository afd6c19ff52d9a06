// Stand-in for the Unity engine (a host program, not rebuilt): objects, behaviours, coroutines and a frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    /// <summary>
    /// Only a null check; Unity's conversion also gives false for a destroyed object, so a
    /// destroyed GameObject still tests true here.
    /// </summary>
    public static implicit operator bool(Object obj) => obj != null;

    /// <summary>
    /// Acts at once and leaves children alone; Unity's Destroy waits until the frame ends and also
    /// destroys children.
    /// </summary>
    public static void Destroy(GameObject obj)
    {
        foreach (var b in obj.GetComponents<MonoBehaviour>()) b.Call("OnDestroy");
        GameObject.All.Remove(obj);
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> All = new();
    private readonly List<Component> components = new();
    public readonly Transform transform;
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        All.Add(this);
        transform = AddComponent<Transform>();
        foreach (var type in components) AddComponent(type);
    }

    public Component AddComponent(Type type)
    {
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        (c as MonoBehaviour)?.Call("Awake");
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public void SetActive(bool value) => activeSelf = value;
    /// <summary>
    /// Checks only the object's own flag; Unity's Find also skips objects under an inactive parent.
    /// </summary>
    public static GameObject Find(string name) => All.FirstOrDefault(g => g.activeSelf && g.name == name);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal readonly List<Coroutine> routines = new();
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine(routine);
        routines.Add(c);
        return c;
    }

    public void StopCoroutine(Coroutine routine) => routine.done = true;

    // Runs Awake, Start, Update or OnDestroy, private or inherited, and logs what it throws.
    internal void Call(string message)
    {
        for (var t = GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            if (m == null) continue;
            try { m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.Log(e); }
            return;
        }
    }
}

// Runs to its first yield at once, then on each frame once what it yielded is done.
public class Coroutine
{
    private readonly IEnumerator routine;
    internal bool done;

    internal Coroutine(IEnumerator routine)
    {
        this.routine = routine;
        Step();
    }

    internal void Step()
    {
        try
        {
            // Only custom yield instructions wait here, so a yielded Coroutine resumes next frame;
            // Unity waits for it to finish.
            if (done || routine.Current is CustomYieldInstruction y && y.keepWaiting) return;
            done = !routine.MoveNext();
        }
        catch (Exception e)
        {
            Debug.Log(e);
            done = true;
        }
    }
}

public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

public class WaitUntil(Func<bool> predicate) : CustomYieldInstruction
{
    public override bool keepWaiting => !predicate();
}

public class WaitForSeconds(float seconds) : CustomYieldInstruction
{
    private readonly long end = Time.ms + (long)Math.Round(seconds * 1000);
    public override bool keepWaiting => Time.ms < end;
}

public static class Time
{
    internal static long ms;
    public static float time => ms / 1000f;
    public static float deltaTime { get; private set; }

    // Work that waits on frames (tweens, delays, graph actions); each returns true once it is done.
    internal static readonly List<Func<bool>> OnFrame = new();

    // One frame of the host: time, Start and Update, coroutines, then what waits on frames.
    public static void Frame(float delta)
    {
        deltaTime = delta;
        ms += (long)Math.Round(delta * 1000);
        // Coroutines of inactive objects only pause here, while Unity stops them on deactivation.
        var live = GameObject.All.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
        foreach (var b in live.Where(b => b.enabled))
        {
            if (!b.started) b.Call("Start");
            b.started = true;
            b.Call("Update");
        }
        foreach (var b in live)
        {
            foreach (var c in b.routines.ToList()) c.Step();
            b.routines.RemoveAll(c => c.done);
        }
        foreach (var task in OnFrame.ToList()) if (task()) OnFrame.Remove(task);
    }
}

public class Transform : Component
{
    private readonly List<Transform> children = new();
    public Transform parent { get; private set; }
    public Vector3 localPosition, localEulerAngles;

    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float k) => new(a.x * k, a.y * k, a.z * k);
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color red => new(1, 0, 0, 1);
}

public class SerializeField : Attribute { }
public class RequireComponent(Type type) : Attribute { public readonly Type type = type; }
public class ScriptableObject : Object { }
public class BoxCollider : Behaviour { }
public class AudioClip : Object { }

public class AudioSource : Behaviour
{
    /// <summary>
    /// Logs the clip's name where Unity plays it.
    /// </summary>
    public void PlayOneShot(AudioClip clip) => Debug.Log("♪ " + clip.name);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}
