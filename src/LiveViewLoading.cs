/*
 * Shows download progress. While mBackground is active, each frame writes the shared
 * LR_DOWNLOAD_PROGRESS as a truncated whole percent: 0.456 gives 45%.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveViewLoading : MonoBehaviour {

    public GameObject mBackground;
    public GameObject mLoadingText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if (mBackground.activeSelf)
        {
            mLoadingText.GetComponent<Text>().text = (int)(LRCommon.LR_DOWNLOAD_PROGRESS * 100) + "%";
        }
	}

    public void StartLoading()
    {
        mBackground.SetActive(true);
    }

    public void LoadingCompleted()
    {
        mBackground.SetActive(false);
    }
}
