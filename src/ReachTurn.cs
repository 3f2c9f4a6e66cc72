/*
 * Promotes a piece to its side's queen once it comes to rest inside a z band set by its player
 * number, passing its pose and velocity on to the new queen.
 */
using UnityEngine;

public class ReachTurn : MonoBehaviour {

    void Update() {
        // For a negative player number the products come out reversed (-1 gives -12 and -17), so
        // the swap keeps zlow below zhigh.
        float zlow = GetComponent<Piece>().player * 12;
        float zhigh = GetComponent<Piece>().player * 17;
        if (zlow > zhigh) {
            float swap = zlow;
            zlow = zhigh;
            zhigh = swap;
        }
        if (transform.position.z > zlow && transform.position.z < zhigh && GetComponent<Rigidbody>().velocity.magnitude < 0.1f) {
            string rp = GetComponent<Piece>().player == 1 ? "WhiteQueen" : "BlackQueen";
            GameObject queen = Instantiate(Resources.Load<GameObject>("Pieces/" + rp));
            queen.transform.position = transform.position;
            queen.transform.rotation = transform.rotation;
            queen.GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity;
            Camera.main.GetComponent<ChessScript>().PromotionClip(GetComponent<Piece>().player);
            Destroy(gameObject);
        }
    }
}
