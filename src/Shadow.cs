using UnityEngine;

public class Shadow : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Mode 3 is the Standard shader's Transparent mode; at runtime its blending, depth
        // writes, keyword and render queue are set here as well.
        Material material = GetComponent<Renderer>().material;
        material.SetFloat("_Mode", 3.0f);
        material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
        material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        material.SetInt("_ZWrite", 0);
        material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
        material.renderQueue = 3000;
	
	}
}
