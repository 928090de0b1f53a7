/*
 * Shows a loading bar that fills over one second and then fades to the scene named by the static
 * scene field. Awake jumps a one-second TimeAnimation to its start, and OnTransitionClose runs it
 * forward. OnRender copies its normalized time into the bar's fill, and completion opens the fade.
 * OnTransitionOpen then loads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace TALLELOR
{
    namespace Scenes
    {
        namespace Splash
        {
            using SceneManager = UnityEngine.SceneManagement.SceneManager;
            public class Scene : MonoBehaviour
            {
                /// <summary>
                /// Other code can set this before the splash finishes to choose where it leads.
                /// </summary>
                public static string scene = "TALLELOR.Scenes.Landing";

                Camera camera;
                RectTransform content;
                Image imgForeground;
                Zalrarix.TimeAnimation timeAnimation;

                TALLELOR.Transitions.Fade.Transition transition;

                void Awake()
                {
                    camera = transform.Find("Camera").GetComponent<Camera>();
                    content = transform.Find("Content").GetComponent<RectTransform>();

                    imgForeground = content.Find("Body/Loading_Bar/Bar_foreground").GetComponent<Image>();

                    timeAnimation = gameObject.AddComponent<Zalrarix.TimeAnimation>();
                    timeAnimation.SetLengthInSeconds(1f);
                    timeAnimation.AnimationUpdateCallback += OnRender;
                    // The instant jump runs Update at once and completes. Because it happens
                    // before the completion handler is added below, it sets the fill to 0 without
                    // starting the fade-out.
                    timeAnimation.SetDirection(-1, true);
                    timeAnimation.AnimationCompleteCallback += OnAnimationComplete;

                    transition = TALLELOR.Transitions.Fade.Transition.Instance();
                    transition.callbackTarget = gameObject;
                    transition.Init(true);

                    ScreenUtilities.OnResize += OnResize;
                    OnResize();
                }

                private void OnResize()
                {
                    camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;
                    content.sizeDelta = ScreenUtilities.screenSizeInUnits;
                }

                private void OnTransitionOpen()
                {
                    SceneManager.LoadSceneAsync(scene);
                }

                void OnRender()
                {
                    imgForeground.fillAmount = timeAnimation.GetNormalizedTime();
                }

                private void OnAnimationComplete()
                {
                    transition.Open(false);
                }

                private void OnTransitionClose()
                {
                    // Runs from 0 to the one-second length and calls OnAnimationComplete at the
                    // end.
                    timeAnimation.SetDirection(1, false);
                }

                void OnDestroy()
                {
                    ScreenUtilities.OnResize -= OnResize;
                }
            }
        }
    }
}
