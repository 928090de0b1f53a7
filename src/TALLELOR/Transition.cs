/*
 * Drives a screen transition by moving an alpha value between 0 and 1 over lengthInSeconds of
 * unscaled time. Open and Close set the direction and activate the object. Update then advances
 * alpha each frame and calls Render, which subclasses use to draw it. Once alpha reaches an end,
 * Update waits one more frame, then finishes and sends OnTransitionOpen or OnTransitionClose to
 * callbackTarget. A finished close also deactivates the object.
 */
using Zalrarix;
using UnityEngine;

namespace TALLELOR
{
    public class Transition : MonoBehaviour
    {
        protected string strOnOpen = "OnTransitionOpen";
        protected string strOnOpenStart = "OnTransitionOpenStart";
        protected string strOnClose = "OnTransitionClose";

        protected int direction;
        protected float alpha = 0;
        protected GameObject transitionCallbackTarget;

        [HideInInspector] public float lengthInSeconds = 0.5f;
        [HideInInspector] public GameObject callbackTarget;
        [HideInInspector] public bool bPaused = false;

        protected bool bEndTransition;
        private bool bInitted;

        public virtual void Awake()
        {
            transform.position = new Vector3(0, 0, -10000);
        }

        /// <summary>
        /// Init(true) starts at alpha 1 and plays a close down to 0, while Init(false) leaves the
        /// object inactive.
        /// </summary>
        public void Init(bool bStartOpen = true)
        {
            OnResize();

            // The guard keeps repeated calls to Init from adding a second resize handler.
            if (!bInitted)
            {
                ScreenUtilities.OnResize += OnResizeInternal;
                bInitted = true;
            }

            if (bStartOpen)
            {
                alpha = 1;
                Close();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void OnDestroy()
        {
            ScreenUtilities.OnResize -= OnResizeInternal;
        }

        public void Update()
        {
            if (direction == 0)
            {
                return;
            }

            if (bPaused)
            {
                return;
            }

            // The end is handled on the frame after alpha reaches its limit, so Render has already
            // drawn the final value when the callbacks fire.
            if (bEndTransition)
            {
                if (direction > 0)
                {
                    OnTransitionEnd();

                    if (callbackTarget != null)
                    {
                        callbackTarget.SendMessage(strOnOpen, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    OnTransitionEnd();

                    if (callbackTarget != null)
                    {
                        callbackTarget.SendMessage(strOnClose, SendMessageOptions.DontRequireReceiver);
                    }

                    gameObject.SetActive(false);
                }

                return;
            }

            // Alpha moves by the frame time divided by lengthInSeconds. For example, with 0.5 s
            // and a 16 ms frame it moves about 0.032 per frame, so a full sweep takes about 31
            // frames.
            alpha += direction * Zalrarix.Time.unscaledDeltaTime * (1.0f / lengthInSeconds);

            if (direction > 0)
            {
                if (alpha >= 1)
                {
                    alpha = 1;
                    bEndTransition = true;
                }
            }
            else
            {
                if (alpha <= 0)
                {
                    alpha = 0;
                    bEndTransition = true;
                }
            }

            Render();
        }

        public void OnResizeInternal()
        {
            OnResize();
        }

        protected virtual void OnResize()
        {
        }

        protected virtual void Render()
        {
        }

        /// <summary>
        /// Unlike Close, Open also notifies callbackTarget when it starts. Without bResetAlpha it
        /// continues from the current alpha, so reversing in the middle of a close carries on from
        /// the same point.
        /// </summary>
        public void Open(bool bResetAlpha = false)
        {
            direction = 1;

            if (bResetAlpha)
            {
                alpha = 0;
            }

            OnTransitionStart();

            if (callbackTarget != null)
            {
                callbackTarget.SendMessage(strOnOpenStart, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void Close(bool bResetAlpha = false)
        {
            direction = -1;

            if (bResetAlpha)
            {
                alpha = 1;
            }

            OnTransitionStart();
        }

        protected virtual void OnTransitionStart()
        {
            gameObject.SetActive(true);
            bEndTransition = false;
        }

        /// <summary>
        /// Setting direction back to 0 makes Update do nothing and IsTransitioning return false.
        /// </summary>
        protected virtual void OnTransitionEnd()
        {
            direction = 0;
            bEndTransition = false;
        }

        public bool IsTransitioning()
        {
            return direction != 0;
        }

        public int GetDirection()
        {
            return direction;
        }
    }
}
