/*
 * Drives navigation between named MaterialUI screens and keeps a stack of visited screen names for
 * Back. LoadScreen pushes and shows a screen, and Back returns to the previous one. Both call
 * InitializeScreen, which sets the global LRCommon state, fires the matching EventManager event,
 * turns the AR camera on only for the scanning and live-view screens, and shows the screen name as
 * a held notification. Product clicks arrive through EventManager and are routed by the current
 * state: from Brands to a catalog, from Catalog to a product page. Home always stays at the bottom
 * of the stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LRScreenHandler : MonoBehaviour {

    public  MaterialUI.NavDrawerConfig mNavDrawerConfig;
    public  MaterialUI.MenuArrowAnim mMenuArrow;
    public  ProductPageManager      mProductPageManager;
    public  GameObject              mScriptHolder;

    //Scroll windows
    public  GameObject              mCatalogScrollView;
    public  GameObject              mBrandsScrollView;

    public  GameObject              mARCamera;
    public  CameraController        mCameraController;

    MaterialUI.ScreenManager        mScreenManager;

    /// <summary>
    /// Screen names, with the one on display at the top and Home at the bottom.
    /// </summary>
    Stack                           mScreenStack;
    string                          mStartingScreenName = "Home";

    void OnEnable()
    {
        EventManager.OnProductItemClicked += LoadScreenWithData;
    }

    void OnDisable()
    {
        EventManager.OnProductItemClicked -= LoadScreenWithData;
    }

    // Use this for initialization
    void Start ()
    {
        mScreenManager = this.GetComponent<MaterialUI.ScreenManager>();
        mScreenStack = new Stack();
        mScreenStack.Push(mStartingScreenName);
        mScreenManager.Set(mStartingScreenName);

        InitializeScreen(mStartingScreenName, true);
    }

    /// <summary>
    /// Handles a product item click. In Brands the id selects which catalog to fetch, in Catalog it
    /// is the product to show, and in any other state the click is ignored. The catalog URL is set
    /// before LoadScreen because loading with reload initializes the catalog view.
    /// </summary>
    void LoadScreenWithData(string id)
    {
        if (LRCommon.LR_CURRENT_STATE == LRCommon.LR_STATES.BRANDS)
        {
            mCatalogScrollView.GetComponent<LRScrollController>().SetExternalUrl("https://www.arcatalog.example/get/" + id + "/catalog");
            LoadScreen("Catalog", true);
        }
        else if (LRCommon.LR_CURRENT_STATE == LRCommon.LR_STATES.CATALOG)
        {
            LoadScreen("Product", false);
            mProductPageManager.LaunchProductPage(id);
        }
    }

    /// <summary>
    /// Collapses the stack to its Home entry, shows screenName on top of it with reload, then
    /// clears all scroll view items.
    /// </summary>
    public void ReloadScreen(string screenName)
    {
        ResetStack(screenName);
        LoadScreen(screenName, true);
        DeletePrefabsOnScrollView(true);
    }

    void ResetStack(string push_screen)
    {
        // Pops Count - 1 entries, leaving only the bottom Home entry; e.g. [Home, Brands, Catalog]
        // pops 2.
        for (int item = 0, counter = (mScreenStack.Count - 1); item < counter; ++item)
        {
            mScreenStack.Pop();
        }
    }

    public void LoadScreen(string screen_name, bool reload)
    {
        mNavDrawerConfig.Close();

        mScreenStack.Push(screen_name);
        mScreenManager.Set(screen_name);

        InitializeScreen(screen_name, reload);
        SetBackButton(screen_name);               
    }

    /// <summary>
    /// Does nothing while LRCommon.LR_DOWNLOADING_CANCEL is true. Otherwise it pops the current
    /// screen and the one beneath, shows the latter and pushes it back, so the stack shrinks by
    /// one. With a single entry, that screen is popped and pushed again. Screens are re-entered
    /// with initialize false, so their contents are not rebuilt.
    /// </summary>
    public void Back()
    {
        if (LRCommon.LR_DOWNLOADING_CANCEL == false)
        {
            string screen_name = string.Empty;
            string current_screen_name;

            if (mScreenStack.Count > 1)
            {
                screen_name = mScreenStack.Pop().ToString();
                current_screen_name = mScreenStack.Pop().ToString();
            }
            else
            {
                current_screen_name = mScreenStack.Pop().ToString();
            }


            mScreenManager.Set(current_screen_name);           
            SetBackButton(current_screen_name);


            if (current_screen_name.Equals(mStartingScreenName))
            {
                mScreenStack.Push(mStartingScreenName);              
            }
            else
            {
                mScreenStack.Push(current_screen_name);

                // Going back from a catalog to the brand list clears both scroll views and reloads
                // the brands, because InitializeScreen will not initialize them on this path.
                if ((screen_name == "Catalog") &&
                    (current_screen_name == "Brands"))
                {
                    DeletePrefabsOnScrollView(true);
                    mBrandsScrollView.GetComponent<LRScrollController>().LoadProducts();
                }
            }

            // Leaving the live view restarts the QR scanner on the AR camera.
            if (screen_name == "LiveView")
            {
                mARCamera.GetComponent<QRCodeScanner>().Restart();
            }

            InitializeScreen(current_screen_name, false);
        }
    }

    /// <summary>
    /// Home shows the menu icon and raises the home event, while other screens show the back arrow.
    /// The drawer opens only if the state already reads HOME. LoadScreen sets the state before
    /// calling this, but Back calls it before InitializeScreen, so going back to Home leaves the
    /// drawer closed.
    /// </summary>
    void SetBackButton(string screen_name)
    {
        if (screen_name.Equals(mStartingScreenName))
        {
            if (LRCommon.LR_CURRENT_STATE == LRCommon.LR_STATES.HOME)
            {
                mNavDrawerConfig.Open();
            }
            mMenuArrow.Menu();
            mScriptHolder.GetComponent<EventManager>().TriggerOnHomeScreenDetected();
        }
        else
        {
            mMenuArrow.Arrow();
        }
    }

    /// <summary>
    /// The catalog view is always cleared, the brands view only when delete_all is true.
    /// </summary>
    public void DeletePrefabsOnScrollView(bool delete_all)
    {
        if (delete_all == true)
        {
            mBrandsScrollView.GetComponent<LRScrollController>().DeleteProducts();
            mBrandsScrollView.GetComponent<LRScrollController>().ResetCatalogItems();
        }

        mCatalogScrollView.GetComponent<LRScrollController>().DeleteProducts();
        mCatalogScrollView.GetComponent<LRScrollController>().ResetCatalogItems();
    }
 
    /// <summary>
    /// Unrecognised names leave LR_CURRENT_STATE unchanged but still disable the camera and show
    /// the notification. The initialize flag matters only for Catalog and Brands, where it rebuilds
    /// their scroll view.
    /// </summary>
    void InitializeScreen(string screen_name, bool initialize)
    {
        if (screen_name.Equals("Home"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.HOME;
        }
        else if (screen_name.Equals("Settings"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.SETTINGS;
            mScriptHolder.GetComponent<EventManager>().TriggerOnSettingsScreenLaunched();
        }
        else if (screen_name.Equals("Help"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.HELP;
            mScriptHolder.GetComponent<EventManager>().TriggerOnHelpScreenLaunched();
        }
        else if (screen_name.Equals("Catalog"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.CATALOG;
            mScriptHolder.GetComponent<EventManager>().TriggerOnCatalogScreenLaunched();
            mScriptHolder.GetComponent<EventManager>().TriggerOnBackButtonOfProductPressed();

            if (initialize.Equals(true))
            {
                mCatalogScrollView.GetComponent<LRScrollController>().InitializeCatalog();
            }
        }
        else if (screen_name.Equals("Brands"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.BRANDS;
            mScriptHolder.GetComponent<EventManager>().TriggerOnBrandsScreenLaunched();
            mScriptHolder.GetComponent<EventManager>().TriggerOnBackButtonOfProductPressed();

            if (initialize.Equals(true))
            {
                mBrandsScrollView.GetComponent<LRScrollController>().InitializeBrands();
            }
        }
        else if (screen_name.Equals("ScanningQR"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.SCANNINGQR;
            mScriptHolder.GetComponent<EventManager>().TriggerScanningEvent();
        }
        else if (screen_name.Equals("LiveView"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.LIVEVIEW;
            mScriptHolder.GetComponent<EventManager>().TriggerScanningFinish();
        }
        else if (screen_name.Equals("Product"))
        {
            LRCommon.LR_CURRENT_STATE = LRCommon.LR_STATES.PRODUCT;
        }

        // The camera runs only on the ScanningQR and LiveView screens and is disabled on every
        // other screen.
        if (!screen_name.Equals("LiveView") &&
            !screen_name.Equals("ScanningQR"))
        {
            mCameraController.DisableCamera();
        }
        else
        {
            StartCoroutine(mCameraController.InitializeCamera());
        }

        // The screen name stays shown through DisplayAndHold until LRNotificationManager clears
        // its display flag.
        StartCoroutine(mScriptHolder.GetComponent<LRNotificationManager>().DisplayAndHold(screen_name));
    }
	
    public void LoadLiveView()
    {
        LoadScreen("LiveView", true);
    }


}
