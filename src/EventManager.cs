/*
 * Acts as a static event hub: components subscribe to the static events, and code or a UI callback
 * raises one by calling the matching Trigger method on an EventManager instance. Because the
 * events are static, all instances share one set of subscribers. A subscription lasts until it is
 * removed, as VideoController does in OnDisable. Each Trigger method checks for subscribers and
 * then runs the handlers synchronously inside the caller's call.
 */
using UnityEngine;

public class EventManager : MonoBehaviour {
	/// <summary>
	/// Holds no state, since every event is static. Instances serve only as targets for the Trigger
	/// methods, for example from button OnClick bindings.
	/// </summary>
	public EventManager()
	{ 
	}

    /// <summary>
    /// Handler signatures: OnEvent carries no data, and OnEventString carries one string, such as a
    /// product id.
    /// </summary>
    public delegate void OnEvent();
    public delegate void OnEventString(string str);
    public delegate void OnEventString2(string str1, string str2);

    /// <summary>
    /// Each event field is null until its first subscriber is added, and it becomes null again once
    /// the last one is removed.
    /// </summary>
    public static event OnEvent OnScanningStarted;
    public static event OnEvent OnScanningFinished;
    public static event OnEvent OnLiveViewStarted;
    public static event OnEvent OnLiveViewFinished;
    public static event OnEvent OnCommunicationStarted;
    public static event OnEvent OnCommunicationFinished;
    public static event OnEvent OnDownloadStarted;
    public static event OnEvent OnDownloadFinished;
    public static event OnEvent OnScreenshotTaken;
    public static event OnEvent OnTrackingFound;
    public static event OnEvent OnTrackingLost;
    public static event OnEvent OnUserCancelled;
    public static event OnEvent OnIncompatibleVersionFound;
    public static event OnEvent OnQRDetected;
    public static event OnEvent OnConnectionError;
    public static event OnEvent OnHomeScreenDetected;
    public static event OnEvent OnSettingsScreenLaunched;
    public static event OnEvent OnHelpScreenLaunched;
    public static event OnEvent OnCatalogScreenLaunched;
    public static event OnEvent OnBrandsScreenLaunched;
    /// <summary>
    /// This is the event here that carries a payload: handlers receive the id passed to
    /// TriggerOnProductItemClicked, unchanged.
    /// </summary>
    public static event OnEventString OnProductItemClicked;
    public static event OnEvent OnProductScreenLauched;
    public static event OnEvent OnPurchaseButtonPressed;
    public static event OnEvent OnBackButtonOfProductPressed;
    public static event OnEvent OnHomePageTutorialNeeded;

    public void TriggerScanningEvent()
    {
        // Invoking an event with no subscribers would throw NullReferenceException, so every
        // Trigger method tests for null first. With none attached, the call does nothing.
        if (OnScanningStarted != null)
        {
            // Handlers run in subscription order. If one throws, the later ones are skipped and
            // the exception reaches whoever called this method.
            OnScanningStarted();
        }
    }

    public void TriggerScanningFinish()
    {
        if (OnScanningFinished != null)
        {
            OnScanningFinished();
        }
    }

    /// <summary>
    /// VideoController listens to this event to give the SybeTec canvas the AR camera.
    /// </summary>
    public void TriggerLiveViewEvent()
    {
        if (OnLiveViewStarted != null)
        {
            OnLiveViewStarted();
        }
    }

    public void TriggerLiveViewFinish()
    {
        if (OnLiveViewFinished != null)
        {
            OnLiveViewFinished();
        }
    }

    public void TriggerCommunicationEvent()
    {
        if (OnCommunicationStarted != null)
        {
            OnCommunicationStarted();
        }
    }

    public void TriggerCommunicationFinish()
    {
        if (OnCommunicationFinished != null)
        {
            OnCommunicationFinished();
        }
    }

    public void TriggerDownloadingEvent()
    {
        if (OnDownloadStarted != null)
        {
            OnDownloadStarted();
        }
    }

    public void TriggerDownloadingFinish()
    {
        if (OnDownloadFinished != null)
        {
            OnDownloadFinished();
        }
    }

    public void TriggerScreenShotEvent()
    {
        if (OnScreenshotTaken != null)
        {
            OnScreenshotTaken();
        }
    }

    public void TriggerTrackingFoundEvent()
    {
        if (OnTrackingFound != null)
        {
            OnTrackingFound();
        }
    }

    public void TriggerTrackingLostEvent()
    {
        if (OnTrackingLost != null)
        {
            OnTrackingLost();
        }
    }

    public void TriggerUserCancelled()
    {
        if (OnUserCancelled != null)
        {
            OnUserCancelled();
        }
    }

    public void TriggerIncompatibleVersionFound()
    {
        if (OnIncompatibleVersionFound != null)
        {
            OnIncompatibleVersionFound();
        }
    }

    public void TriggerOnQRDetected()
    {
        if (OnQRDetected != null)
        {
            OnQRDetected();
        }
    }

    public void TriggerOnConnectionError()
    {
        if (OnConnectionError != null)
        {
            OnConnectionError();
        }
    }

    public void TriggerOnHomeScreenDetected()
    {
        if (OnHomeScreenDetected != null)
        {
            OnHomeScreenDetected();
        }
    }

    public void TriggerOnSettingsScreenLaunched()
    {
        if (OnSettingsScreenLaunched != null)
        {
            OnSettingsScreenLaunched();
        }
    }

    public void TriggerOnHelpScreenLaunched()
    {
        if (OnHelpScreenLaunched != null)
        {
            OnHelpScreenLaunched();
        }
    }

    public void TriggerOnCatalogScreenLaunched()
    {
        if (OnCatalogScreenLaunched != null)
        {
            OnCatalogScreenLaunched();
        }
    }

    public void TriggerOnBrandsScreenLaunched()
    {
        if (OnBrandsScreenLaunched != null)
        {
            OnBrandsScreenLaunched();
        }
    }

    /// <summary>
    /// A null or empty id is forwarded as it is; no check happens here.
    /// </summary>
    public void TriggerOnProductItemClicked(string id)
    {
        if (OnProductItemClicked != null)
        {
            OnProductItemClicked(id);
        }
    }

    public void TriggerOnProductScreenLaunched()
    {
        // Subscribers must attach to OnProductScreenLauched, the field name as declared, not to a
        // name that matches this method.
        if (OnProductScreenLauched != null)
        {
            OnProductScreenLauched();
        }
    }
    public void TriggerOnPurchaseButtonPressed()
    {
        if (OnPurchaseButtonPressed != null)
        {
            OnPurchaseButtonPressed();
        }
    }

    public void TriggerOnBackButtonOfProductPressed()
    {
        if (OnBackButtonOfProductPressed != null)
        {
            OnBackButtonOfProductPressed();
        }
    }

    public void TriggerOnHomePageTutorialNeeded()
    {
        if (OnHomePageTutorialNeeded != null)
        {
            // As with every event here, raising this with no listener is silent, so a missing
            // subscription shows up only as nothing happening.
            OnHomePageTutorialNeeded();
        }
    }
}
