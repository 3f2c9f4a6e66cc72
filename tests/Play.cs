using System.Globalization;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as a user does, through example/'s input lines.
/// </summary>
static class Play
{
    public static void Feed(params string[] lines)
    {
        foreach (string line in lines) Game.Feed(line);
    }

    public static ChessScript Chess => GameObject.Find("Camera").GetComponent<ChessScript>();

    public static T Find<T>(float x, float z) where T : Piece
    {
        foreach (T p in GameObject.FindObjectsOfType<T>())
            if (Mathf.Abs(p.transform.position.x - x) < 1 && Mathf.Abs(p.transform.position.z - z) < 1) return p;
        return null;
    }

    public static void Remove(float x, float z)
    {
        Object.Destroy(Find<Piece>(x, z).gameObject);
        Feed("frames 1");
    }

    /// <summary>
    /// Clicks the pixel where the camera sees the point, for one frame.
    /// </summary>
    public static void Click(Vector3 at)
    {
        Transform cam = Camera.main.transform;
        Vector3 v = Quaternion.Inverse(cam.rotation) * (at - cam.position);
        float k = 2 * Camera.tanhalf / Camera.height;
        Feed(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", Camera.width / 2 + v.x / v.z / k, Camera.height / 2 + v.y / v.z / k), "frames 1");
    }

    /// <summary>
    /// Clicks the piece of the side on turn at that square and turns it by the mouse.
    /// </summary>
    public static T Aim<T>(float x, float z, float degrees = 0) where T : Piece
    {
        T p = Find<T>(x, z);
        Click(p.transform.position);
        Xunit.Assert.Equal("aim", p.state);
        if (degrees != 0) Turn(degrees);
        return p;
    }

    /// <summary>
    /// Turns the aimed piece by the mouse, 3 degrees for each unit of Mouse X.
    /// </summary>
    public static void Turn(float degrees)
    {
        Feed("mouse " + (degrees / 3).ToString(CultureInfo.InvariantCulture) + " 0", "frames 1");
    }

    public static string[] Clips => System.Array.ConvertAll(Camera.main.GetComponent<AudioSource>().played.ToArray(), c => c.name);
}
