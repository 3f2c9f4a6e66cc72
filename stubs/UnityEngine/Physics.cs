// Stand-in of the Unity engine: plain physics. Bodies fall, rest on a static box (the board) and
// pass through each other; triggers report when they start to overlap; rays and sphere casts
// find the nearest collider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class PhysicMaterial : Object { }

public class Rigidbody : Component {
    public Vector3 velocity, angularVelocity, centerOfMass;
    public float mass = 1;
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    // Unity's default force mode over one fixed step.
    public void AddForce(Vector3 force) { velocity += force / mass * Engine.step; }
}

public class Collider : Component {
    public bool isTrigger;
    public PhysicMaterial material;

    /// <summary>
    /// A collider belongs to the Rigidbody on its object or on the nearest parent.
    /// </summary>
    internal Rigidbody body {
        get {
            for (Transform t = transform; t is not null; t = t.parent) {
                Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
                if (r is not null) return r;
            }
            return null;
        }
    }
    internal virtual Vector3 Closest(Vector3 p) => p;
    // Distance along d from o at which a sphere of radius r first touches, or -1.
    internal virtual float Enter(Vector3 o, Vector3 d, float r) => -1;
}

public class SphereCollider : Collider {
    public float radius = 0.5f;
    internal override Vector3 Closest(Vector3 p) {
        Vector3 v = p - transform.position;
        return v.magnitude <= radius ? p : transform.position + v.normalized * radius;
    }
    internal override float Enter(Vector3 o, Vector3 d, float r) {
        Vector3 m = o - transform.position;
        float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - (radius + r) * (radius + r);
        float disc = b * b - c;
        if ((c > 0 && b > 0) || disc < 0) return -1;
        return MathF.Max(-b - MathF.Sqrt(disc), 0);
    }
}

/// <summary>
/// An upright box; rotation is not taken into account.
/// </summary>
public class BoxCollider : Collider {
    public Vector3 size = new Vector3(1, 1, 1);
    internal override Vector3 Closest(Vector3 p) {
        Vector3 c = transform.position, h = size / 2;
        return new Vector3(Math.Clamp(p.x, c.x - h.x, c.x + h.x), Math.Clamp(p.y, c.y - h.y, c.y + h.y), Math.Clamp(p.z, c.z - h.z, c.z + h.z));
    }
    internal override float Enter(Vector3 o, Vector3 d, float r) {
        Vector3 c = transform.position, h = size / 2 + new Vector3(r, r, r);
        float near = 0, far = float.MaxValue;
        float[] os = { o.x - c.x, o.y - c.y, o.z - c.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
        for (int i = 0; i < 3; i++) {
            if (MathF.Abs(ds[i]) < 1e-6f) {
                if (MathF.Abs(os[i]) > hs[i]) return -1;
                continue;
            }
            float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
            near = MathF.Max(near, MathF.Min(t1, t2));
            far = MathF.Min(far, MathF.Max(t1, t2));
        }
        return near <= far ? near : -1;
    }
}

public struct Ray {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public struct RaycastHit {
    public Transform transform { get; internal set; }
}

public struct LayerMask {
    public int value;
    // The host registers the project's layers; unknown names give -1.
    public static Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };
    public static int NameToLayer(string name) => layers.TryGetValue(name, out int l) ? l : -1;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new LayerMask { value = v };
}

public static class Physics {
    public static Vector3 gravity;
    static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    internal static void Reset() {
        gravity = new Vector3(0, -9.81f, 0);
        touching.Clear();
    }
    static List<Collider> Colliders() => Engine.Live().SelectMany(g => g.components.OfType<Collider>()).ToList();

    /// <summary>
    /// Moves every body one step, then sends OnTriggerEnter to both objects of each pair of
    /// bodies that started to overlap, where one of the two colliders is a trigger.
    /// </summary>
    internal static void Step() {
        List<Collider> cols = Colliders();
        foreach (Rigidbody r in Engine.Live().SelectMany(g => g.components.OfType<Rigidbody>()).ToList()) Move(r, cols);
        Rigidbody[] bodies = cols.Select(c => c.body).ToArray();
        HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < cols.Count; i++) {
            for (int j = i + 1; j < cols.Count; j++) {
                Collider a = cols[i], b = cols[j];
                if (!(a.isTrigger || b.isTrigger) || bodies[i] == bodies[j]) continue;
                SphereCollider s = a as SphereCollider ?? b as SphereCollider;
                Collider other = ReferenceEquals(s, a) ? b : a;
                if (s is null || (other.Closest(s.transform.position) - s.transform.position).magnitude >= s.radius) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                Tell(a, b);
                Tell(b, a);
            }
        }
        touching = now;
    }
    static void Tell(Collider c, Collider other) {
        foreach (MonoBehaviour b in c.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Call(b, "OnTriggerEnter", other);
    }

    /// <summary>
    /// Gravity, then motion; a body over a static box rests on its top, its downward speed
    /// zeroed and its horizontal speed damped so that it comes to a stop.
    /// </summary>
    static void Move(Rigidbody r, List<Collider> cols) {
        r.velocity += gravity * Engine.step;
        Transform t = r.transform;
        t.position += r.velocity * Engine.step;
        SphereCollider own = r.gameObject.components.OfType<SphereCollider>().FirstOrDefault(s => !s.isTrigger);
        float rad = own is null ? 0 : own.radius;
        foreach (BoxCollider box in cols.OfType<BoxCollider>()) {
            if (box.isTrigger || box.body is not null) continue;
            Vector3 p = t.position, c = box.transform.position, h = box.size / 2;
            float bottom = p.y - rad, top = c.y + h.y;
            if (MathF.Abs(p.x - c.x) > h.x || MathF.Abs(p.z - c.z) > h.z || bottom > top || bottom < c.y - h.y) continue;
            t.position = new Vector3(p.x, top + rad, p.z);
            r.velocity = new Vector3(r.velocity.x * 0.8f, MathF.Max(r.velocity.y, 0), r.velocity.z * 0.8f);
        }
    }

    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Cast(ray.origin, ray.direction, 0, out hit, maxDistance, ~0);
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => Cast(origin, direction, 0, out hit, maxDistance, layerMask);
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) => Cast(origin, direction, radius, out hit, maxDistance, layerMask);

    /// <summary>
    /// As in Unity, colliders that already hold the start point are skipped, and a hit on a
    /// collider of a body reports the body's transform.
    /// </summary>
    static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float maxDistance, int mask) {
        hit = default;
        d = d.normalized;
        float best = maxDistance;
        bool found = false;
        foreach (Collider c in Colliders()) {
            if ((mask & (1 << c.gameObject.layer)) == 0 || (c.Closest(o) - o).magnitude < 1e-4f) continue;
            float t = c.Enter(o, d, r);
            if (t < 0 || t > best) continue;
            best = t;
            found = true;
            Rigidbody body = c.body;
            hit.transform = body is null ? c.transform : body.transform;
        }
        return found;
    }
}
}
