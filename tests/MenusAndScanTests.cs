/*
 * Starts the app from Splash as the player does, then taps through the heads-up bar's Pumps and
 * Menu popups and the QR scan scene, checking popups, scenes, opened links and log lines. Time
 * passes through Player.Run's seconds command after each tap. These tests never call Player.Main,
 * the only place that turns on real time, so those frames run at once. Film writes a picture for
 * the engine's camera and must come before the tap that starts the camera. Dispose restores the
 * scene statics and removes the picture and the settings a test set.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using StbImageWriteSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Tests
{
    /// <summary>The heads-up bar's Pumps and Menu popups, their links, and the QR scan scene, tapped as a user would.</summary>
    public class MenusAndScanTests : IDisposable
    {
        /// <summary>
        /// The heads-up bar's content, found by the name its root object takes as a clone of its
        /// prefab.
        /// </summary>
        const string Bar = "Popup(Clone)/Content";
        /// <summary>
        /// Popups opened from the bar sit under the popup manager's root object.
        /// </summary>
        const string Menu = "Zalrarix.PopupManager/Popup(Clone)/Content";

        // Splash, Landing and the bar, as the player starts them (with the data of src/, wherever the build is).
        static void Start([CallerFilePath] string here = "")
        {
            // The setting is written only when unset, so a data folder set before is kept.
            // CallerFilePath points it at ../src beside this file.
            if (Environment.GetEnvironmentVariable("ENGINE_DATA_PATH") == null)
                Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", Path.Combine(Path.GetDirectoryName(here), "..", "src"));
            Engine.Reset();
            // Loads the scripts' assembly so that scene types are found by name, as Player.Main
            // does.
            System.Reflection.Assembly.Load("Catalogue");
            Engine.Boot("TALLELOR.Scenes.Splash");
            // Three seconds of frames let Splash pass on to Landing and let the bar appear.
            Player.Run("seconds 3");
        }

        static void Tap(string path, float seconds = 1f)
        {
            Assert.Equal("", Player.Run("tap " + path));
            // Then lets that many seconds of frames pass so transitions and loads finish. The
            // invariant culture writes the decimal point that the seconds command parses.
            Player.Run("seconds " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        static void TapObject(GameObject go)
        {
            // Used for objects whose names repeat among their siblings. The tap goes straight to
            // the object, frames run until the queue is empty, and then one more second passes.
            UnityEngine.Input.QueueTap(go);
            while (UnityEngine.Input.QueuedFrames > 0) Engine.Step();
            Player.Run("seconds 1");
        }

        // The camera films this picture: a QR code holding text, or a blank page when text is null.
        static void Film(string text)
        {
            // A 240 x 240 RGBA picture, all 255 in every channel when text is null. With text,
            // ZXing draws the QR code at the same size with a margin of 2.
            int size = 240;
            byte[] pixels = Enumerable.Repeat((byte)255, size * size * 4).ToArray();
            if (text != null)
                pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = size, Height = size, Margin = 2 } }.Write(text).Pixels;
            string file = Path.Combine(Path.GetTempPath(), "menus-scan-" + Guid.NewGuid().ToString("N") + ".png");
            using (FileStream s = File.Create(file))
                new ImageWriter().WritePng(pixels, size, size, ColorComponents.RedGreenBlueAlpha, s);
            // WebCamTexture.Play reads this setting when it starts, so it must be set before the
            // scan scene starts its camera; Dispose deletes the file.
            Environment.SetEnvironmentVariable("ENGINE_WEBCAM_IMAGE", file);
        }

        // Lets the scan scene's worker thread decode between frames.
        static void Scan(Func<bool> until)
        {
            // Runs at most 600 frames, with a 2 ms sleep after each giving the worker thread real
            // time, since frames here don't wait on the clock. When until stays false, all 600
            // run.
            for (int i = 0; i < 600 && !until(); i++) { Engine.Step(); Thread.Sleep(2); }
        }

        static string ActiveScene() { return SceneManager.GetActiveScene().name; }

        public void Dispose()
        {
            // The next start goes to the landing page again, as a fresh start of the app does.
            TALLELOR.Scenes.Splash.Scene.scene = "TALLELOR.Scenes.Landing";
            TALLELOR.Scenes.Scan.Scene.returnScene = "TALLELOR.Scenes.Landing";
            // Deletes the filmed picture from the temp folder and clears both camera settings that
            // a test may have set.
            string film = Environment.GetEnvironmentVariable("ENGINE_WEBCAM_IMAGE");
            if (film != null) File.Delete(film);
            Environment.SetEnvironmentVariable("ENGINE_WEBCAM_IMAGE", null);
            Environment.SetEnvironmentVariable("ENGINE_CAMERA_PERMISSION", null);
        }

        [Fact]
        public void PumpsOpensAnAccordionOfTheCategoriesAndCloseClosesIt()
        {
            Start();
            Tap(Bar + "/BtnPumps");
            Transform list = Player.FindPath(Menu + "/List").transform;
            var categories = TALLELOR.Data.JSON.data.categories;
            // The list has one entry per category, each labelled with its pumpListName and holding
            // one button per pump under Pumps.
            Assert.Equal(categories.Count, list.childCount);
            Assert.Equal(categories[1].pumpListName, list.GetChild(1).Find("TxtLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(categories[0].pumps.Count, list.GetChild(0).Find("Pumps").childCount);

            TapObject(list.GetChild(0).gameObject);
            // A category's Off object is hidden while the category is open.
            Assert.False(list.GetChild(0).Find("Off").gameObject.activeSelf);
            // The open category pushes the next one down by its pumps (125 a pump).
            Assert.Equal(-100 - 125 * categories[0].pumps.Count, ((RectTransform)list.GetChild(1)).anchoredPosition.y, 1);

            // Opening another closes the first.
            TapObject(list.GetChild(1).gameObject);
            Assert.True(list.GetChild(0).Find("Off").gameObject.activeSelf);
            Assert.False(list.GetChild(1).Find("Off").gameObject.activeSelf);
            // With the first category closed, the second is back at -100. If the first had 3
            // pumps, the second had been at -100 - 375 = -475.
            Assert.Equal(-100, ((RectTransform)list.GetChild(1)).anchoredPosition.y, 1);

            Tap(Menu + "/BtnClose");
            // Closing the only popup removes the manager's root object, so the path finds nothing.
            Assert.Null(Player.FindPath("Zalrarix.PopupManager"));
        }

        [Fact]
        public void APumpChosenInThePumpMenuOpensItsPartScene()
        {
            Start();
            Tap(Bar + "/BtnPumps");
            // Of the objects of one name, a path step picks the i-th, from 0: the first category, its second pump.
            Tap(Menu + "/List/Category(Clone)[0]");
            // Three seconds let the part scene load before its part number is read.
            Tap(Menu + "/List/Category(Clone)[0]/Pumps/BtnPump(Clone)[1]", 3f);

            Assert.Equal(TALLELOR.Data.JSON.data.categories[0].pumps[1].partNumber, TALLELOR.Scenes.Part.Scene.partNumber);
            Assert.Equal("TALLELOR.Scenes.Part", ActiveScene());
        }

        [Fact]
        public void MenuLinksOpenTheirPagesAndTheMenuClosesFromTheBar()
        {
            Start();
            Tap(Bar + "/BtnMenu");
            // Only links opened after this count are compared, so links opened before don't count.
            int opened = Application.openedUrls.Count;
            foreach (string button in new[] { "BtnFindDealer", "BtnDocuments", "BtnChemicalCompatibilityGuide", "BtnPrivacyPolicy", "BtnContact" })
                Tap(Menu + "/" + button, 0.1f);
            Assert.Equal(new[]
            {
                "https://partners.fluidvendor.example/English/directory/",
                "https://www.fluidvendor.example/en-us/tools/document-library",
                "https://www.fluidvendor.example/en-us/tools/chemical-compatibility-guide",
                "https://www.vendorgroup.example/en-us/terms",
                "https://www.fluidvendor.example/en-us/modals/contact",
            }, Application.openedUrls.Skip(opened));

            // A second tap on the bar's Menu button closes the menu popup.
            Tap(Bar + "/BtnMenu");
            Assert.Null(Player.FindPath("Zalrarix.PopupManager"));
        }

        [Fact]
        public void QRScansAPageWithNoCodeWithoutErrorAndBackReturnsToTheSceneItCameFrom()
        {
            Film(null);
            Start();
            string from = ActiveScene();
            // Cleared so the check below proves that BtnQR stored the scene it was tapped from.
            TALLELOR.Scenes.Scan.Scene.returnScene = string.Empty;
            int lines = UnityEngine.Debug.lines.Count;
            int opened = Application.openedUrls.Count;
            Tap(Bar + "/BtnMenu");
            Tap(Menu + "/BtnQR", 3f);

            Assert.Equal("TALLELOR.Scenes.Scan", ActiveScene());
            Assert.Equal(from, TALLELOR.Scenes.Scan.Scene.returnScene);
            // The camera view's material shows the WebCamTexture, and isPlaying proves the scene
            // started the camera.
            Texture shown = GameObject.Find("TALLELOR.Scenes.Scan/Content/CameraView").GetComponent<Renderer>().material.mainTexture;
            Assert.True(((WebCamTexture)shown).isPlaying);

            // All 600 frames run: a blank page must never open a link or log an exception or a
            // failure.
            Scan(() => false);
            Assert.Equal("TALLELOR.Scenes.Scan", ActiveScene());
            Assert.Equal(opened, Application.openedUrls.Count);
            Assert.DoesNotContain(UnityEngine.Debug.lines.Skip(lines), l => l.Contains("Exception") || l.Contains("Failed!"));

            // Two seconds let Back load the scene stored in returnScene.
            Tap("TALLELOR.Scenes.Scan/Content/Canv/BtnBack", 2f);
            Assert.Equal(from, ActiveScene());
        }

        [Fact]
        public void QRWithTheCameraDeniedReturnsToTheLandingPage()
        {
            // The camera permission setting, answered as Denied; the QR tap must leave the app on
            // Landing and not on Scan.
            Environment.SetEnvironmentVariable("ENGINE_CAMERA_PERMISSION", "Denied");
            Start();
            Tap("TALLELOR.Scenes.Landing/Content/Preview/BtnQR", 3f);
            Assert.Equal("TALLELOR.Scenes.Landing", ActiveScene());
        }

        [Fact]
        public void TheScanSceneOpensTheAddressInAFilmedQRCode()
        {
            string url = "https://www.fluidvendor.example/en-us/products/af0805";
            Film(url);
            Start();
            Tap(Bar + "/BtnMenu");
            Tap(Menu + "/BtnQR", 3f);
            Assert.Equal("TALLELOR.Scenes.Scan", ActiveScene());

            // Frames run until the decoded address is the last link opened, or until 600 frames
            // pass; a failed decode is reported by the assert that follows.
            Scan(() => Application.openedUrls.LastOrDefault() == url);
            Assert.Equal(url, Application.openedUrls.LastOrDefault());
        }
    }
}
