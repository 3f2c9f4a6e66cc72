/*
 * Runs a queen-style piece through three states. Clicked moves an inactive piece into "aim" when
 * ChessScript says it is this player's turn. In "aim", Update turns the piece by mouse or by a
 * random AI drift and steers the camera, and a space release or an AI roll launches a jump.
 * FixedUpdate then thrusts the piece along its heading and subtracts the distance travelled from
 * jumpleft until StopJump returns it to "inactive" and reports to ChessScript. InformHit knocks
 * opposing pieces away and, at low power, bounces the queen off its own side; all of these methods
 * share the state string and the jump fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class QueenScript : Piece {

    /// <summary>
    /// A press held this many seconds or longer skips the jump on release. At JumpLengthFromTime's
    /// 10 units per second, this caps a human jump just under 40 units.
    /// </summary>
    private const float jumppresscanceltime = 4f;

    GameObject crosshair;
    ChessScript cs;

    Vector3 jumpprevposition;
    float jumplength;
    /// <summary>
    /// jumplength keeps the requested distance, while jumpleft counts down in FixedUpdate by the
    /// distance actually travelled and ends the jump at zero or below.
    /// </summary>
    float jumpleft;
    float jumpstarttime;
    
    Quaternion origrot;
    Vector3 vec;

    /// <summary>
    /// Set when space goes down during aiming, so Update starts dragging the crosshair along the
    /// aim line.
    /// </summary>
    bool jumppressed;
    float jumppressstarttime;

    bool walkdir, eatdir;

    bool nevermoved;

    /// <summary>
    /// Crosshair local position saved in Awake and restored at launch, after Update has moved the
    /// crosshair out along the heading.
    /// </summary>
    Vector3 origchpos;
    /// <summary>
    /// AI turning speed in degrees per frame, random-walked while aiming.
    /// </summary>
    float AIrotvel;

    int AIfireodds;
    float AIturnstarted;

    public override void Awake() {
        base.Awake();

        crosshair = transform.Find("CrossHair").gameObject;
        origchpos = crosshair.transform.localPosition;
        nevermoved = true;
        state = "inactive";
        // Lowering the center of mass by 1.5 and fixing the mass at 0.6 set how easily the piece
        // tips over and how far the forces in InformHit throw it.
        GetComponent<Rigidbody>().centerOfMass += new Vector3(0f, -1.5f, 0f);
        GetComponent<Rigidbody>().mass = 0.6f;
        cs = GameObject.Find("Camera").GetComponent<ChessScript>();

    }
    /// <summary>
    /// The AI fields are reset before the guards, so they reset even when the click is ignored.
    /// Only an inactive piece whose player matches cs.immediateturn enters "aim", and the camera
    /// starts from the piece's yaw with no tilt.
    /// </summary>
    void Clicked() {
        // AIfireodds is the AI's release odds: each aim frame fires with chance 1/AIfireodds, so 15
        // gives roughly one release per 15 frames.
        AIfireodds = 15;
        AIturnstarted = Time.time;
        if (state != "inactive") return;
        if (cs.immediateturn != player) return;
        jumppressed = false;
        cs.Intercepted();
        state = "aim";
        cs.wannarotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, 0f);
    }

    /// <summary>
    /// Accepts headings within b degrees of any multiple of 45, where b = 5 × (power + 1). For
    /// example, yaw 50 fails at power 0, because b is 5 and the bounds are strict, but passes at
    /// power 1, where b is 10.
    /// </summary>
    public bool GoodDirection() {
        // Above power 2, every heading passes.
        if (power > 2) return true;
        float a = transform.rotation.eulerAngles.y;
        float b = 5f * (power+1);
        if (a > 45f-b && a < 45f + b) return true;
        if (a > 135f - b && a < 135f + b) return true;
        if (a > 225f - b && a < 225f + b) return true;
        if (a > 315f - b && a < 315f + b) return true;
        // Zero needs its own test because eulerAngles.y wraps into 0 to 360, so at b 5 both 358
        // and 2 pass.
        if (a < b || a > 360f - b) return true;
        if (a > 90f - b && a < 90f + b) return true;
        if (a > 180f - b && a < 180f + b) return true;
        if (a > 270f - b && a < 270f + b) return true;
        return false;
    }

    /// <summary>
    /// Length grows 10 units per second since space went down; a 1.5 s press gives 15.
    /// </summary>
    float JumpLengthFromTime() {
        return (Time.time - jumppressstarttime) * 10f;
    }

    public override void InformHit(Collider c) {
        int otherplayer = c.transform.GetComponent<Piece>().player; 
        if (otherplayer != player) {
            // The offset is flattened but not normalized, so the push on the hit piece grows with
            // the distance between centers.
            Vector3 v = (c.transform.position - transform.position);

            float pr = Vector3.Dot(v, transform.forward);

            v = new Vector3(v.x, 0f, v.z);

            // The hit piece's velocity is cleared and it is lifted 0.2 before the force, so the
            // push starts from rest just above the board.
            c.GetComponent<Rigidbody>().velocity = Vector3.zero;
            c.transform.position += Vector3.up * 0.2f;
            c.GetComponent<Rigidbody>().AddForce(v * 400f * 1f + Vector3.up * 300f * 1f);

            // At power 0, the first enemy hit ends the jump. At higher power, the queen recoils
            // with a random spin and the jump keeps running.
            if (power == 0) StopJump();
            else {
                GetComponent<Rigidbody>().AddForce(-v * 300f);

                Vector3 aa = new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f), Random.Range(-2f, 2f));
                GetComponent<Rigidbody>().angularVelocity += aa;

            }
        } else {
            // Own pieces only bounce the queen below power 2; from power 2 on, this branch does
            // nothing.
            if (power < 2) {
                Vector3 v = (c.transform.position - transform.position);
                float pr = Vector3.Dot(v, transform.forward);

                v = new Vector3(v.x, 0f, v.z);

                c.GetComponent<Rigidbody>().velocity = Vector3.zero;
                c.transform.position += Vector3.up * 0.2f;
                // Throws the queen back from the friendly piece and upward, then cuts its velocity
                // to a third before ending the jump.
                GetComponent<Rigidbody>().AddForce(-v * 1200f * 1f + Vector3.up * 600f * 1f);
                GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity / 3f;
                StopJump();
            }
        }
    }

    public void FixedUpdate() {
        if (state == "jumping") {
            // Distance is taken from the actual motion in each physics step, vertical movement
            // included, so bounces and climbs also use up jumpleft.
            float justwent = (transform.position - jumpprevposition).magnitude;
            jumpprevposition = transform.position;
            jumpleft -= justwent;
            if (jumpleft <= 0f) {
                StopJump();
            } else {
                // Thrust is added only while speed is under 6, which keeps the flight from
                // accelerating without limit.
                if (GetComponent<Rigidbody>().velocity.magnitude < 6f) GetComponent<Rigidbody>().AddForce(transform.forward * 20f + Vector3.up * 5f);
            }
        }
    }

    public override void Update() {
        base.Update();

        if (cs.state == "checkmate") return;

        // The crosshair follows only while a human keeps space held.
        if (jumppressed && Input.GetKey(KeyCode.Space) && !amAI) {
            Vector3 vv = new Vector3(transform.forward.x, 0f, transform.forward.z);
            Vector3 vpos = new Vector3(transform.position.x, 0f, transform.position.z);
            // Places the crosshair on the flattened heading at the current jump length. A 2 s
            // press, for example, puts it 20 units ahead at height 0.53.
            crosshair.transform.position = vpos + vv * JumpLengthFromTime() + new Vector3(0f, 0.53f, 0f);
        }
        
        if (state == "aim") {
            if (!amAI)instructions.text = "Aim me in any of the 8 directions with your mouse, and hold space to tell me where I should go."+
                                          " \n A very long press cancels the move. \n All hail ME!"; 
            else instructions.text = "The AI is doing the queen.";
            if (GoodDirection()) {
                cs.CouldMove(true);
            } else {
                cs.CouldMove(false);
            }
            // The camera target sits 4 units above and 2.5 behind the piece, and the rotation
            // below tilts the view 20° about the piece's right axis.
            cs.wannaposition = transform.position + Vector3.up * 4f - transform.forward * 2.5f;

            if (!amAI) {
                float mx = Input.GetAxis("Mouse X");
                float my = Input.GetAxis("Mouse Y");
                float ms = 3f;
                transform.Rotate(0f, mx * ms, 0f);
            } else {
                AIrotvel += Random.Range(-0.5f, 0.5f);
                transform.Rotate(0f, AIrotvel, 0f);
                // Once the turning speed passes 20 degrees per frame, it is reset to 10 with the
                // same sign.
                if (Mathf.Abs(AIrotvel) > 20f) AIrotvel = AIrotvel / Mathf.Abs(AIrotvel) * 10f;
            }

            cs.wannarotation = transform.rotation;
            cs.wannarotation = Quaternion.AngleAxis(20f, transform.right) * cs.wannarotation;

            // Escape cancels a human turn; the AI gives up with a 1-in-200 chance on each aim
            // frame.
            if ((!amAI && Input.GetKey(KeyCode.Escape)) || (amAI && Random.Range(0, 200) == 0)) {
                state = "inactive";
                cs.SendMessage("CancelMove");
                jumppressed = false;
                crosshair.GetComponent<SpriteRenderer>().enabled = false;
                return;
            }

            if (!amAI && Input.GetKeyDown(KeyCode.Space)) {
                jumppressed = true;
                jumppressstarttime = Time.time;
                crosshair.GetComponent<SpriteRenderer>().enabled = true;
            }
            
            if ((!amAI && Input.GetKeyUp(KeyCode.Space)) || (amAI && Random.Range(0, AIfireodds) == 0)) { // compare net pressure time to the const
                // A human release after 4 s or off a valid heading launches nothing and leaves the
                // piece aiming.
                if ((amAI || Time.time - jumppressstarttime < jumppresscanceltime) && GoodDirection()) { // make a jump
                    
                    bool couldnt = false;

                    if (!amAI) {
                        jumplength = JumpLengthFromTime();
                        jumpleft = JumpLengthFromTime();
                    } else {
                        // The integer overload is used here, so asklength is a whole number from 0
                        // to 31.
                        float asklength = Random.Range(0, 32);
                        LayerMask mask = 1 << LayerMask.NameToLayer("Default");
                        RaycastHit hit;
                        // The ray starts 4 units below the landing point and runs 8 units up
                        // against the Default layer, so the jump goes ahead only if something on
                        // that layer lies at the landing spot.
                        bool boardhit = Physics.Raycast(transform.position + transform.forward * asklength + Vector3.down * 4f, Vector3.up,
                            out hit,
                            8f, mask);
                        if (!boardhit) couldnt = true;
                        jumplength = asklength;
                        jumpleft = asklength;
                        
                        LayerMask ownmask;
                        // Player 1 tests against the White layer and the other player against
                        // Black, so ownmask is this side's own pieces.
                        if (player == 1) ownmask = 1 << LayerMask.NameToLayer("White");
                        else ownmask = 1 << LayerMask.NameToLayer("Black");


                        // A 1.5-radius sphere cast and a plain ray, each 4 units ahead, look for
                        // this side's own pieces; either hit blocks this release.
                        bool ownhit = Physics.SphereCast(transform.position, 1.5f, transform.forward, out hit, 4f, ownmask)
                                  || Physics.Raycast(transform.position, transform.forward, out hit, 4f, ownmask);
                        if (ownhit) couldnt = true;
                    }
                    // A blocked AI release keeps the piece in "aim" so a later frame can roll
                    // again.
                    if (!couldnt) {

                        // The piece starts from rest and is lifted 0.1 before the flight.
                        GetComponent<Rigidbody>().velocity = Vector3.zero;
                        transform.position += Vector3.up * 0.1f;

                        cs.SendMessage("NextTurn");
                        state = "jumping";
                        GetComponent<Collider>().material = Resources.Load<PhysicMaterial>("SlideMaterial");
                        // Resetting the previous position here makes the first FixedUpdate step
                        // measure from the launch point.
                        jumpprevposition = transform.position;
                        jumpstarttime = Time.time;
                        crosshair.GetComponent<SpriteRenderer>().enabled = false;
                        crosshair.transform.localPosition = origchpos;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reached from FixedUpdate when jumpleft runs out and from InformHit. It restores the
    /// FrictionMaterial that replaced SlideMaterial at launch.
    /// </summary>
    void StopJump() {
        state = "inactive";
        cs.IHaveStopped(this);
        GetComponent<Collider>().material = Resources.Load<PhysicMaterial>("FrictionMaterial");
    }
}
