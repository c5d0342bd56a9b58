/*
 * Wraps the app's HTTP GET requests to its server as coroutines. The four scene lookups and
 * GetSceneXML share one pattern: request the url, with a fixed path added for the lookups, and
 * wait for the response. On an error they log it and raise the connection-error event without
 * calling the callback. On success the callback gets the response body as text. Callers such as
 * SceneLoader detect a failure because their captured result is still null. SendLocation and
 * SendPurchaseHit put the scene id and coordinates into the path and only log the outcome.
 */
using UnityEngine;
using System.Collections;
using System;

public class Communicator : MonoBehaviour {
	private LRDebug mDebug;
    private GameObject mScriptHolder;

	// Use this for initialization
	void Start () {
        mScriptHolder = GameObject.Find("ScriptHolder");
        mDebug = mScriptHolder.GetComponent<LRDebug>();
	}
	// Update is called once per frame
	void Update () {
	
	}


    public  IEnumerator  GetSceneName(string url, System.Action<string> callback)
    {
        WWW  request = new WWW(url + "/scenename");
		yield return request;
		// Both isDone and error are checked. The callback runs only when both show success, so on
		// a failure the caller's variable keeps its earlier value.
		if (!request.isDone || !string.IsNullOrEmpty (request.error)) {
			mDebug.Log ("Is done = " + request.isDone);
			mDebug.Log ("Error = " + request.error);
            mScriptHolder.GetComponent<EventManager>().TriggerOnConnectionError();
			yield return null;
        }else{
            callback.Invoke(request.text);
		}
	}

    public  IEnumerator  GetSceneFileName(string url, System.Action<string> callback)
    {
        WWW  request = new WWW(url + "/filename");
		yield return request;
		if (!request.isDone || !string.IsNullOrEmpty (request.error)) {
			mDebug.Log ("Is done = " + request.isDone);
			mDebug.Log ("Error = " + request.error);
            mScriptHolder.GetComponent<EventManager>().TriggerOnConnectionError();
			yield return null;
        }else{
            callback.Invoke(request.text);
		}
	}
	
	public  IEnumerator  GetDatasetName(string url, System.Action<string> callback)
	{
		WWW  request = new WWW(url + "/datasetname");
		yield return request;
		if (!request.isDone || !string.IsNullOrEmpty (request.error)) {
			mDebug.Log ("Is done = " + request.isDone);
			mDebug.Log ("Error = " + request.error);
            mScriptHolder.GetComponent<EventManager>().TriggerOnConnectionError();
			yield return null;
        }else{
            callback.Invoke(request.text);
		}
	}

    public  IEnumerator  GetBaseUrl(string url, System.Action<string> callback)
    {
        WWW  request = new WWW(url + "/baseurl");
		yield return request;
		if (!request.isDone || !string.IsNullOrEmpty (request.error)) {
			mDebug.Log ("Is done = " + request.isDone);
			mDebug.Log ("Error = " + request.error);
            mScriptHolder.GetComponent<EventManager>().TriggerOnConnectionError();
			yield return null;
        }else{
            callback.Invoke(request.text);
		}
	}


    public IEnumerator GetSceneXML(string url, System.Action<string> callback)
    {
        // Unlike the lookups above, url is used exactly as given, with no path added.
        WWW request = new WWW(url);
        yield return request;
        if (!request.isDone || !string.IsNullOrEmpty(request.error))
        {
            mDebug.Log("Is done = " + request.isDone);
            mDebug.Log("Error = " + request.error);
            mScriptHolder.GetComponent<EventManager>().TriggerOnConnectionError();
            yield return null;
        }
        else
        {
            callback.Invoke(request.text);
        }
    }

    public IEnumerator SendLocation(float lat, float lon){
        // Coordinates use the invariant culture, so the decimal point is always "." on any device
        // locale. Longitude comes before latitude: lat 6.9 and lon 79.8 give .../79.8/6.9/Android.
        string request_url = LRCommon.LR_PUT_URL 
			+ "/" + LRCommon.LR_CURRENT_SCENE_ID
			+ "/" + lon.ToString(System.Globalization.CultureInfo.InvariantCulture)
			+ "/" + lat.ToString(System.Globalization.CultureInfo.InvariantCulture)
			+ "/" + Application.platform;

        mDebug.Log(request_url);

        WWW request = new WWW (request_url);
		yield return request;
		if (!request.isDone || !string.IsNullOrEmpty (request.error)) {
			mDebug.Log("Error = "+request.error);
			yield return null;
        }else{
			mDebug.Log("Sending location successful");
		}

    }


    /// <summary>
    /// Uses the same URL layout as SendLocation, built on the purchase URL. The result is only
    /// logged, with the same success text as SendLocation.
    /// </summary>
    public IEnumerator SendPurchaseHit(float lat, float lon){
        string request_url 
            = LRCommon.LR_PURCHASE_URL 
            + "/" + LRCommon.LR_CURRENT_SCENE_ID
            + "/" + lon.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "/" + lat.ToString(System.Globalization.CultureInfo.InvariantCulture)
            +"/"+Application.platform;

        WWW  request = new WWW (request_url);
        yield return request;
        if (!request.isDone || !string.IsNullOrEmpty (request.error)) {
            mDebug.Log("Error = "+request.error);
            yield return null;
        }else{
           mDebug.Log("Sending location successful");
        }
    }
	                                                            
}
