/*
 * Scrubs several clip sets in step from one time animation. Each registered QuickClips and clip
 * name pair is marked playing at full weight. Every frame, Update writes the TimeAnimation's
 * normalized time into all of them. Awake adds the TimeAnimation component and forwards its
 * completion through AnimationComplete; Part drives its direction and speed.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorvora.Animation;

namespace TALLELOR
{
    namespace Scenes
    {
        namespace Part
        {
            public class ExplosionPart : MonoBehaviour
            {
                public delegate void Event();

                public Event AnimationComplete;

                List<QuickClips> quickClips;
                List<string> clipNames;

                [HideInInspector]
                public Zalrarix.TimeAnimation timeAnimation;

                /// <summary>
                /// While true, SetSpeedMultiplier ignores the multiplier and sets the fixed
                /// clipLengthBypassLength.
                /// </summary>
                bool bBypassClipLength = true;
                public float clipLengthBypassLength = 2f;

                void Awake()
                {
                    quickClips = new List<QuickClips>();
                    clipNames = new List<string>();

                    timeAnimation = gameObject.AddComponent<Zalrarix.TimeAnimation>();
                    timeAnimation.AnimationUpdateCallback += OnAnimationUpdate;
                    timeAnimation.AnimationCompleteCallback += OnAnimationComplete;
                }

                public void AddQuickClips(QuickClips quickClip, string clipName)
                {
                    // Clip names this QuickClips lacks are skipped, which keeps quickClips and
                    // clipNames aligned by index.
                    if (quickClip[clipName] == null)
                        return;

                    quickClips.Add(quickClip);
                    clipNames.Add(clipName);

                    quickClip[clipName].isPlaying = true;
                    quickClip[clipName].weight = 1f;
                }

                public void SetSpeedMultiplier(float multiplier)
                {
                    if (quickClips == null || quickClips.Count == 0)
                        return;

                    if (!bBypassClipLength)
                    {
                        // Length is taken from the first registered clip, for example a 4 s clip
                        // with multiplier 0.25 gives 1 s.
                        timeAnimation.SetLengthInSeconds(quickClips[0][clipNames[0]].length * multiplier);
                        return;
                    }

                    timeAnimation.SetLengthInSeconds(clipLengthBypassLength);
                }

                void OnAnimationUpdate()
                {
                }

                void OnAnimationComplete()
                {
                    if (AnimationComplete != null)
                        AnimationComplete();
                }

                /// <summary>
                /// Applying the current time at once on enable sets the pose before the next frame.
                /// </summary>
                void OnEnable()
                {
                    Update();
                }

                void Update()
                {
                    if (quickClips != null)
                    {
                        // Maps 0..1 onto 0..0.99999, so a finished animation leaves every clip
                        // just short of a normalized time of 1.
                        float time = Mathf.Lerp(0f, 0.99999f, timeAnimation.GetNormalizedTime());

                        for (int i = 0; i < quickClips.Count; ++i)
                        {
                            quickClips[i][clipNames[i]].isPlaying = true;
                            quickClips[i][clipNames[i]].normalizedTime = time;
                        }
                    }
                }
            }
        }
    }
}
