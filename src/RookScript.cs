/*
 * Runs a rook-style piece through the same inactive, aim and jumping states. Clicked starts aiming
 * on this player's turn, and Update turns the piece and launches a jump on a space release or an
 * AI roll. FixedUpdate thrusts the piece along its heading until the distance budget in jumpleft
 * is spent, and StopJump hands control back to ChessScript. Valid headings are the four axis
 * directions only, thrust and the spin given to hit enemies grow with power, and any hit on an own
 * piece ends the jump. After 0.6 s of AI aiming, a release is attempted every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class RookScript : Piece {

    /// <summary>
    /// A press held this many seconds or longer skips the jump on release.
    /// </summary>
    private const float jumppresscanceltime = 4f;

    GameObject crosshair;
    ChessScript cs;

    Vector3 jumpprevposition;
    float jumplength;
    float jumpleft;
    float jumpstarttime;
    
    Quaternion origrot;
    Vector3 vec;

    bool jumppressed;
    float jumppressstarttime;

    bool walkdir, eatdir;
    
    bool nevermoved;

    Vector3 origchpos;
    float AIrotvel;
    /// <summary>
    /// AIfireodds restarts at 15 on each Clicked, and AIturnstarted records that moment so Update
    /// can force releases later.
    /// </summary>
    int AIfireodds;
    float AIturnstarted;

    public override void Awake() {
        base.Awake();
        crosshair = transform.Find("CrossHair").gameObject;
        origchpos = crosshair.transform.localPosition;
        nevermoved = true;
        state = "inactive";
        // The center of mass is lowered by 1 and the mass fixed at 0.7, which shapes the tipping
        // and the knockback this piece takes.
        GetComponent<Rigidbody>().centerOfMass += new Vector3(0f, -1f, 0f);
        GetComponent<Rigidbody>().mass = 0.7f;
        cs = GameObject.Find("Camera").GetComponent<ChessScript>();
    }

    /// <summary>
    /// Only an inactive piece whose player matches cs.immediateturn enters "aim", after the AI
    /// fields are reset.
    /// </summary>
    void Clicked() {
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
    /// Accepts only headings within 5° of 0, 90, 180 or 270, whatever the power. For example, 93
    /// passes, while 96 and 45 fail.
    /// </summary>
    public bool GoodDirection() {
        float a = transform.rotation.eulerAngles.y;
        float b = 5f;
        if (a < b || a > 360f-b) return true;
        if (a > 90f - b && a < 90f + b) return true;
        if (a > 180f - b && a < 180f + b) return true;
        if (a > 270f - b && a < 270f + b) return true;
        return false;
    }

    float JumpLengthFromTime() {
        return (Time.time - jumppressstarttime) * 10f;
    }

    public override void InformHit(Collider c) {
        int otherplayer = c.transform.GetComponent<Piece>().player; 
        if (otherplayer != player) {
            Vector3 v = (c.transform.position - transform.position);
            // Removing the component along transform.right leaves only the forward and vertical
            // part of the offset. After normalizing and flattening, the enemy is pushed along the
            // rook's line of travel, with a horizontal length of at most 1 whatever the distance.
            float pr = Vector3.Dot(v, transform.right);
            v = (v - transform.right * pr).normalized;
            v = new Vector3(v.x, 0f, v.z);

            

            c.GetComponent<Rigidbody>().velocity = Vector3.zero;
            c.transform.position += Vector3.up * 0.2f;
            c.GetComponent<Rigidbody>().AddForce(v * 900f * 1f + Vector3.up * 300f * 1f);
            // The hit piece gets a random orientation and a spin of up to 30 × (power + 1) per
            // axis: ±30 at power 0, ±90 at power 2.
            c.GetComponent<Rigidbody>().rotation = Quaternion.Euler(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180));
            float spin = 30 * (power + 1);
            c.GetComponent<Rigidbody>().angularVelocity = new Vector3(Random.Range(-spin, spin), Random.Range(-spin, spin), Random.Range(-spin, spin));
            
            // The divisor is 3 − min(power, 2), so power 0 cuts the rook's speed to a third, power
            // 1 to a half, and power 2 or more leaves it unchanged.
            GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity / (3 - Mathf.Min(power, 2));

            // Only at power 0 does an enemy hit end the jump; otherwise the rook flies on at the
            // reduced speed.
            if (power == 0) StopJump();

        } else {
            //FRIEND! This is the case that whatever was shot is from the same player.

            Vector3 v = (c.transform.position - transform.position);
            float pr = Vector3.Dot(v, transform.forward);

            v = new Vector3(v.x, 0f, v.z);

            c.GetComponent<Rigidbody>().velocity = Vector3.zero;
            c.transform.position += Vector3.up * 0.2f;
            // At every power, the rook is thrown back from the friendly piece and strongly upward,
            // slowed to a third, and stopped.
            GetComponent<Rigidbody>().AddForce(-v * 600f * 1f + Vector3.up * 1200f * 1f);
            GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity / 3f;
            StopJump();
        }
    }

    public void FixedUpdate() {
        if (state == "jumping") {
            float justwent = (transform.position - jumpprevposition).magnitude;
            jumpprevposition = transform.position;
            jumpleft -= justwent;
            if (jumpleft <= 0f) {
                StopJump();
            } else {
                // Thrust is 20 × (power × 2 + 1), which gives 20 at power 0, 60 at power 1 and 100
                // at power 2. It is applied only while speed is under 2.
                if (GetComponent<Rigidbody>().velocity.magnitude < 2f) GetComponent<Rigidbody>().AddForce(transform.forward * 20f * (power*2+1) + Vector3.up * 5f);
            }
        }
    }

    public override void Update() {

        base.Update();
        
        if (cs.state == "checkmate") return;
        
        // The crosshair follows whenever jumppressed is set, without checking that space is still
        // held.
        if (jumppressed && !amAI) {
            Vector3 vv = new Vector3(transform.forward.x, 0f, transform.forward.z);
            Vector3 vpos = new Vector3(transform.position.x, 0f, transform.position.z);
            crosshair.transform.position = vpos + vv * JumpLengthFromTime() + new Vector3(0f, 0.53f, 0f);
        }



        if (state == "aim") {
            // After 0.6 s of AI aiming, AIfireodds drops to 1, so the next aim frame always
            // attempts a release.
            if (amAI && Time.time - AIturnstarted > 0.6f) AIfireodds = 1;
            string visme = "ጔ⌭⌹ ۩۽߶৺௵༕࿌ቔ᧟᧱ዥ⅌▲▲▼▼◀▶◀▶BA ";
            visme += "↊ጇ↢↯⇭ጔ⌭⌹⍣ኹ⍾ዬ⏣";
            if (!amAI) instructions.text = visme; 
            else instructions.text = "ጔ⌭⌹ ۩۽߶"+"↊ጇ↢↯⇭ጔ⌭⌹⍣ኹ⍾ዬ⏣";
            if (GoodDirection()) {
                cs.CouldMove(true);
            } else {
                cs.CouldMove(false);
            }
            // The camera target sits 3 units above and 2.5 behind the piece, tilted 20° about its
            // right axis below.
            cs.wannaposition = transform.position + Vector3.up * 3f - transform.forward * 2.5f;

            if (!amAI) {
                float mx = Input.GetAxis("Mouse X");
                float my = Input.GetAxis("Mouse Y");
                float ms = 3f;
                transform.Rotate(0f, mx * ms, 0f);
            } else {
                AIrotvel += Random.Range(-0.5f, 0.5f);
                transform.Rotate(0f, AIrotvel, 0f);
                // Once the AI turning speed passes 10 degrees per frame, it is set back to 10 with
                // the same sign.
                if (Mathf.Abs(AIrotvel) > 10f) AIrotvel = AIrotvel / Mathf.Abs(AIrotvel) * 10f;
            }
            cs.wannarotation = transform.rotation;
            cs.wannarotation = Quaternion.AngleAxis(20f, transform.right) * cs.wannarotation;
            // Escape cancels a human turn; the AI gives up with a 1-in-200 chance per aim frame.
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
                // A human release after 4 s or off an axis heading leaves the piece aiming.
                if ((amAI || Time.time - jumppressstarttime < jumppresscanceltime) && GoodDirection()) { // make a jump

                    bool couldnt = false;

                    if (!amAI) {
                        // Both values come from the press time at release; 2.5 s, for example,
                        // gives 25 units.
                        jumplength = JumpLengthFromTime();
                        jumpleft = JumpLengthFromTime();
                    } else {
                        // The integer overload yields a whole length from 0 to 31.
                        float asklength = Random.Range(0, 32);
                        LayerMask mask = 1 << LayerMask.NameToLayer("Default");
                        RaycastHit hit;
                        // The jump is kept only if an upward ray starting 4 units below the
                        // landing point finds something on the Default layer within 8 units.
                        bool boardhit = Physics.Raycast(transform.position + transform.forward * asklength + Vector3.down * 4f, Vector3.up,
                            out hit,
                            8f, mask);
                        if (!boardhit) couldnt = true;
                        jumplength = asklength;
                        jumpleft = asklength;

                        LayerMask ownmask;
                        if (player == 1) ownmask = 1 << LayerMask.NameToLayer("White");
                        else ownmask = 1 << LayerMask.NameToLayer("Black");


                        // Any own piece within 4 units ahead, found by the 1.5-radius sphere or
                        // the ray, blocks this release.
                        bool ownhit = Physics.SphereCast(transform.position, 1.5f, transform.forward, out hit, 4f, ownmask)
                                  || Physics.Raycast(transform.position, transform.forward, out hit, 4f, ownmask);
                        if (ownhit) couldnt = true;
                    }
                    // A blocked AI release keeps the piece aiming; once AIfireodds is 1, the AI
                    // retries on the very next frame.
                    if (!couldnt) {

                        GetComponent<Rigidbody>().velocity = Vector3.zero;
                        transform.position += Vector3.up * 0.1f;

                        // NextTurn goes out at launch, while the rook is still moving.
                        cs.SendMessage("NextTurn");
                        state = "jumping";
                        GetComponent<Collider>().material = Resources.Load<PhysicMaterial>("SlideMaterial");
                        // The previous position is reset so that the first FixedUpdate measures
                        // from the lifted launch point.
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
    /// Called when jumpleft runs out or from InformHit, it puts back FrictionMaterial in place of
    /// the SlideMaterial used in flight.
    /// </summary>
    void StopJump() {
        state = "inactive";
        cs.IHaveStopped(this);
        GetComponent<Collider>().material = Resources.Load<PhysicMaterial>("FrictionMaterial");
    }
}
