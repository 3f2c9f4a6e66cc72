/*
 * Forwards trigger contacts with other pieces to the parent's InformHit, only while the parent is
 * jumping.
 */
using UnityEngine;

public class InformParentAboutCollision : MonoBehaviour
{
    void OnTriggerEnter(Collider collider) {
        if (transform.parent.GetComponent<Piece>().state != "jumping") return;
        if (collider.transform.GetComponent<Piece>() == null) return;
        transform.parent.GetComponent<Piece>().InformHit(collider);
    }
}
