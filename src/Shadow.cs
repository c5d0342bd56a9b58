using UnityEngine;

public class Shadow : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Mode 3 puts the material into transparent blending.
        GetComponent<Renderer>().material.SetFloat("_Mode", 3.0f);
	
	}
}
