/*
 * Runs one pawn through the same inactive, aim and jumping cycle as the other pieces.
 * GoodDirection decides legality from the heading and two sphere/ray probes. It also records
 * whether the aim is a walk or a capture, which the launch reads. A human can hold space between
 * 0.25 and 1 second on the pawn's first walk for a longer jump. Holding longer than 1 second
 * cancels the jump. The AI steers its random turning back toward its own forward side and fires
 * almost at once after 0.6 seconds.
 */
using UnityEngine;

public class PawnScript : Piece
{

    ChessScript cs;
    Quaternion origrot;
    Vector3 vec;
    bool jumppressed;
    float jumppressstarttime;
    /// <summary>
    /// Written by GoodDirection: walkdir means a straight step, eatdir a diagonal capture.
    /// </summary>
    bool walkdir;
    bool eatdir;

    /// <summary>
    /// Allows the long first jump; cleared on the first launch.
    /// </summary>
    bool nevermoved;
    public override void Awake()
    {
        base.Awake();
        nevermoved = true;
        state = "inactive";
        GetComponent<Rigidbody>().centerOfMass = GetComponent<Rigidbody>().centerOfMass + new Vector3(0, -0.5f, 0);
        GetComponent<Rigidbody>().mass = 0.5f;
        cs = GameObject.Find("Camera").GetComponent<ChessScript>();
    }

    void Clicked()
    {
        AIfireodds = 20;
        AIturnstarted = Time.time;
        if (state != "inactive") return;
        if (cs.immediateturn != player) return;
        jumppressed = false;
        cs.Intercepted();
        state = "aim";
        cs.wannarotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }
    public bool GoodDirection()
    {
        // Diagonal windows: 30..55 and 305..330 face one way, 125..150 and 215..235 the other.
        bool moveforward = (transform.rotation.eulerAngles.y > 305 && transform.rotation.eulerAngles.y < 330) || transform.rotation.eulerAngles.y < 55 && transform.rotation.eulerAngles.y > 30;
        bool moveback = (transform.rotation.eulerAngles.y > 125 && transform.rotation.eulerAngles.y < 150) || transform.rotation.eulerAngles.y > 215 && transform.rotation.eulerAngles.y < 235;

        // cs.turn == 1 uses the forward diagonals; any power allows both directions.
        if (cs.turn == 1) eatdir = moveforward; else eatdir = moveback; if (power > 0) eatdir = moveforward || moveback;

        // Straight windows are within 20 degrees of 0 and within 20 degrees of 180, bounds
        // exclusive.
        bool forward = transform.rotation.eulerAngles.y > 340 || transform.rotation.eulerAngles.y < 20;
        bool back = transform.rotation.eulerAngles.y > 160 && transform.rotation.eulerAngles.y < 200;

        if (cs.turn == 1) walkdir = forward; else walkdir = back; if (power > 0) walkdir = forward || back;

        // A straight heading wins, so a pawn never counts as capturing while walking.
        if (walkdir) eatdir = false;


        LayerMask mask;
        // Masks follow cs.turn, not player; first own pieces, then the other side below.
        if (cs.turn == 1) mask = (1 << LayerMask.NameToLayer("White"));
        else mask = (1 << LayerMask.NameToLayer("Black"));


        RaycastHit hit;
        // Any own piece within 4 units ahead blocks the move outright.
        bool ownhit = Physics.SphereCast(transform.position, 1.5f, transform.forward, out hit, 4, mask) || Physics.Raycast(transform.position, transform.forward, out hit, 4, mask);


        if (cs.turn == 1) mask = (1 << LayerMask.NameToLayer("Black"));
        else mask = (1 << LayerMask.NameToLayer("White"));
        bool bighit = Physics.SphereCast(transform.position, 1.5f, transform.forward, out hit, 6, mask) || Physics.Raycast(transform.position, transform.forward, out hit, 6, mask);

        print("eat " + eatdir + " walk "+walkdir + " own "+ownhit + " big "+ bighit);

        if (ownhit) return false;
      

        // A capture needs an enemy within 6 units and a walk needs none. At y = 40 with an enemy 5
        // units ahead, the pawn captures. At y = 0 with the same enemy, the walk is refused.
        return (eatdir && bighit) || (walkdir && !bighit);
    }

