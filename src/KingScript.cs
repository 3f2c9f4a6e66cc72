/*
 * Runs one king through three states: inactive, aim and jumping. A click starts aiming. Update
 * then turns the king, by mouse for a human or by a random walk for the AI. Each frame it tells
 * ChessScript whether the heading is legal and where the camera should sit. A fire input launches
 * the king with a physics force, but only when the heading is near a multiple of 45 degrees. After
 * launch, FixedUpdate sets stepped, and Update waits until the body slows before handing control
 * back through IHaveStopped.
 */
using UnityEngine;

public class KingScript : Piece
{
    ChessScript cs;
    Quaternion origrot;
    Vector3 vec;

    /// <summary>
    /// Written by GoodDirection as a side effect: "cardinal" or "diagonal" for the window matched,
    /// and left at "diagonal" when none matches. The launch code reads it right after calling
    /// GoodDirection.
    /// </summary>
    string jumptype;
    public override void Awake()
    {
        base.Awake();
        state = "inactive";
        // Lowering the centre of mass by one unit makes the body harder to tip over when it lands
        // or is struck.
        GetComponent<Rigidbody>().centerOfMass = GetComponent<Rigidbody>().centerOfMass + new Vector3(0, -1, 0);
        GetComponent<Rigidbody>().mass = 0.8f;
        cs = GameObject.Find("Camera").GetComponent<ChessScript>();
    }

    /// <summary>
    /// AIfireodds and AIturnstarted are reset before the guards, so even a rejected click restarts
    /// the AI firing odds.
    /// </summary>
    void Clicked() {
        AIfireodds = 20;
        AIturnstarted = Time.time;
        if (state != "inactive") return;
        if (cs.immediateturn != player) return;
        cs.Intercepted();
        state = "aim";
        cs.wannarotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }
    /// <summary>
    /// Accepts a heading within 9 degrees of a multiple of 45, with both bounds exclusive. For
    /// example, y = 50 misses every cardinal window but falls in 36..54, so it returns true with
    /// jumptype "diagonal". y = 100 matches no window.
    /// </summary>
    public bool GoodDirection()
    {
        float y = transform.rotation.eulerAngles.y;
        float f = 9;
        jumptype = "cardinal";
        if (y < f || y > 360 - f) return true;
        if (y > 90 - f && y < 90 + f) return true;
        if (y > 180 - f && y < 180 + f) return true;
        if (y > 270 - f && y < 270 + f) return true;

        jumptype = "diagonal";
        if (y > 45 - f && y < 45 + f) return true;
        if (y > 135 - f && y < 135 + f) return true;
        if (y > 225 - f && y < 225 + f) return true;
        if (y > 315 - f && y < 315 + f) return true;
        return false;

    }

    float AIrotvel;
    /// <summary>
    /// The king never changes this from the 20 set in Clicked, so the AI fires on about one aiming
    /// frame in twenty.
    /// </summary>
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
            if (!amAI) instructions.text = "Why does my wife get all the attention?";
            else instructions.text = "The AI is doing the king.";


            if (GoodDirection())
            {
                cs.CouldMove(true);
            }
            else
            {
                cs.CouldMove(false);
            }


            // Camera target sits 3 units above the king and 2.5 behind it along its facing.
            cs.wannaposition = transform.position + Vector3.up * 3 - transform.forward * 2.5f;
            

            if (!amAI)
            {
                float t = Input.GetAxis("Mouse X");
                float t2 = Input.GetAxis("Mouse Y");
                float scalar = 3;
                transform.Rotate(0, t * scalar, 0);
            }
            else
            {
                AIrotvel += Random.Range(-0.5f, 0.5f);
                transform.Rotate(0, AIrotvel, 0);
                // A speed above 20 degrees per frame is cut back to 10 with its sign kept, e.g.
                // 20.3 becomes 10.
                if (Mathf.Abs(AIrotvel) > 20) AIrotvel = AIrotvel / Mathf.Abs(AIrotvel) * 10;

            }



            cs.wannarotation = transform.rotation;
            // The camera takes the king's heading, pitched 20 degrees about the king's right axis.
            cs.wannarotation = Quaternion.AngleAxis(20, transform.right) * cs.wannarotation;

            // The AI abandons the move with chance 1/200 per frame.
            if ((!amAI && Input.GetKey(KeyCode.Escape)) || (amAI && Random.Range(0, 200) == 0))
            {
                state = "inactive";
                cs.SendMessage("CancelMove");
                return;
            }


            // The AI fires with chance 1/AIfireodds each frame. With AIfireodds == 1 it fires at
            // once.
            if ((!amAI && Input.GetKeyUp(KeyCode.Space)) || (amAI && (Random.Range(0, AIfireodds) == 0 || AIfireodds == 1)))
            {
                
                // Rechecked at fire time, which also refreshes jumptype for the force choice
                // below.
                if (GoodDirection())
                {
                    bool nocharge = false;

                    if (amAI)
                    {
                        LayerMask mask;
                        if (player == 1) mask = (1 << LayerMask.NameToLayer("White"));
                        else mask = (1 << LayerMask.NameToLayer("Black"));
                        RaycastHit hit;
                        // The AI skips firing when one of its own pieces lies within 5 units
                        // ahead. State stays "aim", so it tries again on later frames.
                        bool shorthit = Physics.SphereCast(transform.position, 1.5f, transform.forward, out hit, 5, mask) || Physics.Raycast(transform.position, transform.forward, out hit, 5, mask);
                        if (shorthit) nocharge = true;
                    }
                    if (!nocharge)
                    {
                        GetComponent<Rigidbody>().velocity = Vector3.zero;
                        transform.position = transform.position + Vector3.up * 0.1f;
                        // 270 / (power + 1) is integer division: power 0 gives 270, 1 gives 135, 2
                        // gives 90, so each power level shortens the forward push.
                        if (jumptype == "cardinal") GetComponent<Rigidbody>().AddForce(transform.forward * (270 / (power + 1)) + Vector3.up * 205); //cardinal jump
                        if (jumptype == "diagonal") GetComponent<Rigidbody>().AddForce(transform.forward * (350 / (power + 1)) + Vector3.up * 255); //diagonal jump
                        cs.SendMessage("NextTurn");
                        state = "jumping";
                        // Cleared so the stop test waits for a physics step to apply the force.
                        stepped = false;
                    }
                }
            }

        }
        else if (state == "jumping")
        {

            // A speed under 0.2 counts as landed.
            if (stepped && GetComponent<Rigidbody>().velocity.magnitude < 0.2f)
            {
                cs.IHaveStopped(this);
                state = "inactive";
            }
        }

    }


    /// <summary>
    /// Knocks the struck piece away. It zeroes that piece's velocity, lifts it 0.2, then pushes it
    /// along the flattened offset times 500 plus 300 upward. For a piece 2 units along x, the force
    /// is (1000, 300, 0). The king keeps two thirds of its own speed.
    /// </summary>
    public override void InformHit(Collider c)
    {
        int otherplayer = c.transform.GetComponent<Piece>().player;

        bool hitenemy = true;

        Vector3 vec = (c.transform.position - transform.position);
        float dot = Vector3.Dot(vec, transform.forward);
        vec = new Vector3(vec.x, 0, vec.z);
        c.GetComponent<Rigidbody>().velocity = Vector3.zero;
        c.transform.position = c.transform.position + Vector3.up * 0.2f;
        c.GetComponent<Rigidbody>().AddForce(vec * 500 * 1 + Vector3.up * 300 * 1);
        GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity / 1.5f;
    }
}
