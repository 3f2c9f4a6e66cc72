using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Survives scene loads so the isAI map chosen in the menu reaches ChessScript, which finds it by
/// the name AIWhois.
/// </summary>
public class AIWhoisScript : MonoBehaviour
{
    public Dictionary<int, bool> isAI;
    static AIWhoisScript dis = null;
    public void Awake()
    {
        if (dis != null && dis != this) {
            Destroy(gameObject); // We have had a previous component not get destroyed. ie: not dontdestroyonload
            return;
        }

        dis = this;
        DontDestroyOnLoad(gameObject);
        isAI = new Dictionary<int, bool>();
    }

}
