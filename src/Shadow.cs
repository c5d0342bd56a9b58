using UnityEngine;

public class Shadow : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Mode 3 is the Standard shader's Transparent mode; at runtime its blending, depth
        // writes, keyword and render queue are set here as well.
        GetComponent<Renderer>().material.SetFloat("_Mode", 3.0f);
        GetComponent<Renderer>().material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
        GetComponent<Renderer>().material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        GetComponent<Renderer>().material.SetInt("_ZWrite", 0);
        GetComponent<Renderer>().material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
        GetComponent<Renderer>().material.renderQueue = 3000;
	
	}
}
