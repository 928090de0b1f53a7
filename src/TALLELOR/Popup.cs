/*
 * Base class for animated popups. Awake attaches a TimeAnimation that plays the open and close
 * progress. PostAwake must run after Awake: it hooks the resize and animation callbacks, gathers
 * child buttons and colliders, and starts opening. Every direction change disables and releases
 * the buttons. They become interactive again when an opening finishes, and a finished close
 * unloads the popup through Zalrarix.PopupManager. OnDisable raises the close event unless the app
 * is quitting, raises the unload event only if Unload started the disable, and clears both events.
 */
using Zalrarix;
using Zalrarix.UI;
using UnityEngine;

namespace TALLELOR
{
    public class Popup : MonoBehaviour
    {
        /// <summary>
        /// Awake reads this value. To change the 0.35 s default, a subclass must set it in a field
        /// initializer or before calling base.Awake.
        /// </summary>
        protected float defaultTimeAnimationLength = 0.35f;
        public Event OnCloseEvent;
        public Event OnSetDirectionEvent;
        public Event OnUnloadEvent;
        public AnimationEvent OnAnimationCompleteEvent;
        public AnimationEvent OnAnimationUpdateEvent;

        public delegate void Event(Popup popup);
        public delegate void AnimationEvent(Popup popup, TimeAnimation timeAnimation);

        protected TimeAnimation timeAnimation;
        protected Button[] buttons;
        protected Collider[] colliders;

        protected bool bIsQuitting;
        private bool bIsUnloading;
        protected bool bUseUnscaledDeltaTime;

        protected virtual void Awake()
        {
            timeAnimation = gameObject.AddComponent<TimeAnimation>();
            timeAnimation.SetLengthInSeconds(defaultTimeAnimationLength);

            Application.quitting += OnApplicationQuitting;
        }

        protected virtual void OnApplicationQuitting()
        {
            bIsQuitting = true;
        }

        /// <summary>
        /// Must be called after Awake. Until it runs, buttons and colliders are null, so
        /// ReleaseButtons, SetButtonsInteractive and SetCollidersActive cannot be used before it.
        /// </summary>
        public virtual void PostAwake()
        {
            ScreenUtilities.OnResize += OnResize;
            OnResize();

            // Copied here rather than in Awake, so a subclass can set bUseUnscaledDeltaTime in its
            // own Awake before this runs.
            timeAnimation.bUseUnscaledDeltaTime = bUseUnscaledDeltaTime;
            timeAnimation.SetDirectionCallback += OnSetDirectionInternal;
            timeAnimation.AnimationCompleteCallback += OnAnimationCompleteInternal;
            timeAnimation.AnimationUpdateCallback += OnAnimationUpdateInternal;

            buttons = GetComponentsInChildren<Button>();
            colliders = GetComponentsInChildren<Collider>();

            // Direction 1 starts the open animation, played over the full length because it is not
            // instant.
            SetDirection(1, false);
        }

        protected virtual void OnResize()
        {
        }

        protected void ReleaseButtons()
        {
            // Sends a pointer-up to every child button so none stays pressed during the animation;
            // Unity's null test skips buttons that were destroyed.
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i])
                {
                    buttons[i].OnZalrarixPointerUp();
                }
            }
        }

        protected void SetButtonsInteractive(bool bInteractive)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i])
                {
                    buttons[i].SetInteractive(bInteractive);
                }
            }
        }

        protected void SetCollidersActive(bool bActive)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i])
                {
                    colliders[i].enabled = bActive;
                }
            }
        }

        public virtual void SetDirection(int value, bool bInstant = false)
        {
            timeAnimation.SetDirection(value, bInstant);
        }

        public virtual int GetDirection()
        {
            return timeAnimation.GetDirection();
        }

        protected virtual void OnSetDirection()
        {
            // Optionally trigger custom functionality in child classes here.
        }

        /// <summary>
        /// Runs on every direction change, opening or closing, so buttons cannot be clicked during
        /// the animation. Only OnAnimationCompleteInternal enables them again, and only after an
        /// opening.
        /// </summary>
        protected virtual void OnSetDirectionInternal()
        {
            SetButtonsInteractive(false);
            ReleaseButtons();
            OnSetDirection();

            if (OnSetDirectionEvent != null)
            {
                OnSetDirectionEvent(this);
            }
        }

        protected virtual void OnAnimationUpdate()
        {
            // Optionally trigger custom functionality in child classes here based on timeAnimation.GetValue().
        }

        protected virtual void OnAnimationUpdateInternal()
        {
            OnAnimationUpdate();

            if (OnAnimationUpdateEvent != null)
            {
                OnAnimationUpdateEvent(this, timeAnimation);
            }
        }

        protected virtual void OnAnimationComplete()
        {
            // Optionally trigger custom functionality in child classes here.
        }

        protected virtual void OnAnimationCompleteInternal()
        {
            OnAnimationComplete();

            if (OnAnimationCompleteEvent != null)
            {
                OnAnimationCompleteEvent(this, timeAnimation);
            }

            // Direction 0 leads to neither branch. A negative direction means a close has
            // finished, so the popup unloads itself.
            if (timeAnimation.GetDirection() > 0)
            {
                SetButtonsInteractive(true);
            }

            if (timeAnimation.GetDirection() < 0)
            {
                Unload();
            }
        }

        protected virtual void OnDisable()
        {
            Application.quitting -= OnApplicationQuitting;

            if (OnCloseEvent != null)
            {
                // The close event is not raised during shutdown, but it is still cleared below.
                if (!bIsQuitting)
                {
                    OnCloseEvent(this);
                }
            }

            OnCloseEvent = null;

            ScreenUtilities.OnResize -= OnResize;

            // Only a disable that Unload started reports unload; a plain deactivation raises just
            // the close event.
            if (bIsUnloading && OnUnloadEvent != null)
            {
                OnUnloadEvent(this);
            }

            OnUnloadEvent = null;
        }

        /// <summary>
        /// The flag is set before unloading so that an OnDisable that follows can see it and raise
        /// OnUnloadEvent.
        /// </summary>
        public void Unload()
        {
            bIsUnloading = true;
            Zalrarix.PopupManager.UnloadPopup(gameObject);
        }
    }
}
