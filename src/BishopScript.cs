/*
 * Drives one bishop through an aim-then-jump move. Clicked moves state from inactive to aim, and
 * Update steers the piece and camera while aiming and launches it. FixedUpdate then pushes it
 * forward until the distance travelled uses up the chosen length, and StopJump returns it to
 * inactive and reports the landing to ChessScript. A human aims with the mouse and sets the length
 * by how long space is held. The AI turns randomly and fires on a random roll, after a raycast
 * checks there is something below the landing point. The shared ChessScript gets camera targets
 * through wannaposition and wannarotation, and the turn change through NextTurn.
 */
using UnityEngine;

public class BishopScript : Piece
{
    /// <summary>
    /// A human press held this many seconds or longer is discarded instead of launching the piece.
    /// </summary>
    const float jumppresscanceltime = 4f;
    GameObject crosshair;
    ChessScript cs;
    float jumplength;
    float jumpstarttime;
    /// <summary>
    /// Remaining distance of the current jump; FixedUpdate subtracts each physics step's movement
    /// and ends the jump at zero or below.
    /// </summary>
    float jumpleft;
    Vector3 jumpprevposition;
    Quaternion origrot;
    Vector3 vec;
    bool jumppressed;
    float jumppressstarttime;
    bool walkdir;
    bool eatdir;
    bool nevermoved;
    Vector3 origchpos;
    float AIrotvel;
    /// <summary>
    /// Upper bound for the AI fire roll in Update, giving a 1 in AIfireodds chance per frame; set
    /// to 15 on click and lowered to 5 after 0.6 s of aiming.
    /// </summary>
    int AIfireodds;
    float AIturnstarted;
    public override void Awake() {
        base.Awake();
        crosshair = transform.Find("CrossHair").gameObject;
        origchpos = crosshair.transform.localPosition;
        nevermoved = true;
        state = "inactive";
        // Moving the center of mass down one unit makes the piece harder to tip over when it is
        // pushed.
        GetComponent<Rigidbody>().centerOfMass += new Vector3(0,-1,0);
        GetComponent<Rigidbody>().mass = 0.6f;
        // Needs a scene object named Camera that carries ChessScript.
        cs = GameObject.Find("Camera").GetComponent<ChessScript>();
    }

