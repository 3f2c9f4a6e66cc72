// The host's part, what Unity's scenes, prefabs and player would do: it builds MenuScene and
// SampleScene and the prefabs, presses the menu button, feeds input lines and runs frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// shown is the instructions text printed last, so Frame prints only changes; speaker is the
    /// AudioSource read in the last frame and heard counts its played clips already printed; loaded
    /// counts the entries of SceneManager.loads already printed.
    /// </summary>
    static string shown;
    static AudioSource speaker;
    static int heard, loaded;

    /// <summary>
    /// A fresh engine with the project's settings, scenes and prefabs; no scene is loaded yet.
    /// </summary>
    public static void Setup(int seed)
    {
        // Engine.Reset kills all objects, clears registered resources, input and the scene load
        // list, and sets gravity back to -9.81, so every setting and registration below must come
        // after it.
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        Physics.gravity = new Vector3(0, -18.5f, 0);
        LayerMask.layers["White"] = 8;
        LayerMask.layers["Black"] = 9;
        // Engine.Reset does not clear this table; each Setup overwrites the same two names with
        // the builders below.
        SceneManager.scenes["MenuScene"] = MenuScene;
        SceneManager.scenes["SampleScene"] = SampleScene;
        shown = null;
        speaker = null;
        // Zeroed because Engine.Reset emptied SceneManager.loads; a stale count above the new
        // length would hide the next scene names.
        heard = loaded = 0;
        // These prefabs are registered inactive at the origin; Register marks them as assets, so a
        // scene load does not kill them, and their Awake waits until Instantiate clones them
        // active.
        foreach (string side in new[] { "White", "Black" })
        {
            int player = side == "White" ? 1 : -1;
            Resources.Register("Pieces/" + side + "Queen", Piece<QueenScript>(side + "Queen", player, Vector3.zero));
            Resources.Register("Pieces/" + side + "Pony", Piece<PonyScript>(side + "Pony", player, Vector3.zero));
        }
        GameObject dancer = new GameObject("Dancer") { activeSelf = false };
        dancer.AddComponent<DancerScript>();
        Resources.Register("Dancer", dancer);
        GameObject powerup = new GameObject("PowerUp") { activeSelf = false };
        powerup.AddComponent<PowerUpScript>();
        // The power-up has a trigger sphere and no Rigidbody, so Physics.Step pairs it with a
        // piece's body and sends OnTriggerEnter to both objects.
        SphereCollider s = powerup.AddComponent<SphereCollider>();
        s.radius = 1;
        s.isTrigger = true;
        Resources.Register("PowerUp", powerup);
    }

    /// <summary>
    /// Loads the menu and presses one of its buttons: HH, HA, AH, AA (white first) or EXIT.
    /// </summary>
    public static void Start(string mode, int seed)
    {
        // LoadScene only marks the scene as pending, so it is this Frame that builds MenuScene, at
        // the frame's end.
        Setup(seed);
        SceneManager.LoadScene("MenuScene");
        Frame();
        // For "HA" the message is "StartGameHA"; a name that matches no method on the menu's
        // scripts does nothing, as Engine.Call finds none. The next Frame runs the menu scripts'
        // Start and carries out any scene load the button asked for.
        GameObject.Find("Menu").SendMessage(mode == "EXIT" ? "Exit" : "StartGame" + mode);
        Frame();
    }

    static void MenuScene()
    {
        new GameObject("AIWhois").AddComponent<AIWhoisScript>();
        new GameObject("Menu").AddComponent<MenuScript>();
    }

    static void SampleScene()
    {
        new GameObject("Instructions").AddComponent<Text>();
        // The camera stays inactive while its scripts are added, so ChessScript's Awake runs only
        // at SetActive(true), after PowerUp and nonsense_clips are set.
        GameObject cam = new GameObject("Camera") { activeSelf = false };
        Child(cam, "CrossHair").AddComponent<SpriteRenderer>();
        cam.transform.position = new Vector3(0, 13, -33.5f);
        cam.transform.rotation = Quaternion.Euler(30, 0, 0);
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>();
        ChessScript cs = cam.AddComponent<ChessScript>();
        cs.PowerUp = Resources.Load<GameObject>("PowerUp");
        // Load gives null for a clip with no file under Resources/Sounds/fillers beside the
        // program, so the list can hold nulls; Frame prints a played null as "(none)".
        cs.nonsense_clips = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/fillers/filler1"), Resources.Load<AudioClip>("Sounds/fillers/filler2") };
        cam.SetActive(true);

        GameObject board = new GameObject("Board");
        // The box is centred at the origin, so its top is at y = 1, and a piece sphere of radius 1
        // placed at y = 2 already rests on it. With no Rigidbody the board is the static box that
        // bodies land on.
        board.AddComponent<BoxCollider>().size = new Vector3(32, 2, 32);
        board.AddComponent<MeshRenderer>();
        board.AddComponent<KeepBoardStraight>();

        string[] back = { "rook", "knight", "bishop", "queen", "king", "bishop", "knight", "rook" };
        for (int i = 0; i < 8; i++)
        {
            foreach (int player in new[] { 1, -1 })
            {
                // Squares are 4 apart: i = 0 gives x = -14 and i = 7 gives x = 14; white's back
                // rank is at z = -14 with pawns at -10, black's at 14 and 10.
                float x = -14 + 4 * i;
                Piece(back[i], player, new Vector3(x, 2, -14 * player)).SetActive(true);
                Piece<PawnScript>("pawn", player, new Vector3(x, 2, -10 * player)).SetActive(true);
            }
        }
    }

    static GameObject Piece(string type, int player, Vector3 at)
    {
        // Any name other than the four below, "king" included, builds a KingScript piece.
        switch (type)
        {
            case "rook": return Piece<RookScript>(type, player, at);
            case "knight": return Piece<PonyScript>(type, player, at);
            case "bishop": return Piece<BishopScript>(type, player, at);
            case "queen": return Piece<QueenScript>(type, player, at);
            default: return Piece<KingScript>(type, player, at);
        }
    }

    /// <summary>
    /// One builder for the board's pieces and the prefabs; the piece is left inactive so that
    /// its fields are set before Awake.
    /// </summary>
    static GameObject Piece<T>(string name, int player, Vector3 at) where T : Piece, new()
    {
        GameObject g = new GameObject(name) { activeSelf = false, layer = LayerMask.NameToLayer(player == 1 ? "White" : "Black") };
        // Children are attached while the parent is still at the origin with identity rotation, so
        // their local position stays zero and they follow the parent once its position and
        // rotation are set below.
        GameObject trigger = Child(g, "Trigger");
        trigger.layer = g.layer;
        // The trigger shares the piece's Rigidbody, so Physics.Step never pairs it with the
        // piece's own sphere of radius 1.
        SphereCollider t = trigger.AddComponent<SphereCollider>();
        t.radius = 1.2f;
        t.isTrigger = true;
        if (typeof(T) == typeof(PawnScript) || typeof(T) == typeof(PonyScript)) trigger.AddComponent<Damager>().damagemultiplier = 1;
        else trigger.AddComponent<InformParentAboutCollision>();
        if (typeof(T) == typeof(BishopScript) || typeof(T) == typeof(RookScript) || typeof(T) == typeof(QueenScript))
            Child(g, "CrossHair").AddComponent<SpriteRenderer>().enabled = false;
        g.transform.position = at;
        // Black pieces turn 180 degrees about y, so their forward points along -z, towards white.
        g.transform.rotation = Quaternion.Euler(0, player == 1 ? 0 : 180, 0);
        g.AddComponent<Rigidbody>();
        g.AddComponent<SphereCollider>().radius = 1.0f;
        g.AddComponent<DropDie>();
        g.AddComponent<T>().player = player;
        if (typeof(T) == typeof(PawnScript)) g.AddComponent<ReachTurn>();
        return g;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject c = new GameObject(name);
        c.transform.parent = parent.transform;
        return c;
    }

    /// <summary>
    /// Runs one frame and prints what it brought: scenes loaded, new instructions, clips played.
    /// </summary>
    public static void Frame()
    {
        Engine.Frame();
        while (loaded < SceneManager.loads.Count) Console.WriteLine("scene " + SceneManager.loads[loaded++]);
        GameObject text = GameObject.Find("Instructions");
        if (text && text.GetComponent<Text>().text != shown) Console.WriteLine("instructions: " + (shown = text.GetComponent<Text>().text));
        AudioSource s = Camera.main ? Camera.main.GetComponent<AudioSource>() : null;
        // A new scene brings a new camera whose played list starts empty, so the count restarts at
        // 0.
        if (s != speaker) heard = 0;
        speaker = s;
        while (s && heard < s.played.Count) Console.WriteLine($"{Time.time:F2} clip " + (s.played[heard++]?.name ?? "(none)"));
    }

    /// <summary>
    /// One input line: frames N, hold KEY, release KEY, mouse DX DY, click X Y.
    /// </summary>
    public static void Feed(string line)
    {
        // Extra spaces are ignored; a missing argument or an unparsable number throws.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        switch (w[0])
        {
            case "frames":
                for (int i = int.Parse(w[1]); i > 0 && !Application.quitRequested; i--) Frame();
                break;
            case "hold": Input.Hold(w[1]); break;
            case "release": Input.Release(w[1]); break;
            case "mouse": Input.Mouse(float.Parse(w[1]), float.Parse(w[2])); break;
            case "click": Input.Click(float.Parse(w[1]), float.Parse(w[2])); break;
            default: Console.WriteLine("unknown line: " + line); break;
        }
    }

    static void Main(string[] args)
    {
        // Arguments are mode (upper-cased, default HH), trailing frame count (default 0) and seed
        // (default 0), as in "ha 100 7".
        Start(args.Length > 0 ? args[0].ToUpper() : "HH", args.Length > 2 ? int.Parse(args[2]) : 0);
        string line;
        while (Console.IsInputRedirected && !Application.quitRequested && (line = Console.ReadLine()) != null) Feed(line);
        Feed("frames " + (args.Length > 1 ? args[1] : "0"));
        if (Application.quitRequested)
        {
            Console.WriteLine("quit");
            return;
        }
        // FindObjectsOfType sees only pieces on active objects, so the inactive prefabs are left
        // out of the report.
        foreach (Piece p in GameObject.FindObjectsOfType<Piece>())
            Console.WriteLine($"{p.PieceType()} {p.player} {p.transform.position} power {p.power} dancers {p.dancers.Count}");
        GameObject board = GameObject.Find("Board");
        if (board) Console.WriteLine("board " + (board.GetComponent<MeshRenderer>().material ? board.GetComponent<MeshRenderer>().material.name : "plain"));
    }
}
