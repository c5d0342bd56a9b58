/*
 * Shows an update message when EventManager raises OnIncompatibleVersionFound, and subscribes only
 * while enabled. It hides the message when the user either opens the platform's store page or
 * closes the window.
 */
using UnityEngine;

public class LRUpdateNotification : MonoBehaviour 
{
	public GameObject mUpdateMessage;

	void OnEnable()
	{
		EventManager.OnIncompatibleVersionFound += ShowUpdateNotification;
	}
	void OnDisable()
	{
		EventManager.OnIncompatibleVersionFound -= ShowUpdateNotification;
	}
	void ShowUpdateNotification()
	{
		mUpdateMessage.SetActive (true);
	}

	public void UpdateApp()
	{
		// On platforms other than Android and iPhone, no page opens, but the message still closes.
		if (Application.platform == RuntimePlatform.Android) 
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("http://www.apple.com/itunes/");
		}
		mUpdateMessage.SetActive (false);
	}
	public void CloseWindow()
	{
		mUpdateMessage.SetActive (false);
	}
}
