/*
 * Tells the layouts when the screen size changes. Instance() builds one persistent object whose
 * Update compares the engine's screen size with the size seen last; on a change it raises
 * OnEarlyResize first, for values that layouts read (such as the safe-area offsets), then
 * OnResize, for the layouts. screenSizeInUnits is the screen in layout units: the shorter side of
 * the screen shows the shorter side of Zalrarix.Screen.defaultSize. For example, with the default
 * 2880 x 2160, a 1920 x 1080 screen is 3840 x 2160 units.
 */
namespace TALLELOR
{
    public class ScreenUtilities : UnityEngine.MonoBehaviour
    {
        private static ScreenUtilities instance;

        public delegate void ResizeDelegate();
        public static ResizeDelegate OnEarlyResize;
        public static ResizeDelegate OnResize;

        private int width;
        private int height;

        public static UnityEngine.Vector2 screenSizeInUnits
        {
            get
            {
                UnityEngine.Vector2 defaultSize = Zalrarix.Screen.defaultSize;
                float unitsPerPixel = UnityEngine.Mathf.Min(defaultSize.x, defaultSize.y) / UnityEngine.Mathf.Min(UnityEngine.Screen.width, UnityEngine.Screen.height);

                return new UnityEngine.Vector2(UnityEngine.Screen.width * unitsPerPixel, UnityEngine.Screen.height * unitsPerPixel);
            }
        }

        private void Awake()
        {
            width = UnityEngine.Screen.width;
            height = UnityEngine.Screen.height;
        }

        private void Update()
        {
            if (width == UnityEngine.Screen.width && height == UnityEngine.Screen.height)
            {
                return;
            }

            width = UnityEngine.Screen.width;
            height = UnityEngine.Screen.height;

            if (OnEarlyResize != null)
            {
                OnEarlyResize();
            }

            if (OnResize != null)
            {
                OnResize();
            }
        }

        public static ScreenUtilities Instance()
        {
            if (instance == null)
            {
                instance = new UnityEngine.GameObject("TALLELOR.ScreenUtilities").AddComponent<ScreenUtilities>();
                UnityEngine.Object.DontDestroyOnLoad(instance.gameObject);
            }

            return instance;
        }
    }
}
