/*
 * Drives the catalogue app from its first scene with taps through Player.Run, checking cards, rows
 * and texts against the catalogue data that the app loads from the src folder. Each test calls
 * Start, which resets the engine, points the splash scene at Landing, records every scene loaded
 * and waits until Landing is up. WaitFor then follows each tap that changes scene. The constructor
 * points ENGINE_DATA_PATH at src, and Dispose puts back the value from before along with the 1920
 * x 1080 screen, since tests change both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using CategoryData = TALLELOR.Data.JSON;
using Scrollpane = Zalrarix.UI.Scrollpane;

namespace Tests
{
    // Issue 4: the catalogue data, the Landing and Category scenes and the heads-up bar, driven
    // from the Splash scene with taps as a user would.
    public class CatalogueTests : IDisposable
    {
        const string Landing = "TALLELOR.Scenes.Landing";
        const string Category = "TALLELOR.Scenes.Category";
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the setting as it was
        /// before the constructor overwrote it. It is null when the setting was unset, and setting
        /// null again removes it.
        /// </summary>
        readonly string dataPathBefore = Environment.GetEnvironmentVariable("ENGINE_DATA_PATH");
        /// <summary>
        /// Names of the scenes in the order they load, appended by the handler that Start adds; the
        /// card test compares the whole list.
        /// </summary>
        readonly List<string> loaded = new List<string>();

        // The build may lie outside the checkout (BUILD_ROOT), so the data folder is named.
        public CatalogueTests() { Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", Src()); }
        /// <summary>
        /// CallerFilePath fills here with this source file's path at compile time, so src is found
        /// as ../src beside the tests folder wherever the build output lies.
        /// </summary>
        static string Src([CallerFilePath] string here = "") { return Path.Combine(Path.GetDirectoryName(here), "..", "src"); }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", dataPathBefore);
            // One test switches to a portrait 1080 x 1920 screen; this puts the landscape size
            // back for the tests after it.
            Screen.SetResolution(1920, 1080, true);
        }

        /// <summary>
        /// Clears the statics of the Splash and Category scenes before booting, so a choice left by
        /// an earlier test can't send Splash elsewhere.
        /// </summary>
        void Start()
        {
            Engine.Reset();
            TALLELOR.Scenes.Splash.Scene.scene = Landing;
            TALLELOR.Scenes.Category.Scene.category = null;
            SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
            Engine.Boot("TALLELOR.Scenes.Splash");
            WaitFor(Landing);
        }

        static void WaitFor(string scene)
        {
            // Steps up to 600 frames until the scene is active, then 30 more so its objects can
            // set themselves up. If the scene never comes, it returns anyway and the caller's
            // asserts report it.
            for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != scene; i++) Engine.Step();
            Engine.Frames(30);
        }

        static void Tap(string path)
        {
            // Player.Run prints nothing for a tap that found its object and "no object at" plus
            // the path otherwise, so a wrong path fails here with that message.
            Assert.Equal("", Player.Run("tap " + path));
        }

        static string Text(string path)
        {
            // A missing object or a missing label component throws here instead of returning null.
            return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
        }

        static bool PartSceneAskedFor(int fromLine)
        {
            // True when the Part scene is active or when any log line written after fromLine names
            // it in quotes, so the request counts even when that scene does not become active.
            return SceneManager.GetActiveScene().name == "TALLELOR.Scenes.Part"
                || Debug.lines.Skip(fromLine).Any(l => l.Contains("'TALLELOR.Scenes.Part'"));
        }

        [Fact]
        public void Landing_ShowsOneCardPerCategoryInTheOrderOfCategoriesOrder()
        {
            Start();

            CategoryData data = CategoryData.data;
            Transform list = GameObject.Find(Landing + "/Content/ScrollpaneV/Content").transform;
            // One card per entry of categoriesOrder, whose values index into categories.
            Assert.Equal(data.categoriesOrder.Length, list.childCount);
            for (int i = 0; i < list.childCount; i++)
            {
                CategoryData.Category category = data.categories[data.categoriesOrder[i]];
                string card = Landing + "/Content/ScrollpaneV/Content/Item." + category.previewName;
                // The i-th child must be the very object found by the card's name, so this checks
                // the order and not only that the card is there.
                Assert.Equal(list.GetChild(i).gameObject, GameObject.Find(card));
                Assert.Equal(category.previewName, Text(card + "/TxtCategoryName"));
                Assert.Equal(category.description, Text(card + "/TxtCategoryDescription"));
            }
        }

        [Fact]
        public void Landing_CardOpensItsCategoryThroughSplash_BackReturnsToLanding()
        {
            Start();
            CategoryData.Category piston = CategoryData.data.categories.Single(c => c.name == "Piston Pumps");

            Tap(Landing + "/Content/ScrollpaneV/Content/Item.Piston Pumps");
            WaitFor(Category);

            // The card goes back through Splash to reach Category, so Splash appears twice.
            Assert.Equal(new[] { "TALLELOR.Scenes.Splash", Landing, "TALLELOR.Scenes.Splash", Category }, loaded);
            Assert.Equal(piston.previewName, Text(Category + "/Content/Preview/TxtProductName"));
            Assert.Equal(piston.previewDescription, Text(Category + "/Content/Preview/TxtProductDescription"));
            Transform rows = GameObject.Find(Category + "/Content/ScrollpaneV/Content").transform;
            // Rows are named "Items." plus the pump name, in the order of the category's pumps;
            // pumps[1] below needs at least two pumps.
            Assert.Equal(piston.pumps.Select(p => "Items." + p.name), rows.Cast<Transform>().Select(t => t.name));
            Assert.Equal(piston.pumps[1].description, Text(Category + "/Content/ScrollpaneV/Content/Items." + piston.pumps[1].name + "/TxtPartDescription"));

            Tap(Category + "/Content/Preview/BtnBack");
            WaitFor(Landing);
            Assert.Equal(Landing, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void Category_RowAsksForThePartSceneWithItsPartNumber()
        {
            Start();
            Tap(Landing + "/Content/ScrollpaneV/Content/Item.Piston Pumps");
            WaitFor(Category);
            // Only log lines written after this count are searched, so a request from before the
            // tap can't pass the test.
            int line = Debug.lines.Count;

            Tap(Category + "/Content/ScrollpaneV/Content/Items.Air-Driven Piston Pump");
            WaitFor("TALLELOR.Scenes.Part");

            Assert.Equal("PP30A", TALLELOR.Scenes.Part.Scene.partNumber);
            Assert.True(PartSceneAskedFor(line));
        }

        [Fact]
        public void Landing_LearnMoreAsksForEP20X_QROpensScanThatReturnsToLanding()
        {
            Start();
            int line = Debug.lines.Count;
            Tap(Landing + "/Content/Preview/BtnLearnMore");
            WaitFor("TALLELOR.Scenes.Part");
            Assert.Equal("EP20X", TALLELOR.Scenes.Part.Scene.partNumber);
            Assert.True(PartSceneAskedFor(line));

            // Resets the engine and comes back to Landing for the QR half of the test.
            Start();
            // Cleared so the last assert proves the QR button stored Landing as the scene to come
            // back to.
            TALLELOR.Scenes.Scan.Scene.returnScene = "";
            Tap(Landing + "/Content/Preview/BtnQR");
            WaitFor("TALLELOR.Scenes.Scan");
            Assert.Equal("TALLELOR.Scenes.Scan", SceneManager.GetActiveScene().name);
            Assert.Equal(Landing, TALLELOR.Scenes.Scan.Scene.returnScene);
        }

        [Fact]
        public void Landing_LaysOutForTheScreenSize_AndScrollsWithItsScrollbar()
        {
            Start();
            RectTransform content = (RectTransform)GameObject.Find(Landing + "/Content").transform;
            Scrollpane scrollpane = GameObject.Find(Landing + "/Content/ScrollpaneV").GetComponent<Scrollpane>();
            // At a 1920 x 1080 screen the content is 3840 x 2160 units, and the scrollpane's page
            // is that height less 230.
            Assert.Equal(new Vector2(3840, 2160), content.sizeDelta);
            Assert.Equal(2160 - 230, scrollpane.pageSize);

            // A portrait screen: the short side still shows 2160 units.
            Screen.SetResolution(1080, 1920, true);
            // Two frames let the scene notice the new size and lay itself out again.
            Engine.Frames(2);
            Assert.Equal(new Vector2(2160, 3840), content.sizeDelta);
            Assert.Equal(3840 - 230, scrollpane.pageSize);
            Assert.True(scrollpane.GetEnableDrag());

            Assert.Equal("", Player.Run("drag " + Landing + "/Content/ScrollpaneV/Content/Item.Piston Pumps 0 300"));
            // Sixty frames let the smooth scroll settle before its percent is read.
            Engine.Frames(60);
            float percent = scrollpane.GetSmoothPercent();
            // Each resize swaps in a new Scrollbar component.
            TALLELOR.UI.Scrollbar scrollbar = GameObject.Find(Landing + "/Content/Scrollbar").GetComponent<TALLELOR.UI.Scrollbar>();
            Assert.InRange(percent, 0.1f, 1f);
            Assert.Equal(percent, scrollbar.GetSlider().GetPercent(), 3);
            // The content is 4 x 990 = 3960 units high against a 3840 - 230 = 3610 page, which
            // leaves 350 units to scroll. A percent of 0.5 puts its y at 175, checked to one
            // decimal.
            Assert.Equal(percent * (4 * 990 - (3840 - 230)), GameObject.Find(Landing + "/Content/ScrollpaneV/Content").transform.localPosition.y, 1);
        }

        [Fact]
        public void MissingCategoryJson_IsReportedByTALLELORDataJSON()
        {
            // The private static cache of loaded data. Clearing it makes the next read of data
            // load the files again, here from the empty folder.
            FieldInfo cache = typeof(CategoryData).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static);
            string empty = Path.Combine(Path.GetTempPath(), "catalogue-empty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(empty);
            Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", empty);
            cache.SetValue(null, null);
            int line = Debug.lines.Count;
            try
            {
                Start();
                // The logged error is the message of an ArgumentNullException for a null 'bytes'
                // argument, and data stays null afterwards.
                Assert.Contains("[Error] Value cannot be null. (Parameter 'bytes')", Debug.lines.Skip(line));
                Assert.Null(CategoryData.data);
            }
            finally
            {
                // Cleared again so later tests load the real data from src instead of keeping this
                // null result.
                cache.SetValue(null, null);
            }
        }

        [Fact]
        public void HeadsUpDisplay_IsKeptAcrossScenes_PumpsButtonOpensThePumpMenuPopup()
        {
            Start();
            var hud = TALLELOR.Popups.HeadsUpDisplay.Popup.instance;
            // The engine's objects convert to false once destroyed, so this and Assert.False(menu)
            // below test whether the object is still alive.
            Assert.True(hud);
            Tap(Landing + "/Content/ScrollpaneV/Content/Item.Electric Pumps");
            WaitFor(Category);
            // It is the same instance after the scene change, so the bar is kept across scene
            // loads and not made again.
            Assert.Same(hud, TALLELOR.Popups.HeadsUpDisplay.Popup.instance);
            Assert.True(hud);

            // The bar is a root object, so its own name begins the path.
            Tap(hud.name + "/Content/BtnPumps");
            Engine.Frames(30);
            Assert.Equal(1, TALLELOR.PopupManager.GetPopupCount());
            var menu = Assert.IsType<TALLELOR.Popups.PumpMenu.Popup>(TALLELOR.PopupManager.GetPopup(0));

            Tap("Zalrarix.PopupManager/" + menu.name + "/Content/BtnClose");
            Engine.Frames(30);
            Assert.Equal(0, TALLELOR.PopupManager.GetPopupCount());
            Assert.False(menu);
            // Closing the last popup also removes the popup manager's root object.
            Assert.Null(GameObject.Find("Zalrarix.PopupManager"));
        }
    }
}
