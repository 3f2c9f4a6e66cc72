using UnityEngine;

/// <summary>
/// Spins one degree around the vertical axis every physics tick.
/// </summary>
public class DancerScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
         transform.Rotate(Vector3.up, 1);
    }
}
