/*
 * Drives the whole player app through App and checks the code-scanning path: the scanner screen,
 * the scene lookup and download, the version check, the tracking events that show and hide the
 * scene, and the scene's buttons. Each test boots a fresh App with its own server copy and
 * persistent folder, then types commands into App.Run (wait, press, camera, track). It reads
 * results from three places: the shown object lines through App.Line, the static LRCommon fields,
 * and the server's request log through App.Recorded. Because LRCommon is static, each assertion
 * reads the app the test just booted, and this holds only while tests run one at a time.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Scanning a code and the AR scene.</summary>
public class ArTests
{
    [Fact]
    public void ScanRunsTheLineAndDotsUntilACodeOpensTheLiveView()
    {
        using (var app = new App())
        {
            // The steps are spelled out instead of using Scan so that the poster picture stays on
            // the camera. The test then expects this picture to leave the app on the scanning
            // screen, so the scan line and the feature dots can be inspected there.
            app.Run("wait 1", "press ScreenManager ReloadScreen ScanningQR", "camera " + App.Picture("poster"), "wait 2");
            Assert.Contains("ScanLine  y=", app.Line("ScanLine"));
            Assert.Contains("alpha=1", app.Line("ScanLine"));
            // While a picture is on the camera, the dot count shown must not be zero.
            Assert.DoesNotContain("feature points: 0 ", app.Show());
            // The 240-pixel picture scales by 1080 / 240 = 4.5 onto the screen, past 239 * 4.
            Assert.Contains(UnityEngine.GameObject.FindGameObjectsWithTag("FeaturePoint"), dot => dot.transform.position.x > 960);
            Assert.Equal(LRCommon.LR_STATES.SCANNINGQR, LRCommon.LR_CURRENT_STATE);

            // Switching the camera to the scene1 picture is expected to reach the scene lookup
            // within a second, and the log returned by Run carries the scene's name.
            string log = app.Run("camera " + App.Picture("scene1"), "wait 1");
            Assert.Contains("Scene Name = SybeTec", log);
            Assert.NotNull(app.Line("LiveView"));
            Assert.Equal("1", LRCommon.LR_CURRENT_SCENE_ID);
            // One more second on the live view is expected to clear the dots back to a count of
            // zero.
            app.Run("wait 1");
            Assert.Contains("feature points: 0 ", app.Show());
        }
    }

    [Fact]
    public void ScannedSceneLoadsThroughTheAppsOwnClasses()
    {
        using (var app = new App())
        {
            // Scan waits three seconds after the picture, which the test relies on as long enough
            // for the lookup, the target files and the scene objects to arrive.
            string log = app.Scan("scene1");
            Assert.Contains("Base Url = https://www.arcatalog.example/assets/1/", log);
            // The dataset's two files are expected in the persistent folder under the dataset's
            // name.
            Assert.True(File.Exists(Path.Combine(app.Persistent, "SybeTecTargets.xml")));
            Assert.True(File.Exists(Path.Combine(app.Persistent, "SybeTecTargets.dat")));
            // The target object exists, but no tracking event has been sent yet, so its status
            // reads NOT_FOUND.
            Assert.Equal("poster  target=poster NOT_FOUND", app.Line("poster"));
            Assert.NotNull(app.Line("SybeTec"));
            Assert.NotNull(app.Line("SybeTecUI"));
            Assert.Null(app.Line("LoadingBackground"));
            Assert.True(LRCommon.LR_USE_EXTENDED_TRACKING);
            Assert.True(LRCommon.LR_SCENE_MOVE_ENABLED);
            Assert.False(LRCommon.LR_DOWNLOADING_CANCEL);
            // Exactly one request is expected: the location report for scene 1. The AR_LOCATION
            // value is latitude,longitude, but the path carries the longitude first, then the
            // latitude and the platform.
            Assert.Equal(new[] { "/location/1/79.8612/6.9271/Android" }, app.Recorded);
        }
    }

    [Fact]
    public void CatalogItemLoadsTheSceneWithoutTheScanner()
    {
        using (var app = new App())
        {
            // The catalog item's URL goes to ARCamera directly, so the scene loads with no camera
            // picture. The app then ends on the live view with the Home object still present.
            app.Run("wait 1", "press ARCamera LoadSceneFromCatalogItem https://www.arcatalog.example/scene/1", "wait 3");
            Assert.NotNull(app.Line("SybeTec"));
            Assert.NotNull(app.Line("Home"));
            Assert.Equal(LRCommon.LR_STATES.LIVEVIEW, LRCommon.LR_CURRENT_STATE);
        }
    }

    [Fact]
    public void FailedLookupsLoadNothing()
    {
        using (var app = new App())
        {
            // The scene9 picture is expected to lead to a failed lookup: the error is logged, no
            // scene name follows, no scene object is made, and not even the location report is
            // recorded.
            string log = app.Scan("scene9");
            Assert.Contains("Error communicating with server", log);
            Assert.DoesNotContain("Scene Name", log);
            Assert.Null(app.Line("SybeTec"));
            Assert.Empty(app.Recorded);
        }
    }

    [Fact]
    public void NewerSceneIsRefusedAndTheStoreOpens()
    {
        using (var app = new App())
        {
            // scene2 is expected to be refused as a newer version than the app supports.
            app.Scan("scene2");
            Assert.Contains("A newer version", app.Line("UpdateMessage"));
            Assert.Null(app.Line("SybeTec"));
            Assert.False(File.Exists(Path.Combine(app.Persistent, "SybeTecTargets.xml")));
            // The refused scene leaves no current scene id, only the empty string.
            Assert.Equal(string.Empty, LRCommon.LR_CURRENT_SCENE_ID);
            // The UpdateApp button opens the store address for the Android platform set through
            // AR_PLATFORM, and the message is then hidden.
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.app", app.Run("press UpdateNotification UpdateApp"));
            Assert.Null(app.Line("UpdateMessage"));
        }
        // The same refusal on IPhonePlayer opens a different store address, so the address follows
        // the platform setting.
        using (var app = new App(platform: "IPhonePlayer"))
        {
            app.Scan("scene2");
            Assert.Contains("OpenURL: http://www.apple.com/itunes/", app.Run("press UpdateNotification UpdateApp"));
        }
    }

    [Fact]
    public void SceneOfTheSameVersionIsAcceptedAndExtendedTrackingFollowsSceneXml()
    {
        // The rewritten scene.xml keeps version 1.0, which must pass the version check. It also
        // sets extended tracking and moving to false while leaving rotation on.
        using (var app = new App(editServerData: data => File.WriteAllText(Path.Combine(data, "assets/1/scene.xml"),
            "<scene id=\"1\" version=\"1.0\" extendedtracking=\"false\">\n  <move>false</move>\n  <rotate>true</rotate>\n</scene>")))
        {
            string log = app.Scan("scene1");
            Assert.NotNull(app.Line("SybeTec"));
            // The default data turns extended tracking on, as the earlier test shows. Here
            // extendedtracking="false" must keep the start message out of the log.
            Assert.DoesNotContain("Extended tracking started", log);
            Assert.False(LRCommon.LR_SCENE_MOVE_ENABLED);
            Assert.True(LRCommon.LR_SCENE_ROTATION_ENABLED);
        }
    }

    [Fact]
    public void DatasetNameOutsideTheDataFolderIsNotWritten()
    {
        // The server's datasetname for scene 1 becomes a relative name that climbs out of the
        // folder. Matching target files are placed where that name points on the server side, so
        // the download itself would succeed and only the app's name check can stop the write.
        using (var app = new App(editServerData: data =>
        {
            File.WriteAllText(Path.Combine(data, "scene/1/datasetname"), "../escaped");
            File.Copy(Path.Combine(data, "assets/1/SybeTecTargets.xml"), Path.Combine(data, "assets/escaped.xml"));
            File.Copy(Path.Combine(data, "assets/1/SybeTecTargets.dat"), Path.Combine(data, "assets/escaped.dat"));
        }))
        {
            string log = app.Scan("scene1");
            Assert.Contains("Invalid data set name: ../escaped", log);
            // Combined with the persistent folder, ../escaped points into its parent, which is
            // where a write that ignored the check would land.
            Assert.False(File.Exists(Path.Combine(app.Persistent, "../escaped.xml")));
        }
    }

    [Fact]
    public void MarkerFoundShowsTheSceneAndPlaysLostHidesAndPauses()
    {
        using (var app = new App())
        {
            // Right after loading, the scene stays hidden until its target is found.
            app.Scan("scene1");
            Assert.Contains("renderer off", app.Line("Model"));
            // TRACKED on the poster target is expected to show the model and canvas and start the
            // video, which then plays for one second.
            app.Run("track poster TRACKED", "wait 1");
            Assert.Contains("renderer on", app.Line("Model"));
            Assert.Contains("canvas on", app.Line("SceneCanvas"));
            Assert.Contains("video PLAYING", app.Line("Video"));
            Assert.True(LRCommon.LR_CURRENTLY_TRACKING);

            app.Run("track poster NOT_FOUND", "wait 0.1");
            Assert.Contains("renderer off", app.Line("Model"));
            Assert.Contains("canvas off", app.Line("SceneCanvas"));
            // Losing the target pauses the video at the 1 second it played. The stub only advances
            // a PLAYING video, so the wait 0.1 that follows adds nothing.
            Assert.Contains("video PAUSED file=SybeTec.mp4 at 1", app.Line("Video"));

            // Thirty seconds of play from 1 s pass the stub's 30 s Duration, so a video resumed on
            // EXTENDED_TRACKED ends in REACHED_END, where a later Pause has no effect. The test
            // then expects the next find, DETECTED, to start the video over, leaving only 0.1 s
            // played.
            app.Run("track poster EXTENDED_TRACKED", "wait 30", "track poster NOT_FOUND", "track poster DETECTED", "wait 0.1");
            Assert.Contains("video PLAYING file=SybeTec.mp4 at 0.1s", app.Line("Video"));
        }
    }

    [Fact]
    public void BackFromTheLiveViewTearsTheSceneDownAndScansAgain()
    {
        using (var app = new App())
        {
            app.Scan("scene1");
            // Back from the live view, then half a second for the teardown to finish.
            app.Run("press ScreenManager Back", "wait 0.5");
            Assert.Null(app.Line("SybeTec"));
            Assert.Null(app.Line("SybeTecUI"));
            Assert.Null(app.Line("AssetBundleManager"));
            Assert.Equal(string.Empty, LRCommon.LR_CURRENT_SCENE_ID);
            Assert.Equal(LRCommon.LR_STATES.SCANNINGQR, LRCommon.LR_CURRENT_STATE);
            // A tracking event after the teardown must leave the tracking flag false.
            app.Run("track poster TRACKED");
            Assert.False(LRCommon.LR_CURRENTLY_TRACKING);

            // A second scan must load the scene again, so the teardown must not leave anything
            // behind that blocks a new load.
            app.Scan("scene1");
            Assert.NotNull(app.Line("SybeTec"));
        }
    }

    [Fact]
    public void VideoButtonsDriveThePlayer()
    {
        using (var app = new App())
        {
            app.Scan("scene1");
            // Half a second after the target is found the video is playing, so the first PlayPause
            // press pauses it and the button switches to the play image.
            app.Run("track poster TRACKED", "wait 0.5", "press SybeTecUI PlayPause");
            Assert.Contains("video PAUSED", app.Line("Video"));
            Assert.Contains("image=play", app.Line("PlayButton"));
            app.Run("press SybeTecUI PlayPause");
            Assert.Contains("video PLAYING", app.Line("Video"));
            Assert.Contains("image=pause", app.Line("PlayButton"));

            // Up then down ends at 0.9. If the volume starts at the stub's 1, this means the step
            // is 0.1 and up is capped at 1. The next pair, down then up, goes 0.9 to 0.8 and back
            // to 0.9.
            app.Run("press SybeTecUI VolumeUp", "press SybeTecUI VolumeDown");
            Assert.Contains("volume=0.9", app.Line("Video"));
            app.Run("press SybeTecUI VolumeDown", "press SybeTecUI VolumeUp");
            Assert.Contains("volume=0.9", app.Line("Video"));
            // ChannelUp moves to another video file.
            app.Run("press SybeTecUI ChannelUp");
            Assert.Contains("file=Kung_Fu_Panda_3.mp4", app.Line("Video"));
            // ChannelDown from there is expected to land on a third file rather than the one
            // before ChannelUp, loaded and playing from 0 s.
            app.Run("press SybeTecUI ChannelDown");
            Assert.Contains("video PLAYING file=Despicable_Me_2.mp4 at 0s", app.Line("Video"));
        }
    }

    [Fact]
    public void SceneButtonsChangeColoursTextureAndOpenUrls()
    {
        using (var app = new App())
        {
            app.Scan("scene1");
            // The presses reach both the UI object and the Model itself. The backdrop keeps the
            // shared material with the orange colour and texture 1, while the model gets its own
            // material.
            app.Run("press SybeTecUI ChangeColorOrange", "press SybeTecUI ChangeTexture 1", "press Model ChangeColorGreen");
            Assert.Contains("material=SceneMaterial RGBA(0.949, 0.608, 0.098, 1) texture=texture1", app.Line("Backdrop"));
            // The model's separate (Instance) material carries mode=3, render queue 3000 and
            // _ALPHAPREMULTIPLY_ON, which are Unity's Standard-shader settings for its Transparent
            // rendering mode.
            Assert.Contains("material=SceneMaterial (Instance) RGBA(0, 1, 0, 1) mode=3 queue=3000 _ALPHAPREMULTIPLY_ON", app.Line("Model"));
            Assert.Contains("OpenURL: https://www.arcatalog.example/shop", app.Run("press SybeTecUI OpenURL https://www.arcatalog.example/shop"));
        }
    }

    [Fact]
    public void LocationIsReadAtStartOrInvalidWhenDisabled()
    {
        using (var app = new App(location: "7.5,80.25"))
        {
            // Two seconds after boot the app is expected to have read AR_LOCATION, with the first
            // number as the latitude and the second as the longitude.
            app.Run("wait 2");
            Assert.Equal(7.5f, LRCommon.LR_CURRENT_LATITUDE);
            Assert.Equal(80.25f, LRCommon.LR_CURRENT_LONGITUDE);
        }
        // With location off, the coordinates stay at LR_INVALID_LON_LAT, which the recorded path
        // writes as -1000 for both values.
        using (var app = new App(location: "off"))
        {
            app.Scan("scene1");
            Assert.Equal(LRCommon.LR_INVALID_LON_LAT, LRCommon.LR_CURRENT_LATITUDE);
            Assert.Equal(new[] { "/location/1/-1000/-1000/Android" }, app.Recorded);
        }
    }

    [Fact]
    public void FactoryStarterMakesTheTargetsAndTheEyewearInstanceIsFound()
    {
        using (var app = new App())
        {
            app.Run("wait 0.2");
            Assert.IsType<Vuforia.VuforiaBehaviourComponentFactory>(Vuforia.BehaviourComponentFactory.Instance);
            Assert.NotNull(Vuforia.DigitalEyewearBehaviour.Instance);
            app.Scan("scene1");
            // The poster target is looked up through its TrackableBehaviour base type, and the
            // test expects the concrete component to be an ImageTargetBehaviour.
            Assert.IsType<Vuforia.ImageTargetBehaviour>(UnityEngine.GameObject.Find("poster").GetComponent<Vuforia.TrackableBehaviour>());
        }
    }
}
