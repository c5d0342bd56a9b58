/*
 * Recolors this object and its children. Accessing Renderer.material gives each renderer its own
 * material instance, so objects that share the original material are not affected.
 */
using UnityEngine;

public class ChangeColorBall : MonoBehaviour {
    public void ChangeColorRed()
    {
        // The default GetComponentsInChildren call includes this GameObject's own renderer but
        // skips inactive children, so those keep their old color.
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.material.color = Color.red;
        }
    }

    public void ChangeColorOrange()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.material.color = new Color(1.0f, 0.3921f, 0f, 1.0f);
        }
    }


    public void ChangeColorBlue()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.material.color = Color.blue;
        }
    }

    public void ChangeColorGreen()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.material.color = Color.green;
        }
    }

    public void ChangeColorYellow()
    {
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            r.material.color = Color.yellow;
        }
    }

}
