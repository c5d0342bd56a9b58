/*
 * Reads the device position once at startup and keeps it ready for sending when the live view
 * starts or the purchase button is pressed. Start finds the Communicator on ARCamera and launches
 * GetLocation, which writes latitude and longitude into shared LRCommon statics. The two event
 * handlers later read those statics and start the Communicator's send coroutines.
 */
using UnityEngine;
using System.Collections;

public class GPSReader : MonoBehaviour
{
    private LRDebug mDebug;
    private Communicator mComunicator;
    
    void OnEnable()
    {
        EventManager.OnLiveViewStarted += SendLocationLiveView;
        EventManager.OnPurchaseButtonPressed += SendLocationPurchase;
    }
    void OnDisable()
    {
        EventManager.OnLiveViewStarted -= SendLocationLiveView;
        EventManager.OnPurchaseButtonPressed -= SendLocationPurchase;
    }
    // Use this for initialization
    void Start()
    {
        mDebug = GameObject.Find("ScriptHolder").GetComponent<LRDebug>();
        mComunicator = GameObject.Find("ARCamera").GetComponent<Communicator>();
        StartCoroutine(GetLocation());
    }

    void SendLocationLiveView()
    {
        // Sends whatever coordinates LRCommon holds at this moment; while GetLocation is still
        // waiting, these are not yet its result.
        StartCoroutine(mComunicator.SendLocation(LRCommon.LR_CURRENT_LATITUDE, LRCommon.LR_CURRENT_LONGITUDE));
    }

    void SendLocationPurchase()
    {
        StartCoroutine(mComunicator.SendPurchaseHit(LRCommon.LR_CURRENT_LATITUDE, LRCommon.LR_CURRENT_LONGITUDE));
    }

    public IEnumerator GetLocation()
    {
        // Default value:
        float lat = LRCommon.LR_INVALID_LON_LAT;
        float lon = LRCommon.LR_INVALID_LON_LAT;
        if (Input.location.isEnabledByUser)
        {
            Input.location.Start();  // Start service before querying location

            // Wait until service initializes
            int maxWait = LRCommon.LR_GPS_TIMEOUT;
            // Polls once per second. With a timeout of 5, the loop waits at most five times; if
            // the service is still initializing after the fifth wait, maxWait is 0 and the
            // position is never read, so both coordinates stay LR_INVALID_LON_LAT.
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                yield return new WaitForSeconds(1);
                maxWait--;
            }
            // Service initialized within GPS_TIMEOUT seconds
            if (Input.location.status != LocationServiceStatus.Failed && maxWait > 0)
            {
                // Access granted and location value could be retrieved
                lat = Input.location.lastData.latitude;
                lon = Input.location.lastData.longitude;
            }
        }
        Input.location.Stop();
        LRCommon.LR_CURRENT_LATITUDE = lat;
        LRCommon.LR_CURRENT_LONGITUDE = lon;
    }
}
