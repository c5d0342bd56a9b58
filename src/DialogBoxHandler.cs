using UnityEngine;

/// <summary>
/// Shows and hides the inquiry box and the inquiry-result box of the Product page.
/// </summary>
public class DialogBoxHandler : MonoBehaviour {
    public GameObject mInquireBox;
    public GameObject mInquireSuccessBox;

    public void DisplayInquireBox()
    {
        mInquireBox.SetActive(true);
    }

    public void CloseInquireBox()
    {
        mInquireBox.SetActive(false);
    }

    public void DisplayInquireSuccessBox()
    {
        mInquireSuccessBox.SetActive(true);
    }

    public void CloseInquireSuccessBox()
    {
        mInquireSuccessBox.SetActive(false);
    }
}
