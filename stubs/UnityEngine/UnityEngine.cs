// Stand-in for the Unity engine: what the scripts and the host call, drawing nothing and simulating no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>A point or direction in 2D.</summary>
public struct Vector2
{
    public float x, y;

    /// <summary>
    /// Private here, unlike Unity where it is public, so code outside the struct cannot write new
    /// Vector2(x, y); Vector2 values come from a Vector3 through the implicit conversion.
    /// </summary>
    Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public float magnitude => MathF.Sqrt(x * x + y * y);

    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => (Vector3)a + ((Vector3)b - a) * t;

    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

/// <summary>A point or direction in 3D.</summary>
public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 forward => new(0, 0, 1);

    public static float Distance(Vector3 a, Vector3 b)
    {
        Vector3 d = a - b;
        return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
}

/// <summary>A rotation, as a unit quaternion.</summary>
public struct Quaternion
{
    public float x, y, z, w;

    Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        float half = angle * MathF.PI / 360, s = MathF.Sin(half) / Vector3.Distance(axis, default);
        return new(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
    }

    public static float Angle(Quaternion a, Quaternion b)
    {
        float dot = MathF.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
        return MathF.Acos(MathF.Min(dot, 1)) * 360 / MathF.PI;
    }

    internal static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new(r.x, r.y, r.z);
    }
}

/// <summary>A colour with alpha.</summary>
public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
}

/// <summary>Float maths.</summary>
public static class Mathf
{
    public static int FloorToInt(float f) => (int)MathF.Floor(f);

    public static float Abs(float f) => MathF.Abs(f);
}

/// <summary>A half line from an origin along a direction.</summary>
public struct Ray
{
    internal Vector3 origin, direction;

    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

/// <summary>Base of what the engine keeps.</summary>
public class Object
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // References inside the original point inside the copy.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        GameObject copy = (original as GameObject ?? (original as Component).gameObject).Copy(map);
        foreach (Component c in map.Values.OfType<Component>())
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object inner))
                        f.SetValue(c, inner);
            }
        }
        copy.transform.parent = parent;
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return (T)map[original];
    }

    public static void Destroy(Object obj)
    {
        // Only a GameObject can be destroyed here: a Component argument throws
        // InvalidCastException, where Unity removes the component. Removal is also immediate,
        // while Unity waits until the end of the frame.
        Transform t = ((GameObject)obj).transform;
        t.parent = null;
        Remove(t);
    }

    static void Remove(Transform t)
    {
        Engine.objects.Remove(t.gameObject);
        t.children.ForEach(Remove);
    }
}

/// <summary>An object of the scene, with its components.</summary>
public class GameObject : Object
{
    internal readonly List<Component> components = new();

    public string tag = "Untagged";

    public bool activeSelf { get; private set; } = true;

    public Transform transform => (Transform)components[0];

    /// <summary>
    /// The name argument is ignored, while Unity gives the object that name.
    /// </summary>
    public GameObject(string name)
    {
        AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T c = new();
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public bool CompareTag(string tag) => this.tag == tag;

    public void SetActive(bool value) => activeSelf = value;

    /// <summary>
    /// A message that no component answers is silently dropped here, while Unity's default logs an
    /// error.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
        foreach (Component c in components.ToArray())
            c.Receive(methodName, value);
    }

    public void BroadcastMessage(string methodName, SendMessageOptions options)
    {
        SendMessage(methodName);
        foreach (Transform child in transform.children.ToArray())
            child.gameObject.BroadcastMessage(methodName, options);
    }

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    /// <summary>
    /// A tag that was never defined gives an empty array here; Unity throws for an undefined tag.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();

    internal GameObject Copy(Dictionary<Object, Object> map)
    {
        var copy = new GameObject(null) { tag = tag, activeSelf = activeSelf };
        map[this] = copy;
        map[transform] = copy.transform;
        copy.transform.position = transform.position;
        copy.transform.rotation = transform.rotation;
        foreach (Component c in components.Skip(1))
        {
            // MemberwiseClone copies fields shallowly, so a List or array field is shared between
            // the original and the copy (only Animator bools are duplicated). Unity's Instantiate
            // gives the copy its own serialized lists.
            var k = (Component)c.MemberwiseClone();
            k.gameObject = copy;
            if (k is Animator a)
                a.bools = new(a.bools);
            copy.components.Add(k);
            map[c] = k;
        }
        foreach (Transform child in transform.children)
            child.gameObject.Copy(map).transform.parent = copy.transform;
        return copy;
    }
}

/// <summary>A part of a GameObject.</summary>
public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal new object MemberwiseClone() => base.MemberwiseClone();

    // Calls a method, private or inherited.
    internal object Receive(string methodName, object value = null)
    {
        for (Type t = GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(methodName, Members);
            if (m != null)
                return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
        }
        return null;
    }
}

