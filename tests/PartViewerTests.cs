using Environment = System.Environment;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Lorvora.Animation;
using TMPro;
using Xunit;
using Part = TALLELOR.Scenes.Part.Part;

namespace Tests
{
    /// <summary>The Part scene: a part number's model and data, its views, its clickable parts and popups.</summary>
    public class PartViewerTests
    {
        const string PartScene = "TALLELOR.Scenes.Part";
        const string Sidebar = PartScene + "/Content/Sidebar/";
        const string Modal = "Zalrarix.PopupManager/Popup(Clone)/";

        /// <summary>Starts the app (with the data of src/, wherever the build is) with the Part scene of the part number as the splash's next scene.</summary>
        static Part Open(string partNumber, [CallerFilePath] string here = "")
        {
            if (Environment.GetEnvironmentVariable("ENGINE_DATA_PATH") == null)
                Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", Path.Combine(Path.GetDirectoryName(here), "..", "src"));
            Engine.Reset();
            TALLELOR.Scenes.Part.Scene.partNumber = partNumber;
            TALLELOR.Scenes.Splash.Scene.scene = PartScene;
            Engine.Boot("TALLELOR.Scenes.Splash");
            Player.Run("seconds 3");
            TALLELOR.Scenes.Splash.Scene.scene = "TALLELOR.Scenes.Landing";
            Assert.Equal(PartScene, SceneManager.GetActiveScene().name);
            return GameObject.Find("Pump." + partNumber)?.GetComponent<Part>();
        }

        static void Tap(string path, float seconds = 3)
        {
            Player.Run("tap " + path);
            Player.Run("seconds " + seconds);
        }

        static string Text(Component root, string path) { return root.transform.Find(path).GetComponent<TextMeshProUGUI>().text; }

        static bool On(string button) { return Player.FindPath(Sidebar + button + "/On").activeSelf; }

