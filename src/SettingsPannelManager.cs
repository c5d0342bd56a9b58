/*
 * Sets up the settings panel. Start shows the saved viewer type and runs ValidateOnEnable, which
 * fills both phone fields from preferences and validates the value. ValidateandSavePhone saves a
 * number only when it is exactly 10 characters long and parses as an int. Otherwise it shows the
 * validation message.
 */
using UnityEngine;
using MaterialUI;
using UnityEngine.UI;
using System;

public class SettingsPannelManager : MonoBehaviour {
	private GameObject mScriptHolder;
	private SelectionBoxConfig mViewerTypeDropDown;
	public Text mViewerTypeOpeningText;

    public GameObject mTelephoneNumber;

    public GameObject mTelephoneDisplayText;

    private string mViwerTypeChange;

    public GameObject mPhoneValidationMsg;

	
	// Use this for initialization
	void Start () {
        mViewerTypeDropDown = new SelectionBoxConfig();
        mViewerTypeOpeningText.text = PlayerPrefs.GetString("Viewer Type", "Generic Cardboard (Default)");
        mScriptHolder = GameObject.Find("ScriptHolder");

        mPhoneValidationMsg.SetActive(false);

        ValidateOnEnable();
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SettingsMenuItemPressed(){

	}

	public enum mViewerTypeList{
		GenericCardboardDefault,
		VRONEZeiss,
		VRGogglesMerge,
		C1GlassGo4D,
		Cardboardv1Google
	}

    public void ValidateandSavePhone(string num)
    {
        int number;
        bool IsValidNo = int.TryParse(num, out number);
        // int.TryParse accepts a leading sign and fails above 2147483647. So "0771234567" passes,
        // "9999999999" fails, and "-123456789", which is 10 characters, passes.
        if (num.Length == 10 && IsValidNo)
        {
            PlayerPrefs.SetString(LRCommon.LR_PREF_PHONE_NO, num);
            mPhoneValidationMsg.SetActive(false);

        }
        else {
            mPhoneValidationMsg.SetActive(true);
        }
    }

    private void ValidateOnEnable()
    {
        // The default string is not all digits, so with no saved number the validation message is
        // shown.
        mTelephoneNumber.GetComponent<InputField>().text = PlayerPrefs.GetString(LRCommon.LR_PREF_PHONE_NO, "07xxxxxxxx");
        if (mTelephoneDisplayText.GetComponent<InputField>().text != mTelephoneNumber.GetComponent<InputField>().text)
        {
            mTelephoneDisplayText.GetComponent<InputField>().text = PlayerPrefs.GetString(LRCommon.LR_PREF_PHONE_NO, "07xxxxxxxx");
        }
        ValidateandSavePhone(mTelephoneNumber.GetComponent<InputField>().text);
    }
}
