// Stand-in of the Unity engine: time, input, assets, sound, rendering, the camera, scenes and the
// UI text, kept as plain values that the host sets and reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

public class AudioClip : Object { }
public class Material : Object { }

public class Renderer : Component {
    public bool enabled = true;
    public Material material;
}
public class SpriteRenderer : Renderer { }
public class MeshRenderer : Renderer { }

/// <summary>
/// The stand-in's speaker: it records each clip played, and placeholder clips have no length.
/// </summary>
public class AudioSource : Component {
    public List<AudioClip> played = new List<AudioClip>();
    public bool isPlaying => false;
    public void PlayOneShot(AudioClip clip) { played.Add(clip); }
}

/// <summary>
/// A 60 degree vertical field of view on an 800 x 600 screen, pixel (0, 0) bottom left.
/// </summary>
public class Camera : Component {
    public static Camera main => Engine.Live().Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null);
    public const float width = 800, height = 600, tanhalf = 0.57735027f;
    public Ray ScreenPointToRay(Vector3 p) {
        float k = 2 * tanhalf / height;
        return new Ray(transform.position, transform.rotation * new Vector3((p.x - width / 2) * k, (p.y - height / 2) * k, 1));
    }
}

public static class Time {
    public static float time { get; internal set; }
}

public enum KeyCode { Escape, Space, A, B, UpArrow, DownArrow, LeftArrow, RightArrow }

/// <summary>
/// Keys by Unity's names (w, space, escape, up...). The host holds and releases them and sets
/// the mouse; what was pressed, released or moved clears at the end of each frame.
/// </summary>
public static class Input {
    static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
    static float mousex, mousey;
    static bool clicked;
    public static Vector3 mousePosition { get; private set; }

    static string Name(KeyCode k) => k.ToString().ToLower().Replace("arrow", "");
    public static float GetAxis(string axis) => axis == "Mouse X" ? mousex : axis == "Mouse Y" ? mousey : 0;
    public static bool GetKey(string key) => held.Contains(key);
    public static bool GetKey(KeyCode key) => held.Contains(Name(key));
    public static bool GetKeyDown(string key) => down.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(Name(key));
    public static bool GetKeyUp(KeyCode key) => up.Contains(Name(key));
    public static bool GetMouseButtonDown(int button) => button == 0 && clicked;

    public static void Hold(string key) { held.Add(key); down.Add(key); }
    public static void Release(string key) { held.Remove(key); up.Add(key); }
    public static void Mouse(float dx, float dy) { mousex = dx; mousey = dy; }
    public static void Click(float x, float y) { mousePosition = new Vector3(x, y, 0); clicked = true; }

    internal static void Clear() {
        down.Clear();
        up.Clear();
        mousex = mousey = 0;
        clicked = false;
    }
    internal static void Reset() {
        held.Clear();
        Clear();
    }
}

/// <summary>
/// Prefabs are registered by the host; any other asset is a file Resources/PATH.* beside the
/// program, loaded as an empty object named after it. No file gives null.
/// </summary>
public static class Resources {
    static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    public static void Register(string path, GameObject prefab) {
        prefab.asset = true;
        loaded[path] = prefab;
    }
    public static T Load<T>(string path) where T : Object {
        if (!loaded.TryGetValue(path, out Object o) && typeof(T) != typeof(GameObject)) {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length > 0) {
                o = (Object)Activator.CreateInstance(typeof(T));
                o.name = Path.GetFileName(path);
                loaded[path] = o;
            }
        }
        return o as T;
    }
    internal static void Reset() { loaded.Clear(); }
}

public static class Application {
    public static bool quitRequested;
    public static void Quit() { quitRequested = true; }
}
}

namespace UnityEngine.SceneManagement {

/// <summary>
/// A load happens at the end of the frame: every object but the kept ones and the prefabs goes,
/// then the builder that the host registered under that name makes the scene.
/// </summary>
public static class SceneManager {
    public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    public static List<string> loads = new List<string>();
    static string pending;

    public static void LoadScene(string name) { pending = name; }
    internal static void Load() {
        if (pending == null) return;
        string name = pending;
        pending = null;
        foreach (GameObject g in Engine.objects.ToArray()) if (g.transform.parent is null && !g.kept && !g.asset) Engine.Kill(g);
        loads.Add(name);
        scenes[name]();
    }
    internal static void Reset() {
        pending = null;
        loads.Clear();
    }
}
}

namespace UnityEngine.UI {

public class Text : MonoBehaviour {
    public string text;
    public Color color;
}
}
