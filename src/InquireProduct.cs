/*
 * Drives the product inquiry dialog. PrepareInquireRequest opens it with the saved phone number
 * and the message field's current text. The two Set callbacks keep mTelephoneNumber and mMessage
 * in step with the inputs. SendInquireRequest validates both before sending: a valid request
 * starts SendNotification and saves the phone number. Either way, the outcome is shown by closing
 * the inquiry box and opening the success box with a status text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

public class InquireProduct : MonoBehaviour {
    public GameObject mInquireProduct;
    public GameObject mSuccessMessage;
    public GameObject mPhoneNumberComponent;
    public GameObject mMessageComponent;
    public GameObject mSuccessMessageTextComponent;
    public GameObject mScreenManager;

    private string mTelephoneNumber;
    private string mMessage;
    

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PrepareInquireRequest()
    {
        mScreenManager.GetComponent<DialogBoxHandler>().DisplayInquireBox();

        string savedPhone = string.Empty;

       
        if (PlayerPrefs.GetString(LRCommon.LR_PREF_PHONE_NO) != null)
        {
            savedPhone = PlayerPrefs.GetString(LRCommon.LR_PREF_PHONE_NO);
        }
        

        mPhoneNumberComponent.GetComponent<InputField>().text = savedPhone;
        // The input field and mTelephoneNumber get the same saved value, so sending without any
        // edits uses the stored number.
        mTelephoneNumber = savedPhone;
        //initialize message
        mMessage = mMessageComponent.GetComponent<Text>().text;
        
    }

    public void SendInquireRequest()
    {
        
        QRCodeScanner.mDebug.Log("telephone = "+mTelephoneNumber);
        if (mInquireProduct.GetComponent<ValidateInquireRequest>().IsValid(mTelephoneNumber, mMessage))
        {
            QRCodeScanner.mDebug.Log("valid");
            // The coroutine is only started here, so the phone number is saved right away, before
            // the server has replied.
            StartCoroutine(SendNotification());
            QRCodeScanner.mDebug.Log("validated");
            PlayerPrefs.SetString(LRCommon.LR_PREF_PHONE_NO, mTelephoneNumber);
            
        }
        else {
            mScreenManager.GetComponent<DialogBoxHandler>().CloseInquireBox();
            // Invalid input reuses the success box, with its text replaced by an error message.
            mSuccessMessageTextComponent.GetComponent<Text>().text = "Data you enterd are not valid. Please try again";
            mScreenManager.GetComponent<DialogBoxHandler>().DisplayInquireSuccessBox();
        }
        

    }

    /// <summary>
    /// Phone number and message are escaped, so a "/", "?" or "#" in them stays inside their path
    /// segment.
    /// </summary>
    public IEnumerator SendNotification(){

        // Every value goes into the path of a GET request, and the last two segments are fixed at
        // 0. For example, scene 12, phone 0771234567 and message "Hi there" give .../message/12/,
        // then the fixed label, then /0771234567/Hi%20there/0/0.
        string url
            = LRCommon.LR_SERVER_URL + "/message/"
            + LRCommon.LR_CURRENT_SCENE_ID + "/SybeTec Product Inquire/"
            + System.Uri.EscapeDataString(mTelephoneNumber) + "/"
            + System.Uri.EscapeDataString(mMessage) + "/"
            + "0" + "/"
            + "0";

        QRCodeScanner.mDebug.Log(url);
        WWW www = new WWW(url);
        yield return www;
        string message;
        // Only a null error counts as success; the response body is not read.
        if (www.error == null)
        {
            message = "Inquire is succesfully sent. A representator will contact you soon. Thank You for using SybeTec";
        }
        else {
            message = "Sorry! An error occured while inquiring process. Please try again";
        }


        mScreenManager.GetComponent<DialogBoxHandler>().CloseInquireBox();
        mSuccessMessageTextComponent.GetComponent<Text>().text = message;
        mScreenManager.GetComponent<DialogBoxHandler>().DisplayInquireSuccessBox();
        
    }

    //Number Change callback
    public void SetPhoneNumber(string number)
    {
        QRCodeScanner.mDebug.Log("phone number " + number);
        mTelephoneNumber = number;
   
    }

    //Message change callback
    public void SetMessage(string message)
    {
        mMessage = message;
    }

    public void CloseSuccessMessage()
    {
        mScreenManager.GetComponent<DialogBoxHandler>().CloseInquireSuccessBox();
    }
}
