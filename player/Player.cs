// The host's part: reads the settings, starts the app's first scene and carries out the player's
// commands (wait, press, camera, track, touch, orientation, pause, resume, show).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Called in a fixed order, as Program does: Configure once, then Boot, then Run for each input
/// line. Boot can be called again later for a fresh start, and it reuses the snapshot of statics
/// taken on its first call.
/// </summary>
public static class Player
{
    /// <summary>Settings from the environment: AR_DATA (persistent data folder), AR_PLATFORM
    /// (Android or IPhonePlayer), AR_SCREEN (WIDTHxHEIGHT), AR_LOCATION (LAT,LON or off) and
    /// AR_HOSTS (HOST=127.0.0.1:PORT,...).</summary>
    public static void Configure(Func<string, string> setting)
    {
        // The setting delegate returns null for an unset name, so each ?? supplies the default
        // used when that variable is absent.
        Application.sPersistentDataPath = setting("AR_DATA") ?? Path.Combine(Path.GetTempPath(), "arcatalog-data");
        // Enum.Parse throws for a name that is not a RuntimePlatform member, and nothing here
        // catches it.
        Application.sPlatform = Enum.Parse<RuntimePlatform>(setting("AR_PLATFORM") ?? "Android");
        // With the default, "1080x1920" splits into "1080" and "1920", giving a width of 1080 and
        // a height of 1920. A value with no 'x' fails at screen[1].
        string[] screen = (setting("AR_SCREEN") ?? "1080x1920").Split('x');
        Screen.width = int.Parse(screen[0]);
        Screen.height = int.Parse(screen[1]);
        string location = setting("AR_LOCATION") ?? "6.9271,79.8612";
        // The literal "off" disables location, and any other value is read as coordinates.
        Input.location.mEnabled = location != "off";
        if (Input.location.mEnabled)
        {
            // Parsing with the invariant culture makes "6.9271" read with a dot on every machine.
            // The first number becomes latitude and the second longitude.
            float[] latLon = location.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Input.location.mData = new LocationInfo { latitude = latLon[0], longitude = latLon[1] };
        }
        // Both orientations start as Portrait. The orientation command later changes the two
        // together.
        Input.deviceOrientation = DeviceOrientation.Portrait;
        Screen.orientation = ScreenOrientation.Portrait;
        // Cleared first, so a repeated Configure does not keep host mappings from an earlier call.
        WWW.sHostMap.Clear();
        foreach (string pair in (setting("AR_HOSTS") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            WWW.sHostMap[pair.Split('=')[0]] = pair.Split('=')[1];
    }

    /// <summary>
    /// Pairs of static field and value, recorded once on the first Boot and written back on every
    /// Boot.
    /// </summary>
    static List<(FieldInfo field, object value)> sFirstValues;

    /// <summary>A fresh start of the app: the scripts' statics go back to their first values (a
    /// new empty collection for a collection), the stand-ins are new, then the first scene is
    /// loaded.</summary>
    public static void Boot()
    {
        Engine.Reset();
        if (sFirstValues == null)
        {
            // Excluding the host's own types keeps their statics, including sFirstValues itself,
            // from being reset.
            Type[] host = { typeof(Player), typeof(Program), typeof(Scenes), typeof(ServerStandIn) };
            // Taken from types with no namespace or in Vuforia. Open generic definitions are
            // skipped, and const and readonly fields are left out, so only fields that can be
            // written back are recorded.
            sFirstValues = typeof(Player).Assembly.GetTypes()
                .Where(t => (t.Namespace == null || t.Namespace == "Vuforia") && !host.Contains(t) && !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
        }
        foreach (var (field, value) in sFirstValues)
            field.SetValue(null, value is System.Collections.ICollection ? Activator.CreateInstance(value.GetType()) : value);
        Vuforia.CameraDevice.Reset();
        Vuforia.TrackerManager.Reset();
        // Scenes must be registered before the load, since "Loader" is one of the names Register
        // adds.
        Scenes.Register();
        Application.LoadLevelAsync("Loader");
    }

    /// <summary>
    /// Runs one command line. Words are split on spaces, and blank lines and lines starting with #
    /// do nothing. Any exception is logged instead of thrown, so one bad line does not stop the
    /// input loop.
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Seconds are turned into whole frames. If Time.deltaTime is 0.02, "wait 1"
                    // runs 50 frames. A wait shorter than half a frame rounds to 0 and runs none.
                    int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime);
                    for (int i = 0; i < frames; i++) Engine.Frame();
                    break;
                case "press":
                    // A button's event reaches its target even on an inactive object, as in Unity.
                    GameObject target = GameObject.Find(words[1]) ?? Engine.Objects.FirstOrDefault(g => g.name == words[1]);
                    if (target == null) Console.WriteLine("no object " + words[1]);
                    else target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                    break;
                case "camera":
                    // "none" clears the picture; any other word is taken as the path of a PGM
                    // file.
                    Vuforia.CameraDevice.Picture = words[1] == "none" ? null : Vuforia.Image.FromPgm(words[1]);
                    break;
                case "track":
                    // words[1] is the trackable's name, and words[2] must be a member name of
                    // TrackableBehaviour.Status.
                    Vuforia.TrackerManager.Instance.Report(words[1], Enum.Parse<Vuforia.TrackableBehaviour.Status>(words[2]));
                    break;
                case "touch":
                    // The words are rejoined and then split on ';', one touch per part. For
                    // example, "touch Began 10 20; Moved 15 25 5 5" sets two touches.
                    Input.sNextTouches = string.Join(" ", words.Skip(1)).Split(';').Select(ParseTouch).ToArray();
                    break;
                case "orientation":
                    // The same word is parsed into both enums, so it must be a member name in
                    // DeviceOrientation and in ScreenOrientation alike.
                    Input.deviceOrientation = Enum.Parse<DeviceOrientation>(words[1]);
                    Screen.orientation = Enum.Parse<ScreenOrientation>(words[1]);
                    break;
                case "pause":
                case "resume":
                    Engine.Pause(words[0] == "pause");
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            // An exception raised through reflection arrives wrapped in TargetInvocationException;
            // unwrapping it logs the script's own exception.
            Engine.LogException(e is System.Reflection.TargetInvocationException ? e.InnerException : e);
        }
    }

