/*
 * Forwards a message unchanged to Debug.Log through a component instance.
 */
using UnityEngine;

public class LRDebug : MonoBehaviour {

    public void Log(string message)
    {
        Debug.Log(message);
    }
}