/// <summary>Place and rotation, relative to the parent.</summary>
public class Transform : Component
{
    Vector3 localPosition;
    Quaternion localRotation = Quaternion.identity;
    internal readonly List<Transform> children = new();

    // Setting the parent keeps the world position and rotation.
    public Transform parent
    {
        get;
        set
        {
            Vector3 p = position;
            Quaternion r = rotation;
            field?.children.Remove(this);
            field = value;
            value?.children.Add(this);
            position = p;
            rotation = r;
        }
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.TransformPoint(localPosition);
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 TransformPoint(Vector3 position) => rotation * position + this.position;
}

/// <summary>A component that can be turned off.</summary>
public class Behaviour : Component
{
    public bool enabled = true;
}

/// <summary>Base of the scripts.</summary>
public class MonoBehaviour : Behaviour
{
    public void StartCoroutine(IEnumerator routine) => Engine.Run(this, null, routine);

    public void StartCoroutine(string methodName, object value = null) => Engine.Run(this, methodName, (IEnumerator)Receive(methodName, value));

    public void StopCoroutine(string methodName) => Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);
}

/// <summary>The view, looking along +z.</summary>
public class Camera : Behaviour
{
    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    /// <summary>
    /// The screen point is used directly as a world offset from the camera, with no pixels and no
    /// projection, unlike Unity.
    /// </summary>
    public Ray ScreenPointToRay(Vector3 position) => new() { origin = transform.position + new Vector3(position.x, position.y, 0), direction = Vector3.forward };
}

/// <summary>An image; nothing is drawn.</summary>
public class Sprite : Object
{
}

/// <summary>Shows a sprite; nothing is drawn.</summary>
public class SpriteRenderer : Component
{
    public Sprite sprite;
    public Color color;
}

/// <summary>A physics body, moved by the host.</summary>
public class Rigidbody2D : Component
{
    public bool simulated = true;
}

/// <summary>A physics shape.</summary>
public class Collider2D : Component
{
}

/// <summary>A contact, from the host.</summary>
public class Collision2D
{
    public Collider2D collider;
    public Vector2 relativeVelocity;
}

/// <summary>Keeps the animation bools; plays nothing.</summary>
public class Animator : Behaviour
{
    internal Dictionary<string, bool> bools = new();

    public void SetBool(string name, bool value) => bools[name] = value;

    public bool GetBool(string name) => bools.GetValueOrDefault(name);
}

/// <summary>Engine.Frame() runs one frame of the running scene.</summary>
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Routine> routines = new();
    internal static int frames;
    static readonly HashSet<MonoBehaviour> awoken = new();

    public static void Frame()
    {
        if (SceneManagement.SceneManager.next != null)
        {
            objects.Clear();
            routines.Clear();
            awoken.Clear();
            SceneManagement.SceneManager.Load();
        }
        frames++;
        // Awake waits for the next Frame after an object is made or instantiated, unlike Unity,
        // which calls it during Instantiate or AddComponent.
        MonoBehaviour[] all = objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray(), fresh = all.Where(awoken.Add).ToArray();
        foreach (MonoBehaviour b in fresh)
            b.Receive("Awake");
        foreach (MonoBehaviour b in fresh)
            b.Receive("Start");
        foreach (MonoBehaviour b in all.Where(b => b.enabled))
            b.Receive("Update");
        foreach (Routine r in routines.ToArray())
        {
            if (!objects.Contains(r.owner.gameObject))
                routines.Remove(r);
            else if (routines.Contains(r) && r.frame < frames && Time.time >= r.until - 0.0001f)
                Step(r);
        }
    }

    internal static void Run(MonoBehaviour owner, string name, IEnumerator body)
    {
        var r = new Routine(owner, name, body);
        routines.Add(r);
        Step(r);
    }

    // Runs to the next yield: null waits a frame, WaitForSeconds its time.
    static void Step(Routine r)
    {
        r.frame = frames;
        // Any yielded value other than WaitForSeconds, including a nested IEnumerator, just waits
        // one frame, while Unity runs a yielded IEnumerator as a nested coroutine.
        if (!r.body.MoveNext())
            routines.Remove(r);
        else
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
    }
}

/// <summary>A running coroutine.</summary>
record Routine(MonoBehaviour owner, string name, IEnumerator body)
{
    public int frame;
    public float until;
}

/// <summary>Makes a coroutine wait.</summary>
public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>Each frame moves time on by 0.02 s.</summary>
public static class Time
{
    public static float time => Engine.frames * 0.02f;
}

/// <summary>The mouse, set by the host.</summary>
public static class Input
{
    public static Vector3 mousePosition;
}

/// <summary>Debug drawing; nothing is drawn.</summary>
public static class Debug
{
    public static void DrawLine(Vector3 start, Vector3 end)
    {
    }
}

/// <summary>Whether a message needs a receiver.</summary>
public enum SendMessageOptions
{
    DontRequireReceiver
}
