/*
 * Spins in place and, on touching a piece or a direct child of one, grants one power and destroys
 * itself.
 */
using UnityEngine;

public class PowerUpScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        transform.Rotate(Vector3.up, 1);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Piece>() != null)
        {

            other.GetComponent<Piece>().PowerUp();
                Destroy(gameObject);
        }
        // When both the collider and its parent carry a Piece, both receive PowerUp.
        if (other.transform.parent != null && other.transform.parent.GetComponent<Piece>() != null)
        {

            other.transform.parent.GetComponent<Piece>().PowerUp();
            Destroy(gameObject);
        }
    }
}