    /// <summary>
    /// Reached through SendMessage from ChessScript for both mouse clicks and AI picks; AIfireodds
    /// and the AI timer reset even when the click is rejected.
    /// </summary>
    void Clicked() {
        AIfireodds = 15;
        AIturnstarted = Time.time;
        // Only an idle bishop whose owner matches immediateturn can enter aim, so a second click
        // while aiming or jumping does nothing.
        if (state != "inactive") return;
        if (cs.immediateturn != player) return;
        jumppressed = false;
        // Intercepted moves ChessScript out of moving, which stops its click handling and free
        // camera keys while this piece aims.
        cs.Intercepted();
        state = "aim";
        cs.wannarotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// True when the yaw is within 5 degrees of a diagonal (45, 135, 225 or 315); for example, 48
    /// passes and 52 fails, and the bounds are open, so exactly 40 or 50 fails.
    /// </summary>
    public bool GoodDirection() {
        float a = transform.rotation.eulerAngles.y;
        float b = 5;
        if (a > 45-b && a < 45+b) return true;
        else if (a > 135-b && a < 135+b) return true;
        else if (a > 225-b && a < 225+b) return true;
        else if (a > 315-b && a < 315+b) return true;
        return false;
    }

    /// <summary>
    /// Length grows by 10 units per second of holding space; a 1.5 s hold gives 15 units, just
    /// under four 4-unit squares.
    /// </summary>
    float JumpLengthFromTime() {
        return (Time.time - jumppressstarttime)*10f;
    }

    /// <summary>
    /// Called by InformParentAboutCollision during a jump: it knocks the touched piece away and
    /// upward, cuts the bishop's speed to a third and ends the jump.
    /// </summary>
    public override void InformHit(Collider c) {
        int otherplayer = c.transform.GetComponent<Piece>().player; 
        if (otherplayer != player ||true) {
            Vector3 vec = c.transform.position - transform.position;
            float dot = Vector3.Dot(vec, transform.forward);
            // Taking off 40 percent of the forward component tilts the push toward the side; the
            // vector is flattened afterwards, so only the separate upward force lifts the target.
            vec = (vec - transform.forward*dot*0.4f).normalized;
            vec = new Vector3(vec.x,0,vec.z);
            c.GetComponent<Rigidbody>().velocity = Vector3.zero;
            c.transform.position += Vector3.up*0.2f;
            c.GetComponent<Rigidbody>().AddForce(vec*400f*1 + Vector3.up*300f*1);
            GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity/3;
            StopJump();
        }

        

    }

    public void FixedUpdate() {
        if (state == "jumping") {
            // A step that moves 2 units or more is not counted, so a teleport such as the power
            // shuffle in Update does not use up the jump.
            float d = (transform.position - jumpprevposition).magnitude;
            jumpprevposition = transform.position;
            if (d < 2) jumpleft -= d;
            if (jumpleft <= 0) {
                StopJump();
            } else {
                // Force is added only while speed is under 3, which holds the slide near that
                // speed instead of accelerating it.
                if (GetComponent<Rigidbody>().velocity.magnitude < 3)
                    GetComponent<Rigidbody>().AddForce(transform.forward*20+Vector3.up*5);
            }
        }
    }

    public override void Update() {
        base.Update();
        if (cs.state == "checkmate") return;
        // Each power point spends one frame teleporting the piece to height 2 at whole-number x
        // and z from -16 to 15, so the piece ends where the last such frame put it.
        if (power > 0) {
            power--;
            transform.position = new Vector3(Random.Range(-16,16), 2f, Random.Range(-16,16));
        }
        
         // The crosshair previews the landing point: JumpLengthFromTime units ahead along the
         // flattened facing on the floor plane, raised 0.53.
         if (jumppressed && !amAI) {
        vec = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
        Vector3 pos = new Vector3(this.transform.position.x, 0, this.transform.position.z);
        crosshair.transform.position = pos + vec * JumpLengthFromTime() + new Vector3(0,0.53f,0);
        }
        
    
             if (state == "aim") {
                // After 0.6 s of aiming, the AI's chance to fire rises from 1 in 15 to 1 in 5 per
                // frame.
                if (amAI && (Time.time - AIturnstarted > 0.6f)) {
                    AIfireodds = 5;
                }
            if (amAI == false) instructions.text = "Aim me diagonally with your mouse, and hold space to tell me where I should go. \n A very long press cancels the move. \n For the Queen!";
                else instructions.text = "The AI is thinking of moving this \"bishop\".";

                if (GoodDirection())  {
                    cs.CouldMove(true);
                } else {
                    cs.CouldMove(false);
                }
                // The camera sits 3 up and 2.5 behind the piece and is pitched down 20 degrees
                // about the piece's right axis.
                cs.wannaposition = transform.position + Vector3.up*3 - transform.forward*2.5f;
                if (amAI == false) {
                    float mouseX = Input.GetAxis("Mouse X");
                    float mouseY = Input.GetAxis("Mouse Y");
                    float magn = 3;
                    transform.Rotate(0 , mouseX * magn, 0);
                } else {
                    // The AI turn speed random-walks by up to 0.5 degrees per frame and is then
                    // clamped to plus or minus 15.
                    AIrotvel += Random.Range(-0.5f, 0.5f);
                    transform.Rotate( 0, AIrotvel, 0);
                    if (Mathf.Abs(AIrotvel) > 15) AIrotvel = (AIrotvel/Mathf.Abs(AIrotvel))*15;
                }
                cs.wannarotation = transform.rotation;
                cs.wannarotation = Quaternion.AngleAxis(20,transform.right)*cs.wannarotation;

                // Escape, or a 1 in 200 roll for the AI, abandons aiming; CancelMove puts
                // ChessScript back in moving and restores the side's camera.
                if (((amAI == false && Input.GetKey(KeyCode.Escape)) || (amAI == true && Random.Range(0, 200) == 0))) {
                    state = "inactive";
                    cs.SendMessage("CancelMove");
                    jumppressed = false;
                    crosshair.GetComponent<SpriteRenderer>().enabled = false;
                    return;
                }

                if ((amAI == false && Input.GetKeyDown(KeyCode.Space))) {
                    jumppressed = true;
                    jumppressstarttime = Time.time;
                    crosshair.GetComponent<SpriteRenderer>().enabled = true;
                }


                // Releasing space, or winning the AI roll, attempts a launch; it goes ahead only
                // if the facing passes GoodDirection and a human press was shorter than the cancel
                // time.
                if ((amAI == false && Input.GetKeyUp(KeyCode.Space)) || (amAI == true && Random.Range(0, AIfireodds) == 0)) {
                    if (((amAI == false && Time.time - jumppressstarttime < jumppresscanceltime) || amAI) && GoodDirection()) {
                        bool fell = false;
                        if (amAI == false) {
                            jumplength = JumpLengthFromTime();
                            jumpleft = JumpLengthFromTime();
                        } else {
                            // The AI picks a whole length from 0 to 31 and casts a ray 8 units
                            // upward from 4 below that point; with no Default-layer hit, the move
                            // is skipped and aiming continues.
                            float asklength = Random.Range(0, 32);
                            var mask = 1 << LayerMask.NameToLayer("Default");
                            
                            RaycastHit hit;
                            bool boardhit = Physics.Raycast(transform.position+asklength*transform.forward+Vector3.down*4, Vector3.up, out hit, 8, mask);
                            if (!boardhit) fell = true;
                            
                            jumplength = asklength;
                            jumpleft = asklength;
                        }
                        if (!fell) {
                        // Zeroing velocity and nudging the piece up starts the jump from rest;
                        // NextTurn begins the wait phase, and SlideMaterial stays on until
                        // StopJump restores FrictionMaterial.
                        GetComponent<Rigidbody>().velocity = Vector3.zero;
                        transform.position += Vector3.up*0.1f;
                        cs.SendMessage("NextTurn");
                        state = "jumping";
                        GetComponent<Collider>().material = Resources.Load<PhysicMaterial>("SlideMaterial");
                        jumpprevposition = transform.position;
                        jumpstarttime = Time.time;
                        crosshair.GetComponent<SpriteRenderer>().enabled = false;
                        crosshair.transform.localPosition = origchpos;
                        }
                    } else {
                        // A rejected release clears the press, so the next space press starts
                        // timing again.
                        jumppressed = false;
                        crosshair.GetComponent<SpriteRenderer>().enabled = false;
                    }
                    
                }
             }
        
    }
    /// <summary>
    /// Ends a jump from FixedUpdate or InformHit; IHaveStopped then queues the spoken square the
    /// bishop rests on.
    /// </summary>
    void StopJump() {
                state = "inactive";
                cs.IHaveStopped(this);
                GetComponent<Collider>().material = Resources.Load<PhysicMaterial>("FrictionMaterial");
                
    }
}
