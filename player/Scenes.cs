// The scenes, built in code as the Unity editor would hold them: the first scene (AppLoader), the
// app's scene "QR-Reader" and the AR scene "SybeTec", which loads only from its asset bundle.
// Missing art is blank placeholder sprites and textures.
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Builds scenes as object trees in code. Register ties each scene name to the method that builds
/// it, and the scene loads later by that name.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // The third argument is true only for SybeTec.
        Engine.RegisterScene("Loader", () => Node("AppLoader", null).AddComponent<AppLoader>(), false);
        Engine.RegisterScene("QR-Reader", BuildQRReader, false);
        Engine.RegisterScene("SybeTec", BuildSybeTec, true);
    }

    /// <summary>
    /// Creates one object and sets its active state before parenting it. A null parent makes it a
    /// root. Roots built with active false stay off until their builder switches them on.
    /// </summary>
    static GameObject Node(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent == null ? null : parent.transform);
        return go;
    }

    /// <summary>
    /// A new active child holding the one component T.
    /// </summary>
    static T Add<T>(GameObject parent, string name) where T : Component, new()
    {
        return Node(name, parent).AddComponent<T>();
    }

    static Text Label(GameObject parent, string name, string text)
    {
        Text label = Add<Text>(parent, name);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A 1x1 texture used whole, with a centred pivot (0.5, 0.5). The sprite is named because Show
    /// prints image names.
    /// </summary>
    static Sprite Placeholder(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static GameObject ProductItemPrefab()
    {
        // One item object with its image, loading animation, empty text, button and
        // LoadItemsFromServer. The Catalog and Brands views share it.
        GameObject item = GameObject.CreatePrefab("ProductItem");
        item.tag = "CatalogItem";
        GameObject image = Node("Dynamic Image", item);
        image.AddComponent<Image>();
        GameObject anim = Node("LoadingAnim", item);
        anim.AddComponent<Image>();
        anim.AddComponent<Animator>();
        Label(item, "Text", string.Empty);
        item.AddComponent<Button>();
        LoadItemsFromServer loader = item.AddComponent<LoadItemsFromServer>();
        // The "Dynamic Image" child created above is what the loader fills.
        loader.mDynamicImage = image;
        loader.mLoadIcon = Placeholder("loadIcon");
        loader.mNoConnection = Placeholder("noConnection");
        return item;
    }

    static LRScrollController ScrollView(GameObject screen, string name, string category, GameObject prefab)
    {
        // The ScrollRect sits on the view object itself. Items go under its Content child, and the
        // view's LoadingAnim starts inactive.
        GameObject view = Node(name, screen);
        LRScrollController scroll = view.AddComponent<LRScrollController>();
        scroll.mLoadingCatagory = category;
        scroll.mScroll = view.AddComponent<ScrollRect>();
        scroll.mProductPrefab = prefab;
        scroll.mContent = Node("Content", view);
        scroll.mLoadingAnim = Node("LoadingAnim", view, false);
        return scroll;
    }

    /// <summary>Every root is built inactive and switched on once its fields are set, so Awake and
    /// OnEnable see a wired scene, as in Unity.</summary>
    static void BuildQRReader()
    {
        // Four inactive roots. Only ScriptHolder, ARCamera and Canvas are switched on at the end.
        // UserDefinedTarget stays off and is handed over as UserDefinedTargetManager's template.
        GameObject scriptHolder = Node("ScriptHolder", null, false);
        GameObject arCamera = Node("ARCamera", null, false);
        GameObject template = Node("UserDefinedTarget", null, false);
        GameObject canvasObject = Node("Canvas", null, false);

        // The Vuforia camera.
        arCamera.AddComponent<ComponentFactoryStarterBehaviour>();
        // Components are added in this order, and mComponents keeps it, which is also the order
        // Show lists them in.
        arCamera.AddComponent<DigitalEyewearBehaviour>();
        arCamera.AddComponent<DeviceTrackerBehaviour>();
        arCamera.AddComponent<CloudRecoBehaviour>();
        arCamera.AddComponent<Communicator>();
        CameraController cameraController = arCamera.AddComponent<CameraController>();
        QRCodeScanner scanner = arCamera.AddComponent<QRCodeScanner>();
        arCamera.AddComponent<SceneLoader>();
        arCamera.AddComponent<ChangeCamera>();
        // The Camera child holds the camera and HideExcessAreaBehaviour, and BackgroundPlane goes
        // beneath it.
        GameObject camera = Node("Camera", arCamera);
        camera.AddComponent<UnityEngine.Camera>();
        camera.AddComponent<HideExcessAreaBehaviour>();
        Add<BackgroundPlaneBehaviour>(camera, "BackgroundPlane");

        template.AddComponent<ImageTargetBehaviour>();
        // The handler on the template gets ScriptHolder, the object that holds the shared scripts.
        template.AddComponent<UserDefinedTrackableEventHandler>().mScriptHolder = scriptHolder;

        // The UI.
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvasObject.AddComponent<Animator>();
        canvasObject.AddComponent<LRUIOrientation>();
        ((RectTransform)canvasObject.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        GameObject screens = Node("ScreenManager", canvasObject);
        screens.AddComponent<ScreenManager>();
        // ScreenManager carries the screen handler and the dialog handler, and every screen is one
        // of its children.
        LRScreenHandler handler = screens.AddComponent<LRScreenHandler>();
        DialogBoxHandler dialogs = screens.AddComponent<DialogBoxHandler>();

        // Home is created active while every other screen starts inactive, so Home is the screen
        // shown first.
        GameObject home = Node("Home", screens);
        Image banner = Add<Image>(home, "Banner");
        // The ad manager sits on the banner and shows its adverts through that same banner Image.
        LRHomeScreenAdvertiesmentManager ads = banner.gameObject.AddComponent<LRHomeScreenAdvertiesmentManager>();
        ads.mCurrentAdvertiesment = banner;
        ads.mAdveriesmentHolder = home;
        ads.mNoInternet = Placeholder("noInternet");
        banner.gameObject.AddComponent<ImageSliderWeb>();

        // Each field the settings panel uses is a child of Settings.
        GameObject settings = Node("Settings", screens, false);
        SettingsPannelManager settingsPanel = settings.AddComponent<SettingsPannelManager>();
        settingsPanel.mViewerTypeOpeningText = Label(settings, "ViewerType", string.Empty);
        settingsPanel.mTelephoneNumber = Add<InputField>(settings, "PhoneField").gameObject;
        settingsPanel.mTelephoneDisplayText = Add<InputField>(settings, "PhoneDisplay").gameObject;
        // The validation message is created active with its text already set.
        settingsPanel.mPhoneValidationMsg = Label(settings, "PhoneValidationMsg", "Please enter a valid phone number").gameObject;

        Node("Help", screens, false);

        GameObject prefab = ProductItemPrefab();
        // Both views use the one item prefab and differ in name and category.
        LRScrollController catalog = ScrollView(Node("Catalog", screens, false), "CatalogScrollView", "Catalog", prefab);
        LRScrollController brands = ScrollView(Node("Brands", screens, false), "BrandsScrollView", "Brands", prefab);

        Node("ScanningQR", screens, false);

        GameObject liveView = Node("LiveView", screens, false);
        LiveViewLoading loading = liveView.AddComponent<LiveViewLoading>();
        // The loading background starts hidden, and its LoadingText child is what LiveViewLoading
        // writes to.
        loading.mBackground = Node("LoadingBackground", liveView, false);
        loading.mLoadingText = Label(loading.mBackground, "LoadingText", string.Empty).gameObject;

        GameObject product = Node("Product", screens, false);
        ProductPageManager productPage = product.AddComponent<ProductPageManager>();
        productPage.mScriptHolder = scriptHolder;
        // Both boxes start hidden. The success box is given to DialogBoxHandler and to
        // InquireProduct alike.
        GameObject inquireBox = Node("InquireBox", product, false);
        GameObject successBox = Node("InquireSuccessBox", product, false);
        dialogs.mInquireBox = inquireBox;
        dialogs.mInquireSuccessBox = successBox;
        // InquireProduct's own object is active inside the still-inactive Product screen.
        GameObject inquiry = Node("InquireProduct", product);
        InquireProduct inquire = inquiry.AddComponent<InquireProduct>();
        inquiry.AddComponent<ValidateInquireRequest>();
        inquire.mInquireProduct = inquiry;
        inquire.mSuccessMessage = successBox;
        inquire.mPhoneNumberComponent = Add<InputField>(inquireBox, "PhoneInput").gameObject;
        inquire.mMessageComponent = Label(inquireBox, "MessageText", string.Empty).gameObject;
        inquire.mSuccessMessageTextComponent = Label(successBox, "SuccessText", string.Empty).gameObject;
        inquire.mScreenManager = screens;

        Text message = Label(canvasObject, "MessageLabel", string.Empty);
        Image scanLine = Add<Image>(canvasObject, "ScanLine");
        // An alpha of 0 keeps the scan line invisible until something raises it. Show prints this
        // alpha.
        scanLine.canvasRenderer.SetAlpha(0.0f);
        // The capture button starts inactive and is wired to CaptureScreen below.
        GameObject captureButton = Node("CaptureButton", canvasObject, false);
        captureButton.AddComponent<Button>();
        captureButton.AddComponent<CaptureButtonEventHandler>().mScriptHolder = scriptHolder;
        NavDrawerConfig drawer = Add<NavDrawerConfig>(canvasObject, "NavDrawer");
        MenuArrowAnim menuArrow = Add<MenuArrowAnim>(canvasObject, "MenuArrow");

        GameObject gallery = Node("ImageSliderCanvas", canvasObject, false);
        SwipeImage swipe = gallery.AddComponent<SwipeImage>();
        swipe.mImagesliderCanvas = gallery;
        swipe.mImage = Add<Image>(swipe.mImagesliderCanvas, "GalleryImage");
        // The gallery image covers the full screen size, and ImageSliderLocal gets three 1x1
        // sprites to cycle.
        swipe.mImage.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
        swipe.mImage.gameObject.AddComponent<ImageSliderLocal>().mImages = new[] { Placeholder("gallery0"), Placeholder("gallery1"), Placeholder("gallery2") };

        GameObject updateNotification = Node("UpdateNotification", canvasObject);
        updateNotification.AddComponent<LRUpdateNotification>().mUpdateMessage =
            Label(updateNotification, "UpdateMessage", "A newer version of the app is needed for this scene").gameObject;
        // The message is wired first and then hidden. The notification object itself stays active.
        updateNotification.transform.FindChild("UpdateMessage").gameObject.SetActive(false);

        foreach (LRScrollController scroll in new[] { catalog, brands })
        {
            // Both the Catalog and the Brands controller get the catalog view here, not their own.
            scroll.mCatalogScrollView = catalog.gameObject;
            scroll.mNavDrawer = drawer.gameObject;
            scroll.mScriptHolder = scriptHolder;
            scroll.mMenuArrow = menuArrow.gameObject;
            scroll.mScreenManager = screens;
        }
        handler.mNavDrawerConfig = drawer;
        handler.mMenuArrow = menuArrow;
        handler.mProductPageManager = productPage;
        handler.mScriptHolder = scriptHolder;
        handler.mCatalogScrollView = catalog.gameObject;
        handler.mBrandsScrollView = brands.gameObject;
        handler.mARCamera = arCamera;
        handler.mCameraController = cameraController;
        // The scanner reaches the screens and the live-view loading screen through these two
        // fields.
        scanner.mScreenManager = screens;
        scanner.mLoading = loading;

        // The scripts every screen reaches through ScriptHolder.
        scriptHolder.AddComponent<LRDebug>();
        scriptHolder.AddComponent<EventManager>();
        LRScanEffect scanEffect = scriptHolder.AddComponent<LRScanEffect>();
        scanEffect.mScanLine = scanLine;
        // The dot is an Image on a separate "FeaturePoint" object, not part of the canvas.
        scanEffect.mDot = GameObject.CreatePrefab("FeaturePoint").AddComponent<Image>();
        scanEffect.mCanvasTransform = (RectTransform)canvasObject.transform;
        scriptHolder.AddComponent<LRTrackableEventHandler>();
        scriptHolder.AddComponent<SceneParser>();
        CaptureScreen capture = scriptHolder.AddComponent<CaptureScreen>();
        capture.mCanvas = canvas;
        capture.mCaptureButton = captureButton;
        scriptHolder.AddComponent<LRNotificationManager>().mMessage = message;
        scriptHolder.AddComponent<GPSReader>();
        scriptHolder.AddComponent<UserDefinedTargetManager>().mTargetTemplate = template;
        scriptHolder.AddComponent<SybeTecPlugin>();
        scriptHolder.AddComponent<QualityDialog>();

        // ScriptHolder is switched on first, then ARCamera, then Canvas. By then every field above
        // is set.
        foreach (GameObject root in new[] { scriptHolder, arCamera, canvasObject }) root.SetActive(true);
    }

    /// <summary>The AR scene: its video, model, canvas and target, and the SybeTecUI buttons.</summary>
    static void BuildSybeTec()
    {
        GameObject root = Node("SybeTec", null, false);
        GameObject ui = Node("SybeTecUI", null, false);
        // One material is shared by Model, Backdrop, ChangeColor and LRChangeTexture. A color or
        // texture change therefore shows on both renderers, and in Show's output for each.
        Material sceneMaterial = new Material("SceneMaterial");

        GameObject video = Node("Video", root);
        // The video object has its own material, apart from the shared one.
        video.AddComponent<VideoPlaybackBehaviour>().m_path = "SybeTec.mp4";
        video.AddComponent<Renderer>().sharedMaterial = new Material("VideoMaterial");
        GameObject model = Node("Model", root);
        model.AddComponent<Renderer>().sharedMaterial = sceneMaterial;
        model.AddComponent<ChangeColorBall>();
        model.AddComponent<Shadow>();
        Add<Renderer>(root, "Backdrop").sharedMaterial = sceneMaterial;
        GameObject sceneCanvas = Node("SceneCanvas", root);
        sceneCanvas.AddComponent<Canvas>();
        Text caption = Label(sceneCanvas, "Caption", "SybeTec");
        GameObject target = Node("ImageTarget", root);
        // "poster" is the name a "track poster STATUS" command reports, and the name Show prints
        // as target.
        target.AddComponent<ImageTargetBehaviour>().mTrackableName = "poster";
        // The caption Text is given to TrackableEventHandler as its debug field.
        target.AddComponent<TrackableEventHandler>().debug = caption;
        target.AddComponent<DefaultTrackableEventHandler>();

        VideoController controller = ui.AddComponent<VideoController>();
        controller.mPlaySprite = Placeholder("play");
        controller.mPauseSprite = Placeholder("pause");
        controller.mPlayButton = Add<Button>(ui, "PlayButton");
        controller.mPlayButton.gameObject.AddComponent<Image>();
        ui.AddComponent<ChangeColor>().mat = sceneMaterial;
        LRChangeTexture textures = ui.AddComponent<LRChangeTexture>();
        textures.mMaterial = sceneMaterial;
        // Two 1x1 textures, named so Show can tell which one the material holds.
        textures.mTextures = new Texture[] { new Texture2D(1, 1) { name = "texture0" }, new Texture2D(1, 1) { name = "texture1" } };
        ui.AddComponent<OpenUrls>();

        // The scene root goes on before the UI root.
        root.SetActive(true);
        ui.SetActive(true);
    }
}
