/*
 * Recolors the one shared material in mat, so every object using that material changes at once.
 */
using UnityEngine;

public class ChangeColor : MonoBehaviour {
	public Material mat;

	public void ChangeColorRed()
	{
		mat.color = new Color (0.8902f, 0.1255f, 0.1255f, 1.0f); // custom red
	}

	public void ChangeColorGreen()
	{
		mat.color = Color.green;
	}

	public void ChangeColorBlue()
	{
		mat.color = new Color (0.333f, 0.33f, 255f / 255f, 1.0f); // custom blue
	}

	public void ChangeColorOrange()
	{
		mat.color = new Color(242f/255f, 155f/255f, 25f/255f, 1.0f); // custom orange
	}
}
