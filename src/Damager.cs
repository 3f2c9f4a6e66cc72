/*
 * Pushes enemy pieces away when this child trigger touches them during its parent's jump, scaled
 * by damagemultiplier, and cuts the parent's speed to a third. lastgiven gives a 2 s cooldown, and
 * the parent must carry a Piece by Awake.
 */
using UnityEngine;

public class Damager : MonoBehaviour
{
    public int player;
    ChessScript cs;
    float lastgiven;
    public float damagemultiplier;
    void Awake()
    {
        // Starting far in the past lets the first hit through the cooldown.
        lastgiven = -10000;
         player = transform.parent.GetComponent<Piece>().player;
         cs = GameObject.Find("Camera").GetComponent<ChessScript>();
    }

       void OnTriggerEnter(Collider collider) {
           if (Time.time - lastgiven < 2f) return;
        if (transform.parent.GetComponent<Piece>().state != "jumping") return;
        if (collider.transform.GetComponent<Piece>() == null) return;
        int otherplayer = collider.transform.GetComponent<Piece>().player; 
        if (otherplayer != player) {
            Vector3 vec = (collider.transform.position - transform.position).normalized;
            vec = new Vector3(vec.x,0,vec.z);
            collider.GetComponent<Rigidbody>().velocity = Vector3.zero;
            collider.transform.position += Vector3.up*0.2f;
            collider.GetComponent<Rigidbody>().AddForce(vec*400f*damagemultiplier+Vector3.up*300f*damagemultiplier);
            transform.parent.GetComponent<Rigidbody>().velocity = transform.parent.GetComponent<Rigidbody>().velocity/3;

            lastgiven = Time.time;
        }

    }
}
