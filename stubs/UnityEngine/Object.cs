// Stand-in of the Unity engine: objects, components and the frame loop, plain, so the scripts in
// src/ run without Unity. Engine is the host's side: it runs frames and resets the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Object {
    public string name;
    internal bool destroyed;

    // As in Unity, a destroyed object compares equal to null.
    public static implicit operator bool(Object o) => o is not null && !o.destroyed;
    public static bool operator ==(Object a, Object b) => (!a || !b) ? (!a && !b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => base.Equals(o);
    public override int GetHashCode() => base.GetHashCode();

    public static void Destroy(Object o) { if (o) Engine.destroys.Add(o); }
    /// <summary>
    /// This stub casts to GameObject, so passing a component throws; Unity also accepts a component
    /// and keeps its object.
    /// </summary>
    public static void DontDestroyOnLoad(Object o) { ((GameObject)o).kept = true; }
    /// <summary>
    /// Only GameObjects can be cloned here and the clone is always active; Unity also clones
    /// components and keeps the original's active state.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object {
        GameObject g = ((GameObject)(Object)original).Clone(null);
        Engine.AwakeTree(g);
        return (T)(Object)g;
    }
    public static T[] FindObjectsOfType<T>() where T : Object {
        return Engine.Live().SelectMany(g => g.components.OfType<T>()).ToArray();
    }
}

public class GameObject : Object {
    public int layer;
    public bool activeSelf = true;
    internal bool kept, asset;
    internal List<Component> components = new List<Component>();
    public Transform transform { get; }

    public GameObject(string name) {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        Engine.objects.Add(this);
    }
    public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// On an active object Awake runs at once; on an inactive one it waits for activation.
    /// </summary>
    public T AddComponent<T>() where T : Component, new() {
        T c = new T { gameObject = this };
        components.Add(c);
        if (activeInHierarchy && c is MonoBehaviour b) Engine.Awake(b);
        return c;
    }
    public T GetComponent<T>() {
        foreach (Component c in components) if (c is T t) return t;
        return default;
    }
    public void SetActive(bool value) {
        activeSelf = value;
        if (activeInHierarchy) Engine.AwakeTree(this);
    }
    public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);
    /// <summary>
    /// The options are ignored and a missing receiver is silent; Unity logs an error under
    /// RequireReceiver.
    /// </summary>
    public void SendMessage(string method, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(b, method);
    }

    internal GameObject Clone(Transform parent) {
        GameObject g = new GameObject(parent is null ? name + "(Clone)" : name) { layer = layer, activeSelf = parent is null || activeSelf };
        g.transform.parent = parent;
        g.transform.localPosition = transform.localPosition;
        g.transform.localRotation = transform.localRotation;
        foreach (Component c in components.Skip(1)) {
            Component k = c.Copy();
            k.gameObject = g;
            if (k is MonoBehaviour b) b.awoken = b.started = false;
            g.components.Add(k);
        }
        foreach (Transform child in transform.children) child.gameObject.Clone(g.transform);
        return g;
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public void SendMessage(string method) => gameObject.SendMessage(method);
    public void SendMessage(string method, SendMessageOptions options) => gameObject.SendMessage(method, options);
    internal Component Copy() => (Component)MemberwiseClone();
}

public class MonoBehaviour : Component {
    internal bool awoken, started;
    // The scripts' debug lines go to standard error, as Unity's console is not the game's output.
    public static void print(object message) => Console.Error.WriteLine(message);
}

public class Transform : Component {
    Transform parentt;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Vector3 position {
        get => parentt is null ? localPosition : parentt.rotation * localPosition + parentt.position;
        set => localPosition = parentt is null ? value : Quaternion.Inverse(parentt.rotation) * (value - parentt.position);
    }
    public Quaternion rotation {
        get => parentt is null ? localRotation : parentt.rotation * localRotation;
        set => localRotation = parentt is null ? value : Quaternion.Inverse(parentt.rotation) * value;
    }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    /// <summary>
    /// Setting the parent keeps the world position and rotation, as in Unity.
    /// </summary>
    public Transform parent {
        get => parentt;
        set {
            Vector3 p = position;
            Quaternion r = rotation;
            parentt?.children.Remove(this);
            parentt = value;
            parentt?.children.Add(this);
            position = p;
            rotation = r;
        }
    }
    /// <summary>
    /// Only a direct child with exactly that name is found; Unity also follows paths such as "a/b".
    /// </summary>
    public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
    public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
    public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
}

/// <summary>
/// The host's side of the stand-in: one Frame is one fixed step of 0.02 s.
/// </summary>
public static class Engine {
    public const float step = 0.02f;
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Object> destroys = new List<Object>();
    static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    public static void Reset() {
        foreach (GameObject g in objects.ToArray()) Kill(g);
        destroys.Clear();
        Time.time = 0;
        Input.Reset();
        Physics.Reset();
        Resources.Reset();
        SceneManagement.SceneManager.Reset();
        Application.quitRequested = false;
    }

    /// <summary>
    /// Each frame calls only Start, FixedUpdate and Update, with one fixed step; Unity's loop also
    /// sends OnEnable, LateUpdate and, on destruction, OnDestroy.
    /// </summary>
    public static void Frame() {
        Time.time += step;
        foreach (MonoBehaviour b in Behaviours()) if (b.awoken && !b.started) { b.started = true; Call(b, "Start"); }
        foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "FixedUpdate");
        Physics.Step();
        foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "Update");
        foreach (Object o in destroys.ToArray()) Kill(o);
        destroys.Clear();
        SceneManagement.SceneManager.Load();
        Input.Clear();
    }

    internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy);
    static List<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

    internal static void Awake(MonoBehaviour b) {
        if (b.awoken) return;
        b.awoken = true;
        Call(b, "Awake");
    }
    internal static void AwakeTree(GameObject g) {
        foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray()) Awake(b);
        foreach (Transform c in g.transform.children.ToArray()) if (c.gameObject.activeSelf) AwakeTree(c.gameObject);
    }

    internal static void Kill(Object o) {
        if (o is GameObject g) {
            foreach (Transform c in g.transform.children.ToArray()) Kill(c.gameObject);
            foreach (Component c in g.components) c.destroyed = true;
            g.transform.parent?.children.Remove(g.transform);
            objects.Remove(g);
        } else if (o is Component c) {
            c.gameObject.components.Remove(c);
        }
        o.destroyed = true;
    }

    /// <summary>
    /// Calls a script's method by name, public or private, as Unity calls its messages.
    /// </summary>
    internal static void Call(MonoBehaviour b, string name, params object[] args) {
        if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m)) {
            for (Type t = b.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            methods[(b.GetType(), name)] = m;
        }
        m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}
}
