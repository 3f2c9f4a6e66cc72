/*
 * Runs the match from the camera object: it tracks turns, moves the camera toward targets that
 * pieces may set, queues spoken commentary clips, and passes clicks or AI picks to pieces. State
 * goes from moving to inactive when a piece aims (Intercepted), then to wait when a piece launches
 * (NextTurn). It returns to moving on a camera key or after two seconds (ActuallyNextTurn), and
 * CancelMove also returns it to moving. turn is the side whose saved camera view is used, while
 * immediateturn is the side allowed to act; NextTurn flips immediateturn before turn catches up.
 * Pieces report stops and deaths through IHaveStopped and IHaveDied, which queue clips with
 * priorities that Update plays one by one after SortQueue.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

using UnityEngine;
using UnityEngine.UI;


public class ChessScript : MonoBehaviour
{

   /// <summary>
   /// Arrow and A/B key presses collected while moving; TrackCodes compares the tail against the
   /// cheat sequences and empties the list on a match.
   /// </summary>
   List<string> code;
   /// <summary>
   /// Set to -1 when no Escape press is being timed.
   /// </summary>
   float escdowntime;
   GameObject crosshair;
   public int turn;
   public int immediateturn;

   public string state;

   /// <summary>
   /// Saved camera pose per side (1 and -1), rewritten every moving frame, so each side comes back
   /// to its own view.
   /// </summary>
   Dictionary<int, Vector3> previous_positions;
   Dictionary<int, Quaternion> previous_rotations;
   
   float timewhenwaitstarted;

   /// <summary>
   /// Camera targets: FixedUpdate moves the camera toward them, and an aiming bishop overwrites
   /// them.
   /// </summary>
   public Vector3 wannaposition;
   public Quaternion wannarotation;

    public GameObject PowerUp;

   /// <summary>
   /// Parallel to priorities: priorities[i] belongs to playqueue[i], so every add or removal must
   /// touch both lists. Lower numbers play first: 1 for checkmate, 2 for stops and promotion, 3 for
   /// deaths and 5 for filler.
   /// </summary>
   public List<AudioClip> playqueue;
   public List<int> priorities;
   public List<AudioClip> nonsense_clips;

   Text instructions;
   /// <summary>
   /// Keyed by side; Update indexes it with immediateturn, so both 1 and -1 must be present.
   /// </summary>
   public Dictionary<int, bool> isAI;

   void Awake() {

        // Uses the dictionary from an AIWhois object when one exists; otherwise white (1) is human
        // and black (-1) is AI.
        GameObject g = GameObject.Find("AIWhois");

        if (g == null) {
            isAI = new Dictionary<int, bool>();
            isAI[1] = false;
            isAI[-1] = true;
        } else {
            isAI = g.GetComponent<AIWhoisScript>().isAI;
        }


       code = new List<string>();
       instructions = GameObject.Find("Instructions").GetComponent<Text>();
       escdowntime = -1;
       crosshair = transform.Find("CrossHair").gameObject;
       // Hiding the crosshair needs the crosshair lookup just above it.
       CouldMove(false);
       playqueue = new List<AudioClip>();
       priorities = new List<int>();
       turn = 1;
       immediateturn = 1;
       state = "moving";
       previous_positions = new Dictionary<int, Vector3>();
       previous_rotations = new Dictionary<int, Quaternion>();
       // Default views sit 13 up and 33.5 behind each side's edge, tilted 30 degrees down; black's
       // view is turned 180 degrees.
       previous_positions[1] = new Vector3(0,13,-33.5f);
       previous_rotations[1] = Quaternion.Euler(new Vector3(30,0,0));
       previous_positions[-1] =  new Vector3(0,13,33.5f);
       previous_rotations[-1] = Quaternion.Euler(new Vector3(30,180,0));
       CameraBasedOnTurn();
       wannaposition = transform.position;
       wannarotation = transform.rotation;

   }

   /// <summary>
   /// Queues three priority-1 clips (phrase, winner, phrase) and sets checkmate. From then on,
   /// Update plays only priority-1 clips, and the board takes the winner's material.
   /// </summary>
   public void CheckMate(string player) {
       int wordselect = Random.Range(0, 3);
       string phase1 = "";
       switch(wordselect) {
           case 0:
           phase1 = "A - A textbook checkmate";
           break;
           case 1:
           phase1 = "A - And that is indeed a checkmate";
           break;
           case 2:
           phase1 = "A - Finally we have a checkmate";
           break;
       }

       int wordselect2 = Random.Range(0, 4);
       string phase2 = "";
       switch(wordselect2) {
           case 0:
           phase2 = "B - Amazing";
           break;
           case 1:
           phase2 = "B - Astounding";
           break;
           case 2:
           phase2 = "B - Bringing the match to an end";
           break;
           case 3:
           phase2 = "B - Excellent";
           break;
       }

       playqueue.Add(Resources.Load<AudioClip>("Sounds/checkmates/" + phase1));
       playqueue.Add(Resources.Load<AudioClip>("Sounds/concat/by "+player));
       playqueue.Add(Resources.Load<AudioClip>("Sounds/checkmates/" + phase2));
       priorities.Add(1);
       priorities.Add(1);
       priorities.Add(1);

       state = "checkmate";
       if (player == "white") {
           GameObject.Find("Board").GetComponent<MeshRenderer>().material = Resources.Load<Material>("White");
       } else {
           GameObject.Find("Board").GetComponent<MeshRenderer>().material = Resources.Load<Material>("Black");
       }
   }

   public void IHaveDied(Piece p) {
       string player = PieceToPlayer(p);
       if (player == "") return;
       string type = PieceToType(p);
        // Losing the king ends the game for the other side; any other loss queues three or four
        // priority-3 clips.
        if (type == "king") {
            CheckMate(p.player == -1 ? "white" : "black");
            return;
        }

       // cc chooses between two recordings of the piece name.
       string cc = Random.Range(0,2) == 0 ? "1" : "2";


       int wordselect = Random.Range(0, 5);
       string phase1 = "";
       bool phraseafter = false;
       bool invertfirst = false;
       switch(wordselect) {
           case 0:
           phase1 = "A swift elimination of-";
           phraseafter = false;
           break;
           case 1:
           phase1 = "-has fallen off the board";
           phraseafter = true;
           break;
           case 2:
           phase1 = "-masterfully eliminated there";
           phraseafter = true;
           break;
           case 3:
           phase1 = "Oh dear there goes-";
           phraseafter = false;
           break;
           case 4:
           phase1 = "-takes out the opponents-";
           phraseafter = false;
           invertfirst = true;
           break;
       }

       // Clip order by case: case 4 gives enemy side, phrase, piece; cases 1 and 2 give side,
       // piece, phrase; cases 0 and 3 give phrase, side, piece.
       if (invertfirst) {
           string enemy = (player == "white" ? "black" : "white");
           playqueue.Add(Resources.Load<AudioClip>("Sounds/concat/" + enemy));
           priorities.Add(3);
       }

       if (!phraseafter) {
       playqueue.Add(Resources.Load<AudioClip>("Sounds/eatings/" + phase1));
       priorities.Add(3);
       }
       if (!invertfirst) {
       playqueue.Add(Resources.Load<AudioClip>("Sounds/concat/" + player));
       priorities.Add(3);
       }
       playqueue.Add(Resources.Load<AudioClip>("Sounds/nappulat/" + type+cc));
       priorities.Add(3);
       if (phraseafter) {
       playqueue.Add(Resources.Load<AudioClip>("Sounds/eatings/" + phase1));
       priorities.Add(3);
       }

   }

   public string PieceToFile(Piece p) {
       // Splits x into 4-unit columns from -16; for example, x = -9 gives floor(7/4) = 1, file b.
       // An index outside 0 to 7 yields the empty string.
       int x = (int)System.Math.Floor((p.transform.position.x + 16f)/4f);
       string letter = "";
       switch(x) {
           case 0:
           letter = "a";
           break;
           case 1:
           letter = "b";
           break;
           case 2:
           letter = "c";
           break;
           case 3:
           letter = "d";
           break;
           case 4:
           letter = "e";
           break;
           case 5:
           letter = "f";
           break;
           case 6:
           letter = "g";
           break;
           case 7:
           letter = "h";
           break;
       }
       return letter;
   }

   public string PieceToRank(Piece p) {
       // Same mapping on z: z = 5 gives floor(21/4) = 5, rank 6.
       int y = (int)System.Math.Floor((p.transform.position.z + 16f)/4f);
       string letter = "";
       switch(y) {
           case 0:
           letter = "1";
           break;
           case 1:
           letter = "2";
           break;
           case 2:
           letter = "3";
           break;
           case 3:
           letter = "4";
           break;
           case 4:
           letter = "5";
           break;
           case 5:
           letter = "6";
           break;
           case 6:
           letter = "7";
           break;
           case 7:
           letter = "8";
           break;
       }
       return letter;
   }

   public string PieceToPlayer(Piece p) {
       return p.player == -1 ? "black" : "white";
   }

   public string PieceToType(Piece p) {
       return p.PieceType();
   }

   public void IHaveStopped(Piece p) {
       string file = PieceToFile(p);
       string rank = PieceToRank(p);
       // An off-board position gives an empty file or rank and queues nothing.
       if (file == "" || rank == "") return; // Dead


       string player = PieceToPlayer(p);
       string type = PieceToType(p);

       string cc1 = Random.Range(0,2) == 0 ? "1" : "2";
       // Each square clip index is 1 with chance 1/3, otherwise 2 or 3 with equal chance.
       string sq1 = Random.Range(0,3) == 0 ? "1" : (Random.Range(0,2) == 0 ? "2" : "3");
       string sq2 = Random.Range(0,3) == 0 ? "1" : (Random.Range(0,2) == 0 ? "2" : "3");


       playqueue.Add(Resources.Load<AudioClip>("Sounds/nappulat/" + type+cc1));
       playqueue.Add(Resources.Load<AudioClip>("Sounds/ruudut/" + file + "-" + sq1));
       playqueue.Add(Resources.Load<AudioClip>("Sounds/ruudut/" + rank + "-" + sq2));
       priorities.Add(2);
       priorities.Add(2);
       priorities.Add(2);

   }

   public void PromotionClip(int player) {
       playqueue.Add(Resources.Load<AudioClip>("Sounds/concat/A_pawn_has_been_promoted_1"));
       priorities.Add(2);
   }

   public void RandomPhrase() {
       // Priority 5 sorts after everything else; nonsense_clips must contain at least one clip.
       playqueue.Add(nonsense_clips[Random.Range(0, nonsense_clips.Count)]);
       priorities.Add(5);
   }

   public void CouldMove(bool yes) {
       crosshair.GetComponent<SpriteRenderer>().enabled = yes;
   }

   public void Intercepted() {
       if (state == "checkmate") return;
       // Moves moving or wait to inactive, which blocks clicks and camera keys, but leaves
       // checkmate untouched.
       if (state != "inactive")
       state = "inactive";
   }

   float AngleBetweenTwoPoints(Vector3 a, Vector3 b) {
        // Angle in degrees of the x-y vector from b to a; for example, a = (1,1) and b = (0,0)
        // give 45.
        return Mathf.Atan2(a.y - b.y, a.x - b.x) * Mathf.Rad2Deg;
    }

   /// <summary>
   /// Called by a bishop on launch. The acting side flips at once so the mover's pieces can no
   /// longer enter aim, while turn and the camera view stay with the mover until ActuallyNextTurn.
   /// </summary>
   public void NextTurn() {
       CouldMove(false);
       if (state == "checkmate") return;
       state = "wait";
       
       immediateturn = -turn;
       timewhenwaitstarted = Time.time;
       CameraBasedOnTurn();
       RandomPhrase();
   }

   /// <summary>
   /// Completes the swap; even at checkmate, turn and the camera still flip before the return.
   /// Otherwise there is a 1 in 4 chance of spawning a PowerUp at a random whole-number spot.
   /// </summary>
   public void ActuallyNextTurn() {
       turn = -turn;
       immediateturn = turn;
       CameraBasedOnTurn();
       if (state == "checkmate") return;
       state = "moving";
       if (Random.Range(0,4) == 0) {
       GameObject pu = Instantiate(PowerUp);
       pu.transform.position = new Vector3(Random.Range(-16,16), 1.5f, Random.Range(-16,16));
       }
   }


   public void CameraBasedOnTurn() {
       wannaposition = previous_positions[turn];
       wannarotation = previous_rotations[turn];
   }

   public void CancelMove() {
       if (state == "checkmate") return;
       state = "moving";
       CameraBasedOnTurn();
       CouldMove(false);
   }

    void FixedUpdate()
    {

        // Position moves at most 4 units per physics step, while rotation covers 35 percent of the
        // remaining angle each step, so turning eases in and movement has a capped speed.
        transform.position = Vector3.MoveTowards(transform.position, wannaposition, 4f);
       
        transform.rotation = Quaternion.Lerp(transform.rotation, wannarotation, 0.35f);

      

    

    
    // Horizontal keys are scaled by turn, so w points toward the opponent for either side; q and e
    // move straight up and down.
    if (state == "moving" || state == "checkmate") {
    if (Input.GetKey ("w")) {
        wannaposition += turn*Vector3.forward;
    }
    if (Input.GetKey ("s")) {
        wannaposition += turn*Vector3.back;
    }
    if (Input.GetKey ("a")) {
        wannaposition += turn*Vector3.left ;
    }
    if (Input.GetKey ("d")) {
        wannaposition += turn*Vector3.right;
    }
    if (Input.GetKey ("q")) {
        wannaposition += Vector3.up;
    }
    if (Input.GetKey ("e")) {
        wannaposition += Vector3.down;
    }
    }

        else if (state == "wait") {
            // In wait, any camera key skips ahead; otherwise the turn passes after 2 s. turn
            // differs from immediateturn throughout the wait, so the swap runs only once.
            if (Input.GetKey("q") || Input.GetKey("a") || Input.GetKey("w") || Input.GetKey("s") || Input.GetKey("e") ||  Input.GetKey("d")) { 
                ActuallyNextTurn();
            } else {
                
            if (Time.time - timewhenwaitstarted > 2f && turn != immediateturn) {
                ActuallyNextTurn();
            }
        
        }
        instructions.text = "We're just looking at this moving piece now. \n Press any key or wait a few seconds.";
        }
    

    }

    /// <summary>
    /// Bubble sort on priority that moves both lists together and keeps the queued order within
    /// equal priorities. minprior only sees priorities in swapped pairs, so the purge runs only
    /// when a priority-1 clip had to move forward. The purge drops priorities 2 to 4 and keeps 1
    /// and 5.
    /// </summary>
    void SortQueue() {
        bool swap = true;
        int minprior = 1000;
        while (swap) {
            swap = false;
            for (int i = 0; i < playqueue.Count - 1; i++) {
                if (priorities[i] > priorities[i+1]) {
                    int prior = priorities[i];
                    AudioClip a = playqueue[i];
                    priorities[i] = priorities[i+1];
                    playqueue[i] = playqueue[i+1];
                    priorities[i+1] = prior;
                    playqueue[i+1] = a;
                    swap = true;
                    minprior = Mathf.Min(minprior, priorities[i]);
                    minprior = Mathf.Min(minprior, priorities[i+1]);
                   }
            }
        }

        if (minprior == 1) {
            int i = 0;
            while (i < playqueue.Count) {
                if (priorities[i] > 1 && priorities[i] < 5) {
                    playqueue.RemoveAt(i);
                    priorities.RemoveAt(i);
                } else {
                    i++;
                }
            }
        }

    }

    // Update is called once per frame
    void Update()
    {   
        // Instruction text is red-tinted for side 1 and green-tinted for side -1.
        if (immediateturn == 1) instructions.color = new Color32(255,158,158,255);
        if (immediateturn == -1) instructions.color = new Color32(141,255,149,255);
        // Clips play one at a time. The head clip is removed even when checkmate keeps it from
        // playing, so clips other than priority 1 are discarded after the game ends.
        if (!GetComponent<AudioSource>().isPlaying) {
            if (playqueue.Count > 0) {
            SortQueue();
            AudioClip a = playqueue[0];
            if (state != "checkmate" || priorities[0] == 1) 
            GetComponent<AudioSource>().PlayOneShot(a);
            playqueue.RemoveAt(0);
            priorities.RemoveAt(0);
            }
        }
        
        if (state == "moving") {
            if (isAI[immediateturn] == false) instructions.text = "Use wasdqe to move the camera around. Click on your pieces to move them.";
            else instructions.text = "The AI is thinking.";

        // Saves the current camera target as this side's view.
        previous_positions[turn] = wannaposition;
        previous_rotations[turn] = wannarotation;
        
        if (isAI[immediateturn] == false && Input.GetMouseButtonDown(0)) {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        if (Physics.Raycast(ray, out hit, 100f))
            {   
                if (hit.transform != null) {
                    hit.transform.gameObject.SendMessage("Clicked", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        // The AI tries a random piece of its side with a 1 in 25 chance per frame; a bishop
        // accepts only when idle.
        if (isAI[immediateturn] == true && Random.Range(0, 25) == 0) {
            Piece p = RandomPiece(immediateturn);
            p.SendMessage("Clicked", SendMessageOptions.DontRequireReceiver);
        }}

        if (state == "moving") TrackCodes();


        // Escape must be held more than 2 s and then released to load MenuScene; a shorter press
        // resets the timer.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            escdowntime = Time.time;
        }
        if (Input.GetKeyUp(KeyCode.Escape)) {
        if (escdowntime != -1 && (Time.time - escdowntime) > 2f) {
        SceneManager.LoadScene("MenuScene");
        print("load");
        } else {
            print(Time.time.ToString() + "ddd" + escdowntime.ToString());
            escdowntime = -1;
        }
        }

    }

      /// <summary>
      /// Appends this frame's presses, then checks whether the last entries of code equal a
      /// sequence. For example, ending with up, up, down, down, left, right, left, right, B, A
      /// matches index 0; eight downs match index 1.
      /// </summary>
      public void TrackCodes() {
        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            code.Add("up");
        }
        
        if (Input.GetKeyDown(KeyCode.DownArrow)) {
            code.Add("down");
        }
        
        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            code.Add("left");
        }

        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            code.Add("right");
        }
        
        if (Input.GetKeyDown("a")) {
            code.Add("A");
        }

        if (Input.GetKeyDown("b")) {
            code.Add("B");
        }
        
        string s = "";
        for (int i = 0; i < code.Count; i++) {
            s += code[i];
        }
        List<string> konamicode = new List<string>() {"up", "up", "down", "down", "left", "right", "left", "right", "B", "A"};
        List<string> unlucky = new List<string>() {"down", "down", "down", "down", "down", "down", "down", "down"};
        
        

        List<List<string>> allcodes = new List<List<string>>() { konamicode, unlucky };
        for(int i = 0; i < allcodes.Count; i++) {
            List<string> kc = allcodes[i];
            if (kc.Count <= code.Count) {
                int ind = code.Count - kc.Count;
                bool all = true;
                for (int lj = 0; lj < kc.Count; lj++) {
                    if (code[ind+lj] != kc[lj]) {
                        all = false;
                    }
                }
                if (all) {
                    ProcessCode(i);
                    code = new List<string>();
                }
            }
        }
        
    }
    /// <summary>
    /// Index 0 gives each piece of the acting side one more power point; index 1 removes one from
    /// each piece of that side that has any.
    /// </summary>
    public void ProcessCode(int j) {
        if (j == 0) {
            Piece[] all = GameObject.FindObjectsOfType<Piece>();
            foreach (Piece piece in all) {
                if (piece.player == immediateturn) piece.power ++;
            }
        } else if (j ==1) {
            Piece[] all = GameObject.FindObjectsOfType<Piece>();
            foreach (Piece piece in all) {
                if (piece.player == immediateturn && piece.power > 0) piece.power --;
            }
        }
    }

    /// <summary>
    /// Returns null when the side has no pieces left.
    /// </summary>
    Piece RandomPiece(int player) {
        Piece[] all = GameObject.FindObjectsOfType<Piece>();
            
        List<Piece> pieces = new List<Piece>();
        foreach (Piece piece in all) {
                if (piece.player == player) pieces.Add(piece);
            }
        if (pieces.Count == 0) return null;
        int pick = Random.Range(0, pieces.Count);
        return pieces[pick];
    }
}
