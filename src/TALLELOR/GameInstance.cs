/*
 * Creates one persistent app object before the first scene loads. Its Awake sets the frame rate,
 * timing and physics, then starts the Zalrarix singletons in a fixed order. Instance() builds the
 * object on first use and marks it DontDestroyOnLoad, so the startup hook and any later caller
 * share the same object. The static helpers attach Button or ScrollpaneButton components that call
 * a named method by message, open links with the system handler, and return fixed zoom UI
 * settings.
 */
using Zalrarix.UI;

namespace TALLELOR
{
    public class GameInstance : UnityEngine.MonoBehaviour
    {
        private static GameInstance instance;

        /// <summary>
        /// Runs before any scene object wakes, so the settings made in Awake are in place when the
        /// first scene starts.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void OnBeforeSceneLoadRuntimeMethod()
        {
            Instance();
        }

        private void Awake()
        {
            UnityEngine.Application.targetFrameRate = 60;

            // Later lines read this value back for the fixed and particle steps, so it must be set
            // first.
            UnityEngine.Time.maximumDeltaTime = 0.040f;
            UnityEngine.Time.fixedDeltaTime = UnityEngine.Time.maximumDeltaTime;
            UnityEngine.Time.maximumParticleDeltaTime = UnityEngine.Time.maximumDeltaTime;
            // With autoSimulation off, Unity no longer steps physics on its own; rigidbodies move
            // only when code calls Physics.Simulate.
            UnityEngine.Physics.autoSimulation = false;
            UnityEngine.Physics.autoSyncTransforms = true;

            Zalrarix.Input.Instance();
            Zalrarix.Resources.Instance();
            Zalrarix.Screen.defaultSize = new UnityEngine.Vector2(2880, 2160);
            Zalrarix.Time.Instance();

            Zalrarix.PostScriptExecution.Instance();
            Zalrarix.PreScriptExecution.Instance();
            ScreenUtilities.Instance();
            // Subscribes before the direct call below, so safe-area offsets are computed now and
            // again on every early resize.
            ScreenUtilities.OnEarlyResize += OnEarlyResize;
            OnEarlyResize();
        }

        private void OnEarlyResize()
        {
            Zalrarix.Screen.CalculateSafeAreaOffsetsInUnits();
        }

        public static GameInstance Instance()
        {
            if (instance == null)
            {
                // Runs at most once while the object lives, because DontDestroyOnLoad keeps it
                // across scene loads such as the return to the splash.
                instance = new UnityEngine.GameObject("TALLELOR.AppInstance").AddComponent<GameInstance>();
                UnityEngine.Object.DontDestroyOnLoad(instance.gameObject);
            }

            return instance;
        }

        #region UNIWEBVIEW
        /// <summary>
        /// Hands the link to the system handler and always returns null, so callers get no
        /// UniWebViewSafeBrowsing object back.
        /// </summary>
        public static UniWebViewSafeBrowsing OpenWebview(string URL)
        {
            UnityEngine.Application.OpenURL(URL);
            return null;
        }
        #endregion

        public static Button SetupButton(UnityEngine.Transform tBtn, string function, UnityEngine.GameObject target, bool unselectOnUp = true,
            Button.Type type = Button.Type.Static, string args = "")
        {
            var btn = tBtn.gameObject.AddComponent<Button>();

            // An empty name sends the press to OnNullBtnPressed on the button's own object and
            // ignores target. For example, SetupButton(t, "", panel) sends its up-messages to
            // t.gameObject, not to panel.
            if (function == "")
            {
                function = "OnNullBtnPressed";
                btn.upTarget = tBtn.gameObject;
            }
            else
            {
                btn.upTarget = target;
            }

            btn.upFunction = function;
            btn.upArgument = args;
            btn.unselectOnPointerUp = unselectOnUp;
            btn.SetType(type);

            return btn;
        }

        public static ScrollpaneButton SetupScrollpaneButton(UnityEngine.Transform tBtn, string function, UnityEngine.GameObject target, bool unselectOnUp = true,
            Button.Type type = Button.Type.Static, string args = "")
        {
            var btn = tBtn.gameObject.AddComponent<ScrollpaneButton>();

            if (function == "")
            {
                function = "OnNullBtnPressed";
                btn.upTarget = tBtn.gameObject;
            }
            else
            {
                btn.upTarget = target;
            }

            btn.upFunction = function;
            btn.upArgument = args;
            btn.unselectOnPointerUp = unselectOnUp;
            btn.SetType(type);

            return btn;
        }

        public static float GetOrthographicScaleForZoomUI()
        {
            return 0.55f;
        }

        public static bool ShouldShowZoomUI()
        {
            return true;
        }
    }
}