    float AIrotvel;
    int AIfireodds;
    float AIturnstarted;
    bool stepped; // set by each physics step; until the first one after a jump, velocity reads zero
    public void FixedUpdate()
    {
        stepped = true;
    }
    public override void Update()
    {
        base.Update();
        if (cs.state == "checkmate") return;
        if (state == "aim")
        {

            // After 0.6 seconds of aiming, the AI fires on the next frame.
            if (amAI && Time.time - AIturnstarted > 0.6f) AIfireodds = 1;


            if (!amAI)
            {
                string it = "Aim me with your mouse and make a move by clicking space.";
                if (nevermoved) it += "\nThis is your first move with me, so a long press makes a long jump.";
                instructions.text = it;
            }
            else
            {
                instructions.text = "The AI is thinking of moving this pawn.";
            }

            if (GoodDirection())
            {
                cs.CouldMove(true);
            } else
            {
                cs.CouldMove(false);
            }


            cs.wannaposition = transform.position + Vector3.up * 2.5f - transform.forward * 2.5f;


            if (!amAI)
            {
                float t = Input.GetAxis("Mouse X");
                float t2 = Input.GetAxis("Mouse Y");
                float scalar = 3;
                transform.Rotate(0, t * scalar, 0);
            } else
            {
               
                AIrotvel += Random.Range(-0.5f, 0.5f);

                if (player == 1)
                {
                    // White's AI adds a 0.1 bias per frame back toward the 315..45 arc; black's
                    // does the same toward 135..225 below.
                    if (transform.rotation.eulerAngles.y > 45 && transform.rotation.eulerAngles.y < 180) AIrotvel -= 0.1f;
                    if (transform.rotation.eulerAngles.y < 315 && transform.rotation.eulerAngles.y > 180) AIrotvel += 0.1f;
                }
                if (player == -1)
                {
                    if (transform.rotation.eulerAngles.y < 135) AIrotvel += 0.1f;
                    if (transform.rotation.eulerAngles.y > 225) AIrotvel -= 0.1f;

                }

                transform.Rotate(0, AIrotvel, 0);
                // Unlike the king, this is a true clamp to ±5 degrees per frame.
                if (Mathf.Abs(AIrotvel) > 5) AIrotvel = AIrotvel / Mathf.Abs(AIrotvel) * 5;
            }



            cs.wannarotation = transform.rotation;
            cs.wannarotation = Quaternion.AngleAxis(20, transform.right) * cs.wannarotation;

            if ((!amAI && Input.GetKey(KeyCode.Escape)) || (amAI && Random.Range(0, 200) == 0))
            {
                state = "inactive";
                cs.SendMessage("CancelMove");
                return;
            }

            if (!amAI && Input.GetKeyDown(KeyCode.Space))
            {
                jumppressed = true;
                // The press time serves two checks: the cancel above one second and the long jump
                // above 0.25.
                jumppressstarttime = Time.time;
            }

            if ((!amAI && Input.GetKeyUp(KeyCode.Space)) || (amAI && (Random.Range(0, AIfireodds) == 0 || AIfireodds == 1)))
            {
                // Holding longer than one second cancels the jump entirely instead of launching.
                if (!amAI && Time.time - jumppressstarttime > 1.0f)
                {
                    jumppressed = false;
                } else
                {
                    if (GoodDirection())
                    {
                        GetComponent<Rigidbody>().velocity = Vector3.zero;
                        transform.position = transform.position + Vector3.up * 0.1f;
                        float mFactor = 1;
                        // The long jump needs a first move, a straight heading, and a press over
                        // 0.25 s (or a coin flip for the AI). It scales both components by 1.4,
                        // giving 301 forward and 105 up.
                        if (((!amAI && Time.time - jumppressstarttime > 0.25f) || (amAI && Random.Range(0, 2) == 0)) && nevermoved && walkdir) mFactor = 1.4f;
                        GetComponent<Rigidbody>().AddForce(transform.forward * 215 * mFactor + Vector3.up * 75 * mFactor); //normal move
                        cs.SendMessage("NextTurn");
                        state = "jumping";
                        stepped = false;
                        nevermoved = false;
                    }

                }
            }
        } else
        if (state == "jumping") {

            if (stepped && GetComponent<Rigidbody>().velocity.magnitude < 0.2f)
            {
                cs.IHaveStopped(this);
                state = "inactive";
            }
        }


        
    }
}
