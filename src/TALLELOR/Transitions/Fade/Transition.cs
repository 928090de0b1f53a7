/*
 * Fade form of TALLELOR.Transition. Awake takes the camera, canvas, CanvasGroup and BoxCollider
 * from its children. On resize it fits the orthographic camera, the rect and the collider to the
 * screen size in units. Each Render copies the base class's alpha into the CanvasGroup. Instance
 * creates it lazily from a Resources prefab.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TALLELOR
{
    namespace Transitions
    {
        namespace Fade
        {
            public class Transition : TALLELOR.Transition
            {
                RectTransform rectTransform;
                Camera camera;
                Canvas canvas;
                CanvasGroup canvasGroup;
                BoxCollider boxCollider;

                override public void Awake()
                {
                    base.Awake();

                    rectTransform = GetComponent<RectTransform>();
                    camera = transform.Find("Camera").GetComponent<Camera>();
                    canvas = transform.Find("Canvas").GetComponent<Canvas>();
                    canvasGroup = canvas.gameObject.GetComponent<CanvasGroup>();
                    boxCollider = canvas.gameObject.GetComponent<BoxCollider>();
                }

                override protected void OnResize()
                {
                    base.OnResize();

                    // orthographicSize is half the view height, for example a screen 10 units tall
                    // gives 5.
                    camera.orthographicSize = ScreenUtilities.screenSizeInUnits.y * 0.5f;
                    rectTransform.sizeDelta = ScreenUtilities.screenSizeInUnits;

                    // The collider takes the rect's width and height with zero depth.
                    boxCollider.size = new Vector3(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y, 0);
                }

                override protected void Render()
                {
                    base.Render();

                    canvasGroup.alpha = alpha;
                }

                private static Transition instance;
                public static Transition Instance()
                {
                    // A new one is built when none exists or the cached one is disabled.
                    if (instance == null || !instance.enabled)
                    {
                        instance = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("TALLELOR/Transitions/Fade/Transition")).AddComponent<TALLELOR.Transitions.Fade.Transition>();
                        // Instantiate names the copy "Transition(Clone)"; keeping the text before
                        // the first '(' gives "Transition".
                        instance.gameObject.name = instance.gameObject.name.Split('(')[0];
                    }

                    return instance;
                }
            }
        }
    }
}
