using UnityEngine;

public class AppLoader : MonoBehaviour
{

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(LoadScene());    
    }

    // Update is called once per frame
    private void Update() { }

    System.Collections.IEnumerator LoadScene()
    {
        // Replaces the current scene, so this loader is destroyed once loading completes.
        yield return Application.LoadLevelAsync("QR-Reader");
    }
}
