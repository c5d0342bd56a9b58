/*
 * Checks navigation between screens and the features tied to them: the state and header each
 * screen sets, the Back stack, the capture button for screenshots and user targets, the camera
 * controls, the Home banners, the phone number in Settings, the gallery gestures and the
 * orientation triggers. Each test waits a second after boot, reaches screens with ScreenManager
 * ReloadScreen presses, and reads results from App.Line, App.Show, LRCommon and the files the app
 * writes. Touch commands give a phase and position per finger. Swipe and Pinch wrap the sequences
 * used most.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Screens, Home banners, Settings, gallery and the live view buttons.</summary>
public class ScreenTests
{
    [Fact]
    public void ScreensSetStateLabelArrowAndCamera()
    {
        using (var app = new App())
        {
            // The scanning screen is expected to turn the camera on and show the back arrow in
            // place of the menu icon.
            app.Run("wait 1", "press ScreenManager ReloadScreen ScanningQR", "wait 0.2");
            Assert.Equal(LRCommon.LR_STATES.SCANNINGQR, LRCommon.LR_CURRENT_STATE);
            Assert.Contains("camera: on", app.Show());
            Assert.Equal("MenuArrow  arrow", app.Line("MenuArrow"));
            Assert.Equal("MessageLabel  text=\"ScanningQR\" alpha=1", app.Line("MessageLabel"));

            // Both screens turn the camera off, and the loop leaves Help as the current state.
            foreach (string screen in new[] { "Settings", "Help" })
            {
                app.Run("press ScreenManager ReloadScreen " + screen, "wait 0.2");
                Assert.NotNull(app.Line(screen));
                Assert.Contains("camera: off", app.Show());
            }
            Assert.Equal(LRCommon.LR_STATES.HELP, LRCommon.LR_CURRENT_STATE);

            app.Run("press ScreenManager Back", "press ScreenManager Back", "wait 0.2");
            Assert.Equal(LRCommon.LR_STATES.HOME, LRCommon.LR_CURRENT_STATE);
            Assert.NotNull(app.Line("Home"));
            Assert.Equal("MenuArrow  menu", app.Line("MenuArrow"));
        }
    }

    [Fact]
    public void BackWalksTheStackBackToHome()
    {
        using (var app = new App())
        {
            // Brands, the first brand's catalog and that catalog's first product are opened in
            // turn, stacking three screens above Home.
            app.Run("wait 1", "press ScreenManager ReloadScreen Brands", "wait 3", "press ProductItem(Clone) ButtonClick", "wait 3",
                "press ProductItem(Clone) ButtonClick", "wait 0.1");
            Assert.Equal(LRCommon.LR_STATES.PRODUCT, LRCommon.LR_CURRENT_STATE);
            app.Run("press ScreenManager Back", "wait 0.1");
            Assert.Equal(LRCommon.LR_STATES.CATALOG, LRCommon.LR_CURRENT_STATE);
            // Back to Brands waits 3 s because the brand list is expected to load again, showing
            // its two entries.
            app.Run("press ScreenManager Back", "wait 3");
            Assert.Equal(LRCommon.LR_STATES.BRANDS, LRCommon.LR_CURRENT_STATE);
            Assert.Equal(2, app.Show().Split("ProductItem(Clone)").Length - 1);
            app.Run("press ScreenManager Back", "wait 0.1");
            Assert.Equal(LRCommon.LR_STATES.HOME, LRCommon.LR_CURRENT_STATE);
            Assert.NotNull(app.Line("Home"));
        }
    }

    [Fact]
    public void ScreenshotOnAndroidGoesToTheGalleryFolder()
    {
        // The Android gallery path is absolute and outside the test's temp folders, so it is
        // emptied first to let Single find exactly the new shot.
        string gallery = "/storage/emulated/0/DCIM/SybeTec/";
        if (Directory.Exists(gallery)) Directory.Delete(gallery, true);
        using (var app = new App())
        {
            app.Run("wait 1");
            // No capture button exists before a scene is loaded.
            Assert.Null(app.Line("CaptureButton"));
            app.Scan("scene1");
            Assert.NotNull(app.Line("CaptureButton"));
            // A short 0.3 s press is expected to take a screenshot into the gallery folder, open
            // it by URL, leave nothing in the persistent folder and end with the canvas on.
            string log = app.Run("press CaptureButton ButtonPressed", "wait 0.3", "press CaptureButton ButtonReleased", "wait 2");
            string shot = Directory.GetFiles(gallery).Single();
            Assert.Matches("SybeTec_[0-9]+\\.png$", shot);
            Assert.Contains("OpenURL: " + shot, log);
            Assert.Empty(Directory.GetFiles(app.Persistent, "SybeTec_*"));
            Assert.Contains("canvas on", app.Line("Canvas"));
        }
    }

    [Fact]
    public void ScreenshotOnIosStaysInThePersistentFolder()
    {
        using (var app = new App(platform: "IPhonePlayer"))
        {
            app.Scan("scene1");
            string log = app.Run("press CaptureButton ButtonPressed", "press CaptureButton ButtonReleased", "wait 2");
            string shot = Directory.GetFiles(app.Persistent, "SybeTec_*.png").Single();
            // The log writes the path with forward slashes, so backslashes are swapped to match it
            // on Windows.
            Assert.Contains("Screenshot saved at: " + shot.Replace('\\', '/'), log);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(shot).Take(4));
        }
    }

    [Fact]
    public void HoldingTheCaptureButtonBuildsATargetThatShowsTheScene()
    {
        using (var app = new App(platform: "IPhonePlayer"))
        {
            app.Scan("scene1");
            // A 1.5 s hold is expected to build no user target.
            string log = app.Run("press CaptureButton ButtonPressed", "wait 1.5", "press CaptureButton ButtonReleased", "wait 0.2");
            Assert.DoesNotContain("Built user defined target", log);
            // A 2.5 s hold with no camera picture reports the missing picture instead of building
            // a target.
            Assert.Contains("No camera picture", app.Run("press CaptureButton ButtonPressed", "wait 2.5", "press CaptureButton ButtonReleased"));

            // With the poster picture on the camera, the long hold is expected to build a clone of
            // UserDefinedTarget. Only one file of the screenshot name pattern is left after all
            // the holds.
            app.Run("camera " + App.Picture("poster"), "press CaptureButton ButtonPressed", "wait 2.5", "press CaptureButton ButtonReleased", "wait 0.2");
            Assert.Equal("UserDefinedTarget(Clone)  target=UserDefinedTarget NOT_FOUND", app.Line("UserDefinedTarget(Clone)"));
            Assert.Single(Directory.GetFiles(app.Persistent, "SybeTec_*"));
            // The new target drives the scene as the poster did: tracking it shows the model and
            // losing it hides the model.
            app.Run("track UserDefinedTarget TRACKED");
            Assert.Contains("renderer on", app.Line("Model"));
            app.Run("track UserDefinedTarget NOT_FOUND");
            Assert.Contains("renderer off", app.Line("Model"));
        }
    }

    [Fact]
    public void SwapCameraAndResumeStopACameraNotInitialised()
    {
        using (var app = new App())
        {
            // A swap before the scanner has started the camera leaves the camera off, still
            // reading CAMERA_BACK.
            app.Run("wait 1", "press ARCamera SwapCamera");
            Assert.Contains("camera: off CAMERA_BACK", app.Show());
            // With the camera on, the swap moves it to the front while the focus mode stays
            // continuous autofocus.
            app.Run("press ScreenManager ReloadScreen ScanningQR", "wait 0.2", "press ARCamera SwapCamera");
            Assert.Contains("camera: on CAMERA_FRONT", app.Show());
            Assert.Equal(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, Vuforia.CameraDevice.Instance.CurrentFocusMode);
            // Swapping back, then pausing and resuming, brings the camera on again at CAMERA_BACK.
            app.Run("press ARCamera SwapCamera", "pause", "resume");
            Assert.Contains("camera: on CAMERA_BACK", app.Show());

            // Leaving the scanner and coming back, then pausing and resuming at once, is expected
            // to end with the camera off.
            app.Run("press ScreenManager ReloadScreen Home", "press ScreenManager ReloadScreen ScanningQR", "pause", "resume", "wait 0.2");
            Assert.Contains("camera: off", app.Show());
        }
    }

    [Fact]
    public void FrontCameraFallsBackToNormalFocus()
    {
        using (var app = new App())
        {
            // After the swap to the front, reloading the scanner restarts the camera there. The
            // test expects NORMAL focus on the front camera rather than continuous autofocus.
            app.Run("wait 1", "press ScreenManager ReloadScreen ScanningQR", "wait 0.2", "press ARCamera SwapCamera",
                "press ScreenManager ReloadScreen ScanningQR", "wait 0.2");
            Assert.Equal(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_NORMAL, Vuforia.CameraDevice.Instance.CurrentFocusMode);
        }
    }

    /// <summary>
    /// Sends one horizontal swipe at y=500 and returns the banner line. From 800 to 300 moves
    /// forward and from 300 to 800 moves back, while the 100-pixel move from 300 to 400 is expected
    /// to change nothing.
    /// </summary>
    static string Swipe(App app, int from, int to)
    {
        app.Run("touch Began " + from + " 500", "wait 0.1", "touch Ended " + to + " 500", "wait 0.1");
        return app.Line("Banner");
    }

    [Fact]
    public void BannersRotateAndSwipeBothWaysWithWrap()
    {
        using (var app = new App())
        {
            app.Run("wait 1");
            Assert.Contains("image=banner1.png", app.Line("Banner"));
            // Seven seconds after boot the first rotation has shown banner2.
            app.Run("wait 6");
            Assert.Contains("image=banner2.png", app.Line("Banner"));
            // Forward from banner2 gives banner3, forward again wraps to banner1, and back from
            // banner1 wraps to banner3.
            Assert.Contains("image=banner3.png", Swipe(app, 800, 300));
            Assert.Contains("image=banner1.png", Swipe(app, 800, 300));
            Assert.Contains("image=banner3.png", Swipe(app, 300, 800));
            Assert.Contains("image=banner3.png", Swipe(app, 300, 400));
            app.Run("press ScreenManager ReloadScreen Settings", "wait 1", "press ScreenManager Back", "wait 8");
            Assert.Contains("image=banner1.png", app.Line("Banner"));
        }
    }

    [Fact]
    public void FailedPromotionsShowNoInternetAndRetry()
    {
        string saved = null;
        // The promotions list is removed before boot so the first load fails. Its text is kept so
        // it can be put back later.
        using (var app = new App(editServerData: data =>
        {
            saved = File.ReadAllText(Path.Combine(data, "get/0/promotions"));
            File.Delete(Path.Combine(data, "get/0/promotions"));
        }))
        {
            app.Run("wait 1");
            Assert.Contains("image=noInternet", app.Line("Banner"));
            // A swipe while there are no banners must not log an exception.
            Assert.DoesNotContain("Exception", app.Run("touch Began 800 500", "wait 0.1", "touch Ended 300 500", "wait 0.1"));
            // The list is put back at about 1.2 s. The banner is still failed at about 6.2 s and
            // loaded by about 12.2 s, which fits the 10 s retry noted below.
            File.WriteAllText(Path.Combine(app.ServerData, "get/0/promotions"), saved);
            app.Run("wait 5");
            Assert.Contains("image=noInternet", app.Line("Banner"));
            app.Run("wait 6");
            Assert.Contains("image=banner1.png", app.Line("Banner"));
        }
        string image = null;
        // Here the list loads but banner2's file is hidden, so loading the banners fails until it
        // is moved back at about 4 s.
        using (var app = new App(editServerData: data => { image = Path.Combine(data, "images/banner2.png"); File.Move(image, image + ".x"); }))
        {
            app.Run("wait 3");
            File.Move(image + ".x", image);
            // The retry loads all three 10 s after the failure and then rotates every 7 s.
            app.Run("wait 15");
            // At about 19 s, the retry (about 10 s) plus one 7 s rotation shows banner2. Four
            // seconds later the next rotation has not come yet.
            Assert.Contains("image=banner2.png", app.Line("Banner"));
            app.Run("wait 4");
            Assert.Contains("image=banner2.png", app.Line("Banner"));
        }
    }

    [Fact]
    public void SettingsValidatesAndKeepsThePhoneNumber()
    {
        string persistent;
        // The first app saves a number into its persistent folder, and the second app boots on the
        // same folder to show that the number was kept.
        using (var app = new App())
        {
            persistent = app.Persistent;
            app.Run("wait 1", "press ScreenManager ReloadScreen Settings", "wait 0.2");
            Assert.Equal("ViewerType  text=\"Generic Cardboard (Default)\" alpha=1", app.Line("ViewerType"));
            // With no saved number, the field shows the 07xxxxxxxx pattern and the validation
            // message is up.
            Assert.Equal("PhoneField  field=\"07xxxxxxxx\"", app.Line("PhoneField"));
            Assert.NotNull(app.Line("PhoneValidationMsg"));
            app.Run("press Settings ValidateandSavePhone 0712345678");
            Assert.Null(app.Line("PhoneValidationMsg"));
            // A nine-digit number brings the message back. The second app still shows the earlier
            // valid number, so the invalid one was not saved.
            app.Run("press Settings ValidateandSavePhone 071234567");
            Assert.NotNull(app.Line("PhoneValidationMsg"));
        }
        using (var app = new App(persistent: persistent))
        {
            app.Run("wait 1", "press ScreenManager ReloadScreen Settings", "wait 0.2");
            Assert.Equal("PhoneField  field=\"0712345678\"", app.Line("PhoneField"));
            Assert.Equal("PhoneDisplay  field=\"0712345678\"", app.Line("PhoneDisplay"));
            Assert.Null(app.Line("PhoneValidationMsg"));
        }
    }

    /// <summary>
    /// Puts fingers down at x=400 and x=600 (y=800), then each round moves them step pixels apart,
    /// or together when step is negative, and returns the gallery image line.
    /// </summary>
    static string Pinch(App app, int times, int step)
    {
        app.Run("touch Began 400 800 ; Began 600 800", "wait 0.1");
        for (int i = 0; i < times; i++) app.Run("touch Moved 400 800 " + -step + " 0 ; Moved 600 800 " + step + " 0", "wait 0.1");
        return app.Line("GalleryImage");
    }

    [Fact]
    public void GallerySwipesWithoutWrapZoomsBetweenOneAndSixPansAndResets()
    {
        using (var app = new App())
        {
            app.Run("wait 1", "press ImageSliderCanvas DisplayImageCanvas", "wait 0.1");
            Assert.Contains("image=gallery0", app.Line("GalleryImage"));
            // Swiping back from the first image stays on gallery0, so the gallery does not wrap.
            app.Run("touch Began 300 500", "wait 0.1", "touch Ended 800 500", "wait 0.1");
            Assert.Contains("image=gallery0", app.Line("GalleryImage"));
            // Three forward swipes from gallery0 stop at gallery2, so the gallery is expected to
            // end there.
            for (int i = 0; i < 3; i++) app.Run("touch Began 800 500", "wait 0.1", "touch Ended 300 500", "wait 0.1");
            Assert.Contains("image=gallery2", app.Line("GalleryImage"));

            // Eighty rounds of 10 px apart are enough to reach the zoom cap of 6.
            Assert.Contains("scale=6 ", Pinch(app, 80, 10));
            // At scale 6, a finger delta of (10, 5) moves the offset by (54, 27), which is 5.4
            // times the delta.
            app.Run("touch Moved 500 800 10 5", "wait 0.1");
            Assert.Contains("offset=(54, 27)", app.Line("GalleryImage"));
            // The same pinch inward brings the scale back down. Only the start of the line is
            // checked.
            Assert.StartsWith("GalleryImage  image=", Pinch(app, 80, -10));
            // After zooming out, a forward swipe still shows gallery2, the last image.
            app.Run("touch Began 800 500", "wait 0.1", "touch Ended 300 500", "wait 0.1");
            Assert.StartsWith("GalleryImage  image=gallery2", app.Line("GalleryImage"));

            // A small zoom followed by a touch Ended with a fifth value of 2 must leave the image
            // line in its usual form.
            Pinch(app, 5, 10);
            app.Run("touch Ended 500 800 0 0 2", "wait 0.1");
            Assert.StartsWith("GalleryImage  image=", app.Line("GalleryImage"));
            app.Run("press ImageSliderCanvas CloseImageSlider");
            Assert.Null(app.Line("GalleryImage"));
        }
    }

    [Fact]
    public void OrientationTriggersFireOnceAChange()
    {
        using (var app = new App())
        {
            // The orientation changes every 0.5 s: to LandscapeLeft, LandscapeRight, Portrait,
            // then LandscapeRight. The step between the two landscape sides adds no trigger, and
            // the test expects an OnPortrait before the first change, giving four triggers.
            app.Run("wait 0.5", "orientation LandscapeLeft", "wait 0.5", "orientation LandscapeRight", "wait 0.5", "orientation Portrait", "wait 0.5",
                "orientation LandscapeRight", "wait 0.5");
            Assert.Contains("triggers=OnPortrait,OnLandscape,OnPortrait,OnLandscape", app.Line("Canvas"));
        }
    }
}
