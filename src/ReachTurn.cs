using UnityEngine;

/// <summary>
/// Promotes a piece that comes to rest with z strictly between player*12 and player*17, ordered low
/// to high. Player 1 gives 12..17; a negative player number gives the mirrored band.
/// </summary>
public class ReachTurn : MonoBehaviour {

    void Update() {
        float tempr = GetComponent<Piece>().player * 12;
        float tempr2 = GetComponent<Piece>().player * 17;
        if (tempr > tempr2) {
            float te = tempr;
            tempr = tempr2;
            tempr2 = te;
        }
        // The speed threshold means a piece only promotes once it has come to rest in the zone,
        // not while passing through it.
        if (transform.position.z > tempr && transform.position.z < tempr2 && GetComponent<Rigidbody>().velocity.magnitude < 0.1f) {
            string rp = GetComponent<Piece>().player == 1 ? "WhiteQueen" : "BlackQueen";
            GameObject thiss = Instantiate(Resources.Load<GameObject>("Pieces/" + rp));
            thiss.transform.position = transform.position;
            thiss.transform.rotation = transform.rotation;
            thiss.GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity;
            Camera.main.GetComponent<ChessScript>().PromotionClip(GetComponent<Piece>().player);
            Destroy(gameObject);
        }
    }
}
