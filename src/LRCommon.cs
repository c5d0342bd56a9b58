/// <summary>
/// The app's shared state and settings. The per-scene values go back to "no scene loaded" in
/// ResetData.
/// </summary>
public static class LRCommon {

    public enum LR_STATES { HOME, SETTINGS, HELP, CATALOG, BRANDS, SCANNINGQR, LIVEVIEW, PRODUCT }

    // The scene version this build reads; a newer scene.xml is refused.
    public const float LR_VERSION = 1.0f;

    public const string LR_SERVER_URL = "https://www.arcatalog.example";
    public const string LR_PUT_URL = LR_SERVER_URL + "/location";
    public const string LR_PURCHASE_URL = LR_SERVER_URL + "/purchase";

    public const string LR_PREF_PHONE_NO = "Phone Number";

    public const float LR_INVALID_LON_LAT = -1000.0f;
    // Seconds GPSReader waits for the location service.
    public const int LR_GPS_TIMEOUT = 10;

    public static LR_STATES LR_CURRENT_STATE = LR_STATES.HOME;
    public static string LR_CURRENT_SCENE_ID = string.Empty;
    public static float LR_SCENE_VERSION = 0.0f;
    public static bool LR_USE_EXTENDED_TRACKING = false;
    public static bool LR_SCENE_MOVE_ENABLED = false;
    public static bool LR_SCENE_ROTATION_ENABLED = false;
    public static bool LR_CURRENTLY_TRACKING = false;
    public static bool LR_DOWNLOADING_CANCEL = false;
    public static float LR_DOWNLOAD_PROGRESS = 0.0f;

    public static float LR_CURRENT_LATITUDE = LR_INVALID_LON_LAT;
    public static float LR_CURRENT_LONGITUDE = LR_INVALID_LON_LAT;

    /// <summary>
    /// The scene id is the last segment of the scene URL, e.g. ".../scene/1" gives "1".
    /// </summary>
    public static void SetCurrentScenData(string url)
    {
        string path = url.TrimEnd('/');
        LR_CURRENT_SCENE_ID = path.Substring(path.LastIndexOf('/') + 1);
    }

    public static void ResetData()
    {
        LR_CURRENT_SCENE_ID = string.Empty;
        LR_SCENE_VERSION = 0.0f;
        LR_USE_EXTENDED_TRACKING = false;
        LR_SCENE_MOVE_ENABLED = false;
        LR_SCENE_ROTATION_ENABLED = false;
        LR_CURRENTLY_TRACKING = false;
        LR_DOWNLOADING_CANCEL = false;
        LR_DOWNLOAD_PROGRESS = 0.0f;
    }
}
