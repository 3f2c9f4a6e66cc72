/*
 * Runs one knight-style piece through the inactive, aim and jumping cycle. Legal headings are
 * eight narrow windows near the L-move angles. Each unit of power is spent at once to spawn a
 * duplicate pony above this one. The AI fires only when a downward-facing probe finds something on
 * the Default layer at L-move distance. A human fires on any frame while space is held.
 */
using UnityEngine;

public class PonyScript : Piece
{
    ChessScript cs;
    Quaternion origrot;
    Vector3 vec;
    public override void Awake()
    {
        base.Awake();
        state = "inactive";
        GetComponent<Rigidbody>().centerOfMass = GetComponent<Rigidbody>().centerOfMass + new Vector3(0, -1, 0);
        GetComponent<Rigidbody>().mass = 0.6f;
        cs = GameObject.Find("Camera").GetComponent<ChessScript>();

    }

    void Clicked()
    {
        AIfireodds = 20;
        AIturnstarted = Time.time;
        if (state != "inactive") return;
        if (cs.immediateturn != player) return;
        cs.Intercepted();
        state = "aim";
        cs.wannarotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// Windows are 30, 60, 120, 150, 210, 240, 300 and 330 degrees, each ±9 exclusive. An L move of
    /// 8 by 4 units sits near 26.6 and 63.4 degrees from an axis, inside 21..39 and 51..69.
    /// </summary>
    public bool GoodDirection()
    {
        float y = transform.rotation.eulerAngles.y;

        float f = 9;
        if (y > 30 - f && y < 30 + f) return true;
        if (y > 60 - f && y < 60 + f) return true;
        if (y > 120 - f && y < 120 + f) return true;
        if (y > 150 - f && y < 150 + f) return true;
        if (y > 210 - f && y < 210 + f) return true;
        if (y > 240 - f && y < 240 + f) return true;
        if (y > 300 - f && y < 300 + f) return true;
        if (y > 330 - f && y < 330 + f) return true;
        return false;

    }

    /// <summary>
    /// The copy is loaded by player colour, placed 3 units above, and given the same heading.
    /// </summary>
    public void CreateCopy()
    {
        string prefix = GetComponent<Piece>().player == 1 ? "WhitePony" : "BlackPony";
        GameObject go = Instantiate(Resources.Load<GameObject>("Pieces/" + prefix));
        go.transform.position = transform.position + Vector3.up * 3;
        go.transform.rotation = transform.rotation;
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
        // Spends one power per frame: power 2 yields two copies over two frames, so power never
        // accumulates dancers here.
        if (power > 0)
        {
            power--;
            CreateCopy();
        }
        if (state == "aim")
        {
            // After 2 seconds of aiming, the AI fires with chance 1/5 per frame.
            if (amAI && Time.time - AIturnstarted > 2) AIfireodds = 5;
            if (!amAI)
            {
                instructions.text = "Aim me with your mouse and make me jump by clicking space. Nnnneighhh!!";
            } else
            {
                instructions.text = "The AI is thinking about ponies.";
            }
               

            if (GoodDirection())
            {
                cs.CouldMove(true);
            }
            else
            {
                cs.CouldMove(false);
            }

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
                // True clamp to ±15 degrees per frame.
                if (Mathf.Abs(AIrotvel) > 15) AIrotvel = AIrotvel / Mathf.Abs(AIrotvel) * 15;
            }

            cs.wannarotation = transform.rotation;
            cs.wannarotation = Quaternion.AngleAxis(20, transform.right) * cs.wannarotation;

            if ((!amAI && Input.GetKey(KeyCode.Escape)) || (amAI && Random.Range(0, 200) == 0))
            {
                state = "inactive";
                cs.SendMessage("CancelMove");
                return;
            }

            if (AIfireodds == 1 && GoodDirection())
            {
                print(Random.Range(0, AIfireodds) == 0);
                print("yupsss");
            }
            // GetKey, not GetKeyUp, so a held space fires on the first frame the heading is legal.
            if ((!amAI && Input.GetKey(KeyCode.Space)) || (amAI && (Random.Range(0, AIfireodds) == 0)))
            {
                if (GoodDirection())
                {

                    bool nocharge = false;

                    if (amAI)
                    {
                        LayerMask mask = (1 << LayerMask.NameToLayer("Default"));
                        RaycastHit hit;
                        // 4√5 = √80, the length of an 8 by 4 unit L move on the 4-unit grid.
                        float reach = 4 * Mathf.Sqrt(5);
                        // Casts 8 units upward from 4 below the landing point, so it detects board
                        // geometry there. A miss means the jump would land off the board.
                        bool shorthit = Physics.Raycast(transform.position + transform.forward * reach + Vector3.down * 4, Vector3.up, out hit, 8, mask);
                        if (!shorthit) nocharge = true;
                    }
                    // Returning skips the rest of this frame; the AI stays aiming and retries.
                    if (nocharge) return;
                    GetComponent<Rigidbody>().velocity = Vector3.zero;
                    transform.position = transform.position + Vector3.up * 0.1f;
                    // Fixed force, not scaled by power, since power is spent on copies instead.
                    GetComponent<Rigidbody>().AddForce(transform.forward * 210 + Vector3.up * 355); //normal move
                    cs.SendMessage("NextTurn");
                    state = "jumping";
                    stepped = false;
                }
            }

        }
        else if (state == "jumping")
        {

            if (stepped && GetComponent<Rigidbody>().velocity.magnitude < 0.2f)
            {
                cs.IHaveStopped(this);
                state = "inactive";
            }
        }
    }
   

   

}
