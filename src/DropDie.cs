using UnityEngine;

public class DropDie : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Anything that falls below -10 counts as dead, and the announcer is told first.
        if (transform.position.y < -10) {
            GameObject.Find("Camera").GetComponent<ChessScript>().IHaveDied(GetComponent<Piece>());
            Destroy(gameObject);
        }
    }
}