        static void AssertNear(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

        [Fact]
        public void Opens_ThePartOfItsNumber_WithTheButtonsTitleAndModelsTableOfItsData()
        {
            Part part = Open("AF1230");

            Assert.IsType<TALLELOR.Scenes.Part.Parts.AF1230.Part>(part);
            Assert.Equal(Part.State.INFO, part.state);
            Assert.True(On("BtnReset"));
            Assert.True(Player.FindPath(Sidebar + "BtnParts").activeSelf);
            Assert.True(Player.FindPath(Sidebar + "BtnFlow").activeSelf);
            GameObject hud = TALLELOR.Popups.HeadsUpDisplay.Popup.instance.gameObject;
            Assert.Equal("One-and-a-Half-Inch Air-Operated Diaphragm Pump", Text(hud.transform, "Content/TxtTitle"));
            Assert.Equal("AF1230", Text(hud.transform, "Content/TxtModelNumber"));
            var models = Object.FindObjectOfType<TALLELOR.Scenes.Part.Popups.ModelsModal.Popup>();
            Assert.Equal(1, models.GetDirection());
            var rows = models.GetComponentsInChildren<TALLELOR.Scenes.Part.Popups.ModelsModal.DataRow>();
            Assert.Equal(2, rows.Length);
            Assert.Equal("AF1230-BBB", Text(rows[1], "TxtData.1"));
            Assert.Equal("123 (466)", Text(rows[1], "TxtData.3"));
        }

        [Fact]
        public void PartsFlowAndReset_SwitchTheView_AndMoveTheModelToTheirCameraData()
        {
            Part part = Open("EP20X");
            Transform model = part.transform.Find("Rotator/Model");
            QuickClips explosion = model.Find("Explosion").GetComponent<QuickClips>();
            QuickClips xray = model.Find("Xray").GetComponent<QuickClips>();

            Tap(Sidebar + "BtnParts");
            Assert.Equal(Part.State.PARTS, part.state);
            Assert.True(On("BtnParts"));
            var explosionPart = model.Find("Explosion").GetComponent<TALLELOR.Scenes.Part.ExplosionPart>();
            Assert.Equal(1f, explosionPart.timeAnimation.GetNormalizedTime());
            Assert.True(explosion["Explode"].isPlaying);
            AssertNear(new Vector3(0, -0.25f, 0), model.localPosition);
            Assert.Equal(0.5f, part.rotator.minZoom);
            Assert.Equal(2.5f, part.rotator.maxZoom);

            Tap(Sidebar + "BtnFlow");
            Assert.Equal(Part.State.FLOW, part.state);
            Assert.False(model.Find("Explosion").gameObject.activeSelf);
            Assert.True(xray.gameObject.activeSelf);
            Assert.True(xray["Run"].isPlaying);
            AssertNear(new Vector3(0, 0.1f, 0), model.localPosition);
            // The x-ray clip plays: its time rises over the frames and wraps at its length.
            var times = new System.Collections.Generic.List<float>();
            for (int i = 0; i < 90; i++) { Engine.Step(); times.Add(xray["Run"].time); }
            Assert.True(times[1] > times[0]);
            Assert.Contains(times.Zip(times.Skip(1)), pair => pair.Second < pair.First);
            Assert.All(times, time => Assert.InRange(time, 0f, xray["Run"].length));

            Tap(Sidebar + "BtnReset");
            Assert.Equal(Part.State.INFO, part.state);
            Assert.True(model.Find("Explosion").gameObject.activeSelf);
            Assert.False(xray.gameObject.activeSelf);
            Assert.False(xray["Run"].isPlaying);
            Assert.Equal(0f, explosionPart.timeAnimation.GetNormalizedTime());
            AssertNear(new Vector3(-0.5f, 0, 0), model.localPosition);
            Assert.Equal(1, Object.FindObjectOfType<TALLELOR.Scenes.Part.Popups.ModelsModal.Popup>().GetDirection());
        }

        [Fact]
        public void ADragTurnsTheModelOutOfTheInfoView_AndTheWheelZoomsToTheLimitOfTheView()
        {
            Part part = Open("EP20X");

            Player.Run("drag " + PartScene + "/Content/CameraView 200 0");
            Player.Run("seconds 1");
            Assert.Equal(Part.State.IDLE, part.state);
            Assert.True(part.rotator.transform.localEulerAngles.y > 5f);

            Player.Run("wheel 5");
            Assert.Equal(2f, part.rotator.GetZoom());
            Assert.Equal(2f, part.rotator.transform.localScale.x);
        }

        [Fact]
        public void TappingAClickablePart_HighlightsItAndItsMultiMesh_AndShowsItsDataInThePartModal()
        {
            Part part = Open("AF1230");
            Tap(Sidebar + "BtnParts");
            Transform explosion = part.transform.Find("Rotator/Model/Explosion");

            Tap("Pump.AF1230/Rotator/Model/Explosion/Top", 1);

            Assert.Equal("TALLELOR_Selection_Mat", explosion.Find("Top").GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal("TALLELOR_Selection_Mat", explosion.Find("Bottom").GetComponent<Renderer>().sharedMaterial.name);
            var modal = Object.FindObjectOfType<TALLELOR.Scenes.Part.Popups.PartModal.Popup>();
            Assert.Equal("Air Motor", Text(modal, "Content/ScrollpaneV/Content/TxtName"));
            Assert.Equal("Air Section", Text(modal, "Content/ScrollpaneV/Content/TxtPartsList"));
            Assert.Equal("Qty: 1", Text(modal, "Content/ScrollpaneV/Content/TxtQuantity"));
            Assert.Equal("AF1230-AAA, AF1230-BBB", Text(modal, "Content/ScrollpaneV/Content/TxtModels"));
            Assert.Equal("AM-1230, AM-1231", Text(modal, "Content/ScrollpaneV/Content/TxtPartNumbers"));
            Assert.Equal("Aluminum, Buna-N", Text(modal, "Content/ScrollpaneV/Content/TxtMaterials"));

            // The other half has no MultiMesh: it alone stays lit, and the same modal shows it.
            Tap("Pump.AF1230/Rotator/Model/Explosion/Bottom", 1);
            Assert.NotEqual("TALLELOR_Selection_Mat", explosion.Find("Top").GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal("TALLELOR_Selection_Mat", explosion.Find("Bottom").GetComponent<Renderer>().sharedMaterial.name);
            Assert.Equal("Fluid Section", Text(modal, "Content/ScrollpaneV/Content/TxtName"));
        }

        [Fact]
        public void AClickablePartsBoundsCenter_CountsItsOwnRendererOnce()
        {
            Engine.Reset();
            var go = new GameObject("Housing", typeof(MeshRenderer));
            var child = new GameObject("Bolt", typeof(MeshRenderer));
            child.transform.SetParent(go.transform);
            child.transform.position = new Vector3(3, 0, 0);

            var part = go.AddComponent<TALLELOR.Scenes.Part.ClickablePart>();

            AssertNear(new Vector3(1.5f, 0, 0), part.GetBoundsCenter());
        }

        [Fact]
        public void ADataRowGivenTheEmptyRowOfAPartWithNoRowData_FillsItsFourLabels()
        {
            Engine.Reset();
            var go = new GameObject("DataRow", typeof(RectTransform));
            for (int i = 1; i <= 4; i++)
                new GameObject("TxtData." + i, typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(go.transform);
            var row = go.AddComponent<TALLELOR.Scenes.Part.Popups.ModelsModal.DataRow>();

            row.Init(",,,,");

            Assert.Equal("", Text(row, "TxtData.4"));
        }

        [Fact]
        public void ATapOnAPartWithNoEntryInThePartData_OpensNothing()
        {
            Open("EP20X");
            Tap(Sidebar + "BtnParts");

            Tap("Pump.EP20X/Rotator/Model/Explosion/Housing", 1);

            Assert.Null(Object.FindObjectOfType<TALLELOR.Scenes.Part.Popups.PartModal.Popup>());
        }

        [Fact]
        public void ThePartModalZoom_OpensThePartZoomWithItsKitFinder_AndATapBesideItClosesIt()
        {
            Open("AF1230");
            Tap(Sidebar + "BtnParts");
            Tap("Pump.AF1230/Rotator/Model/Explosion/Top", 1);

            Tap(Modal + "Content/ScrollpaneV/BtnScroll", 1);
            var zoom = Object.FindObjectOfType<TALLELOR.Scenes.Part.Popups.PartZoom.Popup>();
            Assert.Equal("Air Motor", Text(zoom, "Content/ScrollpaneV/Content/TxtName"));
            Tap("Popup(Clone)/Content/BtnKitFinder", 0);
            Assert.Contains("https://www.pumpparts.example/en-us/tools/kit-finder", Application.openedUrls);

            Tap("Popup(Clone)/Blocker", 1);
            Assert.False(zoom);
        }

        [Fact]
        public void TheModelsModalZoom_OpensTheModelsZoomWithTheTableAndItsLink_AndATapBesideItClosesIt()
        {
            Open("PX30P");

            Tap(Modal + "Content/ScrollpaneV/BtnScroll", 1);
            var zoom = Object.FindObjectOfType<TALLELOR.Scenes.Part.Popups.ModelsZoom.Popup>();
            var row = zoom.GetComponentInChildren<TALLELOR.Scenes.Part.Popups.ModelsModal.DataRow>();
            Assert.Equal("PX30P-AAA", Text(row, "TxtData.1"));
            Tap("Popup(Clone)/Content/BtnMoreInformation", 0);
            Assert.Contains("https://www.pumpparts.example/en-us/products/px30p", Application.openedUrls);

            Tap("Popup(Clone)/Blocker", 1);
            Assert.False(zoom);
        }

        [Fact]
        public void Back_LeavesToThePumpsCategory_OrToLandingWhenThePumpDoesNotExitToItsCategory()
        {
            Open("AF1223");
            Tap(Sidebar + "BtnBack");
            Assert.Equal("TALLELOR.Scenes.Category", SceneManager.GetActiveScene().name);
            Assert.Equal("Air-Operated Pumps", TALLELOR.Scenes.Category.Scene.category.name);

            TALLELOR.Data.JSON.Pump pump = TALLELOR.Data.JSON.data.GetPumpByPartNumber("PD20X");
            pump.bExitToCategoryFromPart = false;
            try
            {
                Open("PD20X");
                Tap(Sidebar + "BtnBack");
                Assert.Equal("TALLELOR.Scenes.Landing", SceneManager.GetActiveScene().name);
            }
            finally { pump.bExitToCategoryFromPart = true; }
        }

        [Fact]
        public void APartNumberWithNoModelOrPump_StillSetsUpTheScene_AndBackLeavesToLanding()
        {
            int lines = Debug.lines.Count;
            Assert.Null(Open(""));
            Tap(Sidebar + "BtnReset", 1);
            Tap(Sidebar + "BtnBack");

            Assert.Equal("TALLELOR.Scenes.Landing", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain(Debug.lines.Skip(lines), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void QR_GoesToScan_WithThePartSceneToComeBackTo()
        {
            Open("PF20R");

            Tap(Sidebar + "BtnQR");

            Assert.Equal("TALLELOR.Scenes.Scan", SceneManager.GetActiveScene().name);
            Assert.Equal(PartScene, TALLELOR.Scenes.Scan.Scene.returnScene);
        }

        [Fact]
        public void TP0623S5_HasNoPartsView_AndItsFlowAndResetDriveTheTwoPostPump()
        {
            Part part = Open("TP0623S5");
            TwoPostAnimHandler pump = part.transform.Find("Rotator/AnimHandler").GetComponent<TwoPostAnimHandler>();
            Assert.False(Player.FindPath(Sidebar + "BtnParts").activeSelf);
            Assert.Equal(new Vector2(-173.0f, -775.8f), ((RectTransform)Player.FindPath(Sidebar + "BtnFlow").transform).anchoredPosition);

            Tap(Sidebar + "BtnFlow", 2);
            Assert.Equal(Part.State.FLOW, part.state);
            Assert.True(pump.IsAnimatingGooLine);
            AssertNear(new Vector3(0, 0.1f, 0), part.transform.Find("Rotator/Model").localPosition);

            Tap(Sidebar + "BtnReset", 5);
            Assert.Equal(Part.State.INFO, part.state);
            Assert.False(pump.IsAnimatingGooLine);
            AssertNear(new Vector3(-0.5f, 0, 0), part.transform.Find("Rotator/Model").localPosition);
        }
    }
}
