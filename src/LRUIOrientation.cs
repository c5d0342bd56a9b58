/*
 * Checks the device orientation every frame and fires the animator's OnPortrait or OnLandscape
 * trigger once per change. mIsPortrait remembers the last state, so a trigger is not sent again
 * each frame.
 */
using UnityEngine;

public class LRUIOrientation : MonoBehaviour 
{
	LRDebug mDebug;
	Animator mAnimator;
	bool mIsPortrait;

	void Start () 
	{
		mAnimator = GetComponent<Animator> ();
		mIsPortrait = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Face-up, face-down and unknown orientations match neither branch and leave the state
		// unchanged.
		if (Input.deviceOrientation == DeviceOrientation.Portrait && mIsPortrait==false) 
		{
			mAnimator.SetTrigger("OnPortrait");
			mIsPortrait=true;
		}
		else if((Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) && mIsPortrait==true)
		{
			mAnimator.SetTrigger("OnLandscape");
			mIsPortrait=false;
		}
	}
}
