/*
 * Drives the Zalrarix controls with queued input on the test engine and checks the numbers they
 * reach. These cover model and camera turning, pinch and wheel zoom, coasting after a drag, scroll
 * panes, swipes, sliders, both touch keyboards and their tab order, grid pathfinding, joystick
 * reading, popup stacking and rounding helpers. Start resets the world and builds the app instance
 * and a camera; most tests then queue input and step frames. RunQueued and Coast wrap the common
 * frame sequences, and Turn folds angles for comparison. The expected values follow from the 1080
 * px screen height and the 2160 unit canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Button = Zalrarix.UI.Button;

namespace Tests
{
    public class ZalrarixControlsTests
    {
        /// <summary>Receives the swiper's callbacks by message.</summary>
        public class SwipeReceiver : MonoBehaviour
        {
            /// <summary>
            /// Each OnSwipe message appends its direction string, so the list keeps arrival order.
            /// </summary>
            public readonly List<string> directions = new List<string>();
            public void OnSwipe(string direction) { directions.Add(direction); }
        }

        // The app's start (Zalrarix input, time, screen size) and a camera 10 units in front of
        // the origin, as in the scenes.
        static Camera Start()
        {
            Engine.Reset();
            TALLELOR.GameInstance.Instance();
            Camera cam = new GameObject("Camera").AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 0, -10);
            return cam;
        }

        /// <summary>
        /// Steps until the queued input frames are used up, then one more step so the control also
        /// handles the frame after the last queued one.
        /// </summary>
        static void RunQueued()
        {
            while (Input.QueuedFrames > 0) Engine.Step();
            Engine.Step();
        }

        /// <summary>
        /// A moved touch on row 540, the middle of the 1080 px screen; only x varies, so pinches
        /// here spread horizontally.
        /// </summary>
        static Touch Finger(int id, float x) { return new Touch { fingerId = id, position = new Vector2(x, 540), phase = TouchPhase.Moved }; }

        // Drags on target by (dx, dy) px over the given frames and returns how far the first frame
        // after the release carries the value read; then lets the coasting end. That frame moves
        // at the mean of the last three: two drag frames and the release frame, which moves 0.
        static float Coast(GameObject target, System.Func<float> read, float dx, float dy, int steps)
        {
            Input.QueueDrag(target, dx, dy, steps);
            // steps + 2 frames carry the drag and its release; the single step after the read is
            // the first coast frame.
            Engine.Frames(steps + 2);
            float atRelease = read();
            Engine.Step();
            float coast = read() - atRelease;
            // Draining the queue and 300 free frames let the coast die out, so the next drag
            // starts from rest.
            RunQueued();
            Engine.Frames(300);
            return coast;
        }

        /// <summary>
        /// Folds any angle, negative ones too, into -180..180: 350 gives (350 + 540) % 360 - 180 =
        /// -10, and -10 gives (530 % 360) - 180 = -10.
        /// </summary>
        static float Turn(float degrees) { return (degrees % 360 + 540) % 360 - 180; }

        [Fact]
        public void Rotator3D_DragOnAPartTurnsTheModelAndAPinchZoomsWithinTheLimits()
        {
            Camera cam = Start();
            GameObject part = new GameObject("Part", typeof(BoxCollider));
            Button button = part.AddComponent<Button>();
            var rotator = new GameObject("Rotator").AddComponent<Zalrarix.Rotator3D>();
            rotator.cam = cam;
            rotator.rotationTarget = Zalrarix.Rotator3D.RotationTarget.Object;
            // With turning around X off, the drag below only changes yaw.
            rotator.bRotateAroundAxisX = false;
            rotator.Init();
            // The drag below starts on the part, whose button is the rotator's pointer target.
            rotator.SetPointerTargets(new[] { button });

            // 200 px over five frames; at 1080 px high against 2160 units, 40 px turn 10 degrees.
            Input.QueueDrag(part, 200, 0);
            Engine.Frames(6);
            // 200 px at 40 px per 10 degrees is 50 degrees, turning the object to -50, which
            // eulerAngles reads as 310.
            Assert.Equal(310f, rotator.transform.eulerAngles.y, 2);
            // The queued release has to run out before touches are set by hand.
            RunQueued();

            // A second finger spreading away: past maxZoom (2) the pinch is damped and held under
            // maxZoomStop (2.5); let go, the zoom springs back to 2.
            Physics.underFinger = part;
            // One finger first, so the second arrives as a new touch and the pinch starts with the
            // fingers 120 px apart.
            Input.SetTouches(Finger(0, 900));
            Engine.Frames(2);
            Input.SetTouches(Finger(0, 900), Finger(1, 1020));
            Engine.Frames(2);
            // The fingers are now 720 px apart, six times the start distance.
            Input.SetTouches(Finger(0, 600), Finger(1, 1320));
            Engine.Step();
            Assert.True(rotator.IsZooming());
            Assert.InRange(rotator.GetZoom(), 2.01f, 2.5f);
            // Spreading to 1920 px still keeps the zoom below maxZoomStop.
            Input.SetTouches(Finger(0, 0), Finger(1, 1920));
            Engine.Step();
            Assert.InRange(rotator.GetZoom(), 2.01f, 2.5f);

            // With no touches the pinch ends, and 120 frames give the spring-back time to settle
            // on 2.
            Input.SetTouches();
            Engine.Frames(120);
            Assert.Equal(2f, rotator.GetZoom(), 2);
            // For an Object target the zoom is the model's local scale.
            Assert.Equal(rotator.GetZoom(), rotator.transform.localScale.x);
        }

        [Fact]
        public void Cylinder3D_DragOrbitsTheCameraAndTheWheelZoomsToTheLimit()
        {
            Camera cam = Start();
            // The camera stands 4 units from the focus, the orbit radius checked below.
            cam.transform.position = new Vector3(0, 0, -4);
            var cylinder = new GameObject("Cylinder").AddComponent<Zalrarix.Cylinder3D>();
            cylinder.Init(cam, Vector3.zero);

            Input.QueueDrag(cylinder.gameObject, 200, 0);
            Engine.Frames(6);
            // The same 200 px turn 50 degrees, now of the camera around the origin and in the
            // positive sense, against -50 for the object above.
            Assert.Equal(50f, cam.transform.eulerAngles.y, 2);
            // Orbiting keeps the camera's distance from the focus.
            Assert.Equal(4f, Vector3.Distance(cam.transform.position, Vector3.zero), 3);
            RunQueued();

            // A wheel step of 5 drives the zoom to its limit: GetZoom(false) reads 2 and the
            // camera ends 2 units from the focus.
            Input.SetAxis("Mouse ScrollWheel", 5f);
            Engine.Step();
            Input.SetAxis("Mouse ScrollWheel", 0f);
            Engine.Step();
            Assert.Equal(2f, cylinder.GetZoom(false));
            Assert.Equal(2f, Vector3.Distance(cam.transform.position, Vector3.zero), 3);
        }

        [Fact]
        public void Rotator3DAndCylinder3D_CoastAtTheSpeedOfTheLastDragFrames_AlsoWithNoTargetFrameRate()
        {
            // 80 px a frame turn 20 degrees a frame, 40 px 10; the second, shorter drag comes with
            // the frame rate left to the device. The coast starts at 2/3 of that (see Coast).
            Camera cam = Start();
            GameObject part = new GameObject("Part", typeof(BoxCollider));
            var rotator = new GameObject("Rotator").AddComponent<Zalrarix.Rotator3D>();
            rotator.cam = cam;
            rotator.rotationTarget = Zalrarix.Rotator3D.RotationTarget.Object;
            rotator.Init();
            rotator.SetPointerTargets(new[] { part.AddComponent<Button>() });
            System.Func<float> yaw = () => rotator.transform.eulerAngles.y;
            // 400 px over five frames is 80 px, 20 degrees, a frame; the object turns the negative
            // way, so the coast is -20 * 2 / 3.
            Assert.Equal(-20f * 2 / 3, Turn(Coast(part, yaw, 400, 0, 5)), 1);
            Application.targetFrameRate = -1;
            // 120 px over three frames is 40 px, 10 degrees, a frame, giving a coast of -10 * 2 /
            // 3 with targetFrameRate at -1.
            Assert.Equal(-10f * 2 / 3, Turn(Coast(part, yaw, 120, 0, 3)), 1);

            cam = Start();
            cam.transform.position = new Vector3(0, 0, -4);
            var cylinder = new GameObject("Cylinder").AddComponent<Zalrarix.Cylinder3D>();
            cylinder.Init(cam, Vector3.zero);
            part = new GameObject("Part", typeof(BoxCollider));
            cylinder.SetPointerTargets(new[] { part.AddComponent<Button>() });
            yaw = () => cam.transform.eulerAngles.y;
            // The orbiting camera turns the positive way, so the expected signs flip from the
            // rotator's.
            Assert.Equal(20f * 2 / 3, Turn(Coast(part, yaw, 400, 0, 5)), 1);
            Application.targetFrameRate = -1;
            Assert.Equal(10f * 2 / 3, Turn(Coast(part, yaw, 120, 0, 3)), 1);
        }

        [Fact]
        public void Rotator3D_ResettingTheCameraKeepsItsClampedPitch()
        {
            Camera cam = Start();
            // The camera is pitched 30 degrees and placed 10 units back along its view, so it
            // looks at the origin.
            cam.transform.rotation = Quaternion.AngleAxis(30, Vector3.right);
            cam.transform.position = cam.transform.rotation * new Vector3(0, 0, -10);
            var rotator = new GameObject("Rotator").AddComponent<Zalrarix.Rotator3D>();
            rotator.rotationTarget = Zalrarix.Rotator3D.RotationTarget.Camera;
            rotator.bRotateClampedAroundAxisX = true;
            rotator.minDegreesClampedAxisX = -80;
            rotator.maxDegreesClampedAxisX = 80;
            rotator.cam = cam;
            rotator.Init();

            // Focusing, handing the same camera to SetCamera, then focusing again must keep the 30
            // degree pitch, inside the -80..80 clamp, and the 10 unit distance.
            rotator.SetFocusPosition(Vector3.zero, true);
            rotator.SetCamera(cam);
            rotator.SetFocusPosition(Vector3.zero, true);
            Assert.Equal(30f, cam.transform.eulerAngles.x, 2);
            Assert.Equal(10f, cam.transform.position.magnitude, 3);
        }

        [Fact]
        public void Scrollpane_ADragOnAnyAddedTargetScrollsFromWhereTheContentStands()
        {
            Camera cam = Start();
            Transform content = new GameObject("Content").transform;
            // The content starts at 500, so the drag adds to that and not to 0.
            content.localPosition = new Vector3(0, 500, 0);
            var pane = new GameObject("List").AddComponent<Zalrarix.UI.Scrollpane>();
            pane.Init(Zalrarix.UI.Scrollpane.Axis.Vertical, 1000, new[] { content }, false, true, 0, cam);
            pane.SetLength(10000, true);
            GameObject first = new GameObject("First", typeof(BoxCollider)), second = new GameObject("Second", typeof(BoxCollider));
            // Both targets go in with one call; the drag below uses the second.
            pane.AddPointerTargets(new[] { first.AddComponent<Button>(), second.AddComponent<Button>() });

            // 300 px on a 1080 px high screen are 600 units of the 2160 high canvas.
            Input.QueueDrag(second, 0, 300);
            Engine.Frames(6);
            // 500 + 600 = 1100.
            Assert.Equal(1100f, content.localPosition.y, 1);
        }

        [Fact]
        public void Scrollpane_CoastsAtTheSpeedOfTheLastDragFrames_AlsoWithNoTargetFrameRate()
        {
            Camera cam = Start();
            Transform content = new GameObject("Content").transform;
            var pane = new GameObject("List").AddComponent<Zalrarix.UI.Scrollpane>();
            pane.Init(Zalrarix.UI.Scrollpane.Axis.Vertical, 1000, new[] { content }, false, true, 0, cam);
            pane.SetLength(20000, true);
            GameObject area = new GameObject("Area", typeof(BoxCollider));
            pane.SetPointerTargets(new[] { area.AddComponent<Button>() });

            // 120 px a frame move the content 240 units a frame, 60 px 120 units; the coast starts
            // at 2/3 of that (see Coast).
            System.Func<float> y = () => content.localPosition.y;
            // 600 px over five frames is 120 px, 240 units, a frame; the coast is 160.
            Assert.Equal(240f * 2 / 3, Coast(area, y, 0, 600, 5), 1);
            Application.targetFrameRate = -1;
            // 180 px over three frames is 60 px, 120 units, a frame, with targetFrameRate at -1;
            // the coast is 80.
            Assert.Equal(120f * 2 / 3, Coast(area, y, 0, 180, 3), 1);
        }

        [Fact]
        public void Scrollpane_LoopingWithNoChildrenYetTakesItsDragSettings()
        {
            Start();
            var pane = new GameObject("List").AddComponent<Zalrarix.UI.Scrollpane>();
            // On a task of its own, so that a hang fails the test instead of stopping the run.
            var settings = System.Threading.Tasks.Task.Run(() => { pane.EnableDrag(false); pane.SetLengthAndWindowSize(2000, 1000, true); });
            // Five seconds at most; a timeout fails the assert.
            Assert.True(settings.Wait(5000));
            // Drag was turned off first, yet it reads as on once the length and window are set
            // with the last argument true.
            Assert.True(pane.GetEnableDrag());
        }

        [Fact]
        public void Swiper_QuickSwipeOnATargetCallsBackWithTheDirection()
        {
            Start();
            GameObject area = new GameObject("Area", typeof(BoxCollider));
            Button button = area.AddComponent<Button>();
            var receiver = new GameObject("Receiver").AddComponent<SwipeReceiver>();
            var swiper = new GameObject("Swiper").AddComponent<Zalrarix.UI.Swiper>();
            swiper.Init(Zalrarix.UI.Swiper.Axis.Horizontal);
            swiper.SetPointerTargets(new[] { button });
            // Swipes are reported by sending OnSwipe to the receiver's object with the direction
            // as a string.
            swiper.SetDragUnlockCallback(receiver.gameObject, "OnSwipe");

            // 300 px left; RunQueued runs the drag and its release before the next drag is queued.
            Input.QueueDrag(area, -300, 0);
            RunQueued();
            Input.QueueDrag(area, 0, 300);
            RunQueued();

            // Leftward gives 1; the vertical swipe is not on the swiper's axis.
            Assert.Equal(new[] { "1" }, receiver.directions);
        }

        [Fact]
        public void Slider_DragMovesTheKnobAlongItsTrackUpToTheEnd()
        {
            Camera cam = Start();
            GameObject knob = new GameObject("Knob", typeof(BoxCollider));
            var slider = knob.AddComponent<Zalrarix.UI.Slider>();
            // A horizontal track 4 units long.
            slider.Init(cam, Zalrarix.UI.Slider.Axis.Horizontal, 4f, false);

            // 100 px at 10 units with a 60-degree view is 100 * 2 * 10 * tan(30) / 1080 = 1.07
            // units of the 4 long track.
            Input.QueueDrag(knob, 100, 0);
            RunQueued();
            // 1.069 / 4 is about 0.267 of the track; after the release the knob is no longer
            // selected.
            Assert.Equal(1.069f / 4f, slider.GetPercent(), 2);
            Assert.False(slider.GetSelected());

            Input.QueueDrag(knob, 1000, 0);
            RunQueued();
            Assert.Equal(1f, slider.GetPercent());
            // A drag far past the end holds the percent at 1 and the knob at x 2, half the track
            // from the origin.
            Assert.Equal(2f, knob.transform.position.x, 4);
        }

        [Fact]
        public void CustomTouchKeyboard_TypingLandsInTheFocusedFieldWithBackspaceShiftAndLimit()
        {
            Start();
            GameObject prefab = Resources.Load<GameObject>("Tests/Field");
            prefab.transform.Find("TextMeshPro").localPosition = new Vector3(-2, 0, 0);
            GameObject field = Object.Instantiate(prefab);
            var input = field.AddComponent<Zalrarix.UI.TextInputs.CustomTouchKeyboard>();
            // Five characters at most.
            input.maxCharacters = 5;
            var manager = Zalrarix.TextInputManagers.CustomTouchKeyboard.Instance();
            manager.keyboard = new GameObject("Keyboard").AddComponent<Zalrarix.UI.TouchKeyboard>();

            Input.QueueTap(field);
            Input.QueueText("hello");
            Input.QueueKey(KeyCode.Backspace);
            RunQueued();
            Assert.True(input.bFocused);
            // The tap focuses the field and backspace removes the last letter of hello.
            Assert.Equal("hell", input.text);

            // Shift is held while o is typed, which must give O; x then meets the five character
            // limit and is dropped.
            Input.SetKey(KeyCode.LeftShift, true);
            Input.QueueText("o");
            RunQueued();
            Input.SetKey(KeyCode.LeftShift, false);
            Input.QueueText("x");
            RunQueued();
            Assert.Equal("hellO", input.text);
            // The on-screen keyboard shows the same text as the field.
            Assert.Equal("hellO", manager.keyboard.text);

            Input.QueueKey(KeyCode.Return);
            RunQueued();
            Assert.False(input.bFocused);
            // Return takes the focus away and closes the keyboard.
            Assert.True(manager.keyboard.IsClosingOrClosed());
        }

        [Fact]
        public void NativeTouchKeyboard_TypingLandsInTheTappedFieldUntilReturn()
        {
            Start();
            GameObject field = Object.Instantiate(Resources.Load<GameObject>("Tests/NativeField"));
            var input = field.AddComponent<Zalrarix.UI.TextInputs.NativeTouchKeyboard>();
            // Four characters at most: word fills it, backspace leaves wor, k fills it again and s
            // is dropped, giving work.
            input.maxCharacters = 4;

            Input.QueueTap(field);
            Input.QueueText("word");
            Input.QueueKey(KeyCode.Backspace);
            Input.QueueText("ks");
            RunQueued();
            var manager = Zalrarix.TextInputManagers.NativeTouchKeyboard.Instance();
            // The tapped field becomes the manager's input.
            Assert.Same(input, manager.GetInput());
            Assert.Equal("work", input.text);

            Input.QueueKey(KeyCode.Return);
            RunQueued();
            Assert.False(manager.IsFocused());
            // Return ends the focus and leaves the text as it was.
            Assert.Equal("work", input.text);
        }

        [Fact]
        public void TextInputManagers_TabReachesAFieldAddedToTheListGivenAgain()
        {
            Start();
            var custom = Zalrarix.TextInputManagers.CustomTouchKeyboard.Instance();
            custom.keyboard = new GameObject("Keyboard").AddComponent<Zalrarix.UI.TouchKeyboard>();
            var fields = new List<Zalrarix.UI.TextInputs.CustomTouchKeyboard>();
            // SetInputs gets the same list object after each Add, so the second field must be
            // reachable once the list is given again.
            for (int i = 0; i < 2; i++)
            {
                fields.Add(Object.Instantiate(Resources.Load<GameObject>("Tests/Field")).AddComponent<Zalrarix.UI.TextInputs.CustomTouchKeyboard>());
                custom.SetInputs(fields);
            }
            // With the first field focused, Tab must move focus to the second.
            custom.SetInput(fields[0]);
            Input.QueueKey(KeyCode.Tab);
            RunQueued();
            Assert.True(fields[1].bFocused);

            var native = Zalrarix.TextInputManagers.NativeTouchKeyboard.Instance();
            var nativeFields = new List<Zalrarix.UI.TextInputs.NativeTouchKeyboard>();
            for (int i = 0; i < 2; i++)
            {
                nativeFields.Add(Object.Instantiate(Resources.Load<GameObject>("Tests/NativeField")).AddComponent<Zalrarix.UI.TextInputs.NativeTouchKeyboard>());
                native.SetInputs(nativeFields);
            }
            native.SetInput(nativeFields[0]);
            Input.QueueKey(KeyCode.Tab);
            RunQueued();
            Assert.Same(nativeFields[1], native.GetInput());
        }

        [Fact]
        public void Pathfinder_GoesRoundAWallAndFindsNoneWhenWalledIn()
        {
            var finder = new Zalrarix.Pathfinding.Pathfinder();
            finder.Init(5, 5);
            // Rows 0 to 3 of column 2 are walls, leaving row 4 as the only way across.
            for (int row = 0; row < 4; row++) finder.nodes[row][2].bWalkable = false;

            finder.CalculatePath(0, 0, 4, 0);
            // The path includes its start node as well as its end.
            Assert.Equal((0, 0), (finder.path[0].column, finder.path[0].row));
            Assert.Equal((4, 0), (finder.path[^1].column, finder.path[^1].row));
            Assert.Contains(finder.path, n => n.row == 4 && n.column == 2);
            Assert.All(finder.path, n => Assert.True(n.bWalkable));
            // Each step moves at most one row and one column, so diagonal steps are allowed.
            for (int i = 1; i < finder.path.Count; i++)
            {
                Assert.InRange(System.Math.Abs(finder.path[i].row - finder.path[i - 1].row), 0, 1);
                Assert.InRange(System.Math.Abs(finder.path[i].column - finder.path[i - 1].column), 0, 1);
            }

            // Closing row 4 walls the start in; the path must be empty, not the one left from the
            // last call.
            finder.nodes[4][2].bWalkable = false;
            finder.CalculatePath(0, 0, 4, 0);
            Assert.Empty(finder.path);
        }

        [Fact]
        public void Pathfinder_TakesTheShortestRouteWithDiagonals()
        {
            var finder = new Zalrarix.Pathfinding.Pathfinder();
            finder.Init(5, 5);
            finder.nodes[1][1].bWalkable = false;
            finder.nodes[3][4].bWalkable = false;

            // Straight steps cost 10 and diagonal ones 14: the shortest route to the far corner
            // costs 68, four straight steps and two diagonal ones.
            finder.CalculatePath(0, 0, 4, 4);
            int cost = 0;
            for (int i = 1; i < finder.path.Count; i++)
                cost += finder.path[i].row != finder.path[i - 1].row && finder.path[i].column != finder.path[i - 1].column ? 14 : 10;
            Assert.Equal((4, 4), (finder.path[^1].column, finder.path[^1].row));
            Assert.Equal(68, cost);
        }

        [Fact]
        public void PlayerController_ReadsTheSecondPlayersJoystickThroughItsDeadZone()
        {
            Start();
            var controller = Zalrarix.Gameplay.PlayerController.Instance(typeof(Zalrarix.Gameplay.PlayerController), 1, 2, 2);
            var joystick = new Zalrarix.Gameplay.JoystickInterface(controller.GetLocalPlayerIndex(), controller.GetLocalPlayersCount(), Application.platform);
            // 0.6 on the right stick reads as 0.66, while 0.1 on the left stick lies inside the
            // dead zone and reads 0.
            Input.SetAxis("joystick 2 axis 4", 0.6f);
            Input.SetAxis("joystick 2 axis 1", 0.1f);
            // Button 0 of joystick 2 reads as the bottom face button; the right face button stays
            // up.
            Input.SetKey(Input.KeyByName("joystick 2 button 0"), true);

            Assert.Equal("Player1.PlayerController", controller.gameObject.name);
            Assert.Equal(0.66f, controller.GetBufferedInputAxisFloat(joystick.axisRightStickHorizontal.GetAxisRaw()), 4);
            Assert.Equal(0f, controller.GetBufferedInputAxisFloat(joystick.axisLeftStickHorizontal.GetAxisRaw()));
            Assert.True(joystick.btnBottomFace.GetButton());
            Assert.False(joystick.btnRightFace.GetButton());
        }

        [Fact]
        public void PopupManager_StacksTwoPopupsAndUnloadsThem()
        {
            Start();
            Resources.Load<GameObject>("Tests/Popup").transform.Find("Camera").GetComponent<Camera>();
            GameObject first = Zalrarix.PopupManager.LoadPopup("Tests/Popup");
            GameObject second = Zalrarix.PopupManager.LoadPopup("Tests/Popup");
            Vector3 home = Zalrarix.PopupManager.GetDefaultTransformPosition();
            // The second popup sits 1000 units further back on z than the first, and its camera
            // draws one depth higher.
            Assert.Equal(home + new Vector3(0, 0, -1000), second.transform.position);
            Assert.Equal(11f, second.GetComponentInChildren<Camera>().depth);

            // Unloading the first moves the second to the home position and camera depth 10.
            Zalrarix.PopupManager.UnloadPopup(first);
            Assert.Equal(home, second.transform.position);
            Assert.Equal(10f, second.GetComponentInChildren<Camera>().depth);
            Zalrarix.PopupManager.UnloadPopup(second);
            // The popups compare equal to null only after one more frame.
            Engine.Step();
            Assert.True(first == null && second == null);
            // With no popups left, the manager instance is gone as well.
            Assert.False(Zalrarix.PopupManager.HasInstance());
        }

        [Fact]
        public void Mathf_RoundsHalvesAwayFromZeroAndTrimsDigits()
        {
            // Halves round away from zero on both signs.
            Assert.Equal(3, Zalrarix.Mathf.RoundToInt(2.5f));
            Assert.Equal(-3, Zalrarix.Mathf.RoundToInt(-2.5f));
            // Trailing zeros are trimmed: 2.004 gives 2, not 2.0 or 2.00.
            Assert.Equal("1.23", Zalrarix.Mathf.GetRoundedFloatToDigitsString(1.2304f, 3));
            Assert.Equal("2", Zalrarix.Mathf.GetRoundedFloatToDigitsString(2.004f, 2));
            // The slice is cut at 1, so 0.9 is 0.4 into a 0.5 long slice.
            Assert.Equal(0.8f, Zalrarix.Mathf.GetAlphaFromReference(0.9f, 0.5f, 1f), 4);
        }
    }
}