    /// <summary>
    /// Reads "PHASE X Y [DX DY [TAPS]]". The delta needs both of its numbers, and tapCount defaults
    /// to 1. "Moved 15 25 5 5" gives position (15,25), delta (5,5) and 1 tap.
    /// </summary>
    static Touch ParseTouch(string text)
    {
        string[] f = text.Trim().Split(' ');
        float F(int i) { return float.Parse(f[i], CultureInfo.InvariantCulture); }
        return new Touch
        {
            phase = Enum.Parse<TouchPhase>(f[0]),
            position = new Vector2(F(1), F(2)),
            deltaPosition = f.Length > 4 ? new Vector2(F(3), F(4)) : new Vector2(0, 0),
            tapCount = f.Length > 5 ? int.Parse(f[5]) : 1,
        };
    }

    /// <summary>The state and the active objects with their texts, images, renderers and canvases.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        // The first line of the report holds the app's state, scene id, camera state and
        // direction, and current coordinates.
        text.AppendLine("state: " + LRCommon.LR_CURRENT_STATE + "  scene id: " + LRCommon.LR_CURRENT_SCENE_ID
            + "  camera: " + (Vuforia.CameraDevice.Instance.IsActive() ? "on " : "off ") + Vuforia.CameraDevice.Instance.GetCameraDirection()
            + "  location: " + LRCommon.LR_CURRENT_LATITUDE + "," + LRCommon.LR_CURRENT_LONGITUDE);
        GameObject[] dots = GameObject.FindGameObjectsWithTag("FeaturePoint");
        // The count covers every object tagged FeaturePoint, and "showing" counts only those that
        // carry an Image.
        text.AppendLine("feature points: " + dots.Length + " (showing " + dots.Count(d => d.GetComponent<Image>() != null) + ")");
        // Each active root starts a tree, and ShowTree walks down from it.
        foreach (GameObject root in Engine.ActiveObjects().Where(g => g.transform.parent == null)) ShowTree(root, 0, text);
        return text.ToString();
    }

    static void ShowTree(GameObject go, int depth, StringBuilder text)
    {
        // Returning here skips the object's whole subtree. Feature points are left out because the
        // header line already summed them up.
        if (!go.activeInHierarchy || go.tag == "FeaturePoint") return;
        // Indented two spaces per depth level.
        var parts = new List<string> { new string(' ', depth * 2) + go.name };
        foreach (Component c in go.mComponents)
        {
            // The switch takes the first case whose type and when-clause match, so each component
            // adds at most one part. A component matching no case adds nothing.
            switch (c)
            {
                case Text t: parts.Add("text=\"" + t.text + "\" alpha=" + t.canvasRenderer.GetAlpha()); break;
                // overrideSprite wins over sprite. With neither set, the name prints as empty.
                case Image i: parts.Add("image=" + (i.overrideSprite ?? i.sprite)?.name + " alpha=" + i.canvasRenderer.GetAlpha() + " color=" + i.color); break;
                case InputField f: parts.Add("field=\"" + f.text + "\""); break;
                case Renderer r: parts.Add("renderer " + (r.enabled ? "on" : "off") + " material=" + r.sharedMaterial.name + " " + r.sharedMaterial.color
                    + (r.sharedMaterial.mainTexture != null ? " texture=" + r.sharedMaterial.mainTexture.name : "") + " mode=" + r.sharedMaterial.GetFloat("_Mode")
                    + " queue=" + r.sharedMaterial.renderQueue + string.Concat(r.sharedMaterial.shaderKeywords.Select(k => " " + k))); break;
                case Canvas v: parts.Add("canvas " + (v.enabled ? "on" : "off")); break;
                // An Animator is listed only while it holds triggers, a trackable only when it has
                // a name, and a RectTransform only when scale, offsetMin or y differs from the
                // default.
                case Animator a when a.triggers.Count > 0: parts.Add("triggers=" + string.Join(",", a.triggers)); break;
                case VideoPlaybackBehaviour v: parts.Add("video " + v.VideoPlayer.GetStatus() + " file=" + v.VideoPlayer.FileName + " at " + v.VideoPlayer.GetCurrentPosition().ToString("0.#", CultureInfo.InvariantCulture) + "s volume=" + v.VideoPlayer.Volume.ToString("0.#", CultureInfo.InvariantCulture)); break;
                case Vuforia.TrackableBehaviour b when b.TrackableName != string.Empty: parts.Add("target=" + b.TrackableName + " " + b.CurrentStatus); break;
                case MaterialUI.NavDrawerConfig d: parts.Add(d.isOpen ? "open" : "closed"); break;
                case MaterialUI.MenuArrowAnim m: parts.Add(m.showsArrow ? "arrow" : "menu"); break;
                case RectTransform rt when rt.localScale != Vector3.one || rt.offsetMin.x != 0 || rt.offsetMin.y != 0 || rt.position.y != 0:
                    parts.Add("y=" + rt.position.y + " scale=" + rt.localScale.x.ToString("0.##", CultureInfo.InvariantCulture) + " offset=" + rt.offsetMin); break;
            }
        }
        // Each object is one line, with its parts separated by two spaces.
        text.AppendLine(string.Join("  ", parts));
        // Children follow their parent one level deeper, in mChildren order.
        foreach (Transform child in go.transform.mChildren) ShowTree(child.gameObject, depth + 1, text);
    }
}
