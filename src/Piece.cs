/*
 * Base for every piece. It snaps the piece onto a 4-unit board grid at wake, looks up whether its
 * player is AI, and keeps one dancer object per power level above its head. While the piece is
 * aiming, it also buffers arrow, A and B key presses and matches them against two key sequences
 * that raise or lower power. Subclasses call base.Awake and base.Update first, then layer their
 * own movement on top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Piece : MonoBehaviour
{
    public bool amAI;
    public int player;
    public string state;
    public int power;
    public Text instructions;
    public List<GameObject> dancers;


    /// <summary>
    /// The first matching component wins; with none, the result is "" and Height returns 0.
    /// </summary>
    public string PieceType()
    {
        if (GetComponent<PawnScript>()) return "pawn";
        if (GetComponent<PonyScript>()) return "knight";
        if (GetComponent<BishopScript>()) return "bishop";
        if (GetComponent<RookScript>()) return "rook";
        if (GetComponent<QueenScript>()) return "queen";
        if (GetComponent<KingScript>()) return "king";
        return "";
    }
    public float Height()
    {
        if (GetComponent<PawnScript>()) return 1.0f;
        if (GetComponent<PonyScript>()) return 1.1f;
        if (GetComponent<BishopScript>()) return 1.2f;
        if (GetComponent<RookScript>()) return 1.6f;
        if (GetComponent<QueenScript>()) return 1.7f;
        if (GetComponent<KingScript>()) return 1.7f;
        return 0;
    }
    public virtual void InformHit(Collider c)
    {

    }
    public void Start()
    {
        // Reads the flag from ChessScript on the main camera, indexed by player.
        amAI = Camera.main.GetComponent<ChessScript>().isAI[player];
    }
    public virtual void PowerUp()
    {
        power++;
    }
    public virtual void Awake()
    {
        code = new List<string>();
        instructions = GameObject.Find("Instructions").GetComponent<Text>();
        dancers = new List<GameObject>();
        power = 0;

        // Snaps to the centre of a 4-unit cell: x = 5.3 gives (21.3)/4 → 5, then -16 + 20 + 2 = 6.
        // Height is forced to 2.
        int ox = (int)( (transform.position.x + 16) / 4);
        int oz = (int)( (transform.position.z + 16) / 4);

        transform.position = new Vector3(-16 + (ox) * 4 + 2, 2, -16 + (oz) * 4 + 2);

        if (GetComponent<BishopScript>())
        {
            // Bishops are shifted 0.75 back along their own facing.
            transform.position = transform.position - transform.forward * 0.75f;
        }

    }

    List<string> code;
    public virtual void Update()
    {
        // Adds or removes at most one dancer per frame, so a jump from power 0 to 3 takes three
        // frames to show. Removal takes the oldest dancer first.
        if (power < dancers.Count)
        {
            Destroy(dancers[0]);
            dancers.RemoveAt(0);
        }
        if (power > dancers.Count)
        {
            GameObject go = Instantiate(Resources.Load<GameObject>("Dancer"));
            go.transform.parent = transform;
            float v = 0.2f;
            // Spawned 0.4 above the piece's Height, jittered up to 0.2 on each axis.
            go.transform.position = transform.position + Vector3.up * Height() + Vector3.up * 0.4f + new Vector3(Random.Range(-v, v), Random.Range(-v, v), Random.Range(-v, v));
            dancers.Add(go);
        }

        if (state == "aim") TrackCodes();

    }

    /// <summary>
    /// Appends this frame's presses, then checks whether the buffer ends with each sequence. A
    /// match runs ProcessCode with the sequence's index and empties the buffer, so later sequences
    /// in the loop cannot match the same presses.
    /// </summary>
    public void TrackCodes()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            code.Add("up");
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            code.Add("down");
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            code.Add("left");
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            code.Add("right");
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            code.Add("A");
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            code.Add("B");
        }

        string shortstring = "";
        for (int i = 0; i < code.Count; i++)
        {
            shortstring += code[i];
        }



        List<string> konamicode = new List<string>() { "up", "up", "down", "down", "left", "right", "left", "right", "B", "A" };
        List<string> unlucky = new List<string>() { "down", "down", "down", "down", "down", "down", "down", "down" };


        List<List<string>> allcodes = new List<List<string>>() { konamicode, unlucky };
        for (int i = 0; i < allcodes.Count; i++)
        {
            List<string> codeargument = allcodes[i];
            if (codeargument.Count > code.Count) continue;
            int indexintocode = code.Count - codeargument.Count;
            bool wrong = false;

            for (int j = 0; j < codeargument.Count; j++)
            {
                if (code[indexintocode + j] != codeargument[j]) wrong = true;
            }
            
            if (!wrong)
            {
                ProcessCode(i);
                code = new List<string>();
            }

        }


        
    }

    public void ProcessCode(int argument)
    {
        if (argument == 0)
        {
            power++;
        }
        // The second sequence never drops power below zero.
        if (argument == 1 && power > 0)
        {
            power--;
        }
    }
}
