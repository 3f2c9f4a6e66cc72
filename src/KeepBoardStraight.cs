using UnityEngine;

public class KeepBoardStraight : MonoBehaviour
{
    private Quaternion OriginalOrientation;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Computes the inverse rotation but never applies it, so the board is left untouched.
    /// </summary>
    void FixedUpdate()
    {
        Vector3 q = Quaternion.Inverse(transform.rotation).eulerAngles;
    }
}
