using UnityEngine;

public class OpenUrls : MonoBehaviour {
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OpenURL(string URL)
    {
        // The string is passed to the platform unchanged. The single string parameter lets a UI
        // event supply the address.
        Application.OpenURL(URL);
    }
}
