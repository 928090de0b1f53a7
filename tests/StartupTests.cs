/*
 * Runs the app's start against the test engine and checks what the player would see. It boots the
 * splash scene and steps frames until it asks for the landing scene, and routes a queued tap
 * through input and a button wired by GameInstance to a message receiver. It also drives a
 * TimeAnimation forward and back. Each test begins with Engine.Reset because the engine is one
 * static world.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using TimeAnimation = Zalrarix.TimeAnimation;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void SplashFillsTheLoadingBarThenAsksForTheLandingScene()
        {
            Engine.Reset();
            // Loads the scripts' assembly as the player does, so that the boot finds their types by name.
            System.Reflection.Assembly.Load("Catalogue");
            // Only log lines written from here on count; the search below skips the earlier ones.
            int firstLine = Debug.lines.Count;
            Engine.Boot("TALLELOR.Scenes.Splash");
            Image bar = GameObject.Find("TALLELOR.Scenes.Splash/Content/Body/Loading_Bar/Bar_foreground").GetComponent<Image>();
            Assert.Equal(0f, bar.fillAmount);

            float lastFill = 0f;
            bool rose = false;
            bool asked = false;
            // 300 frames bound the wait; the loop ends as soon as the landing scene has been asked
            // for.
            for (int frame = 0; frame < 300 && !asked; frame++)
            {
                Engine.Step();
                // bar tests false once its Unity object is destroyed, so fill reads stop then
                // instead of failing.
                if (bar)
                {
                    // rose needs a frame strictly between empty and full, so a bar that jumps
                    // straight from 0 to 1 fails.
                    rose |= bar.fillAmount > 0f && bar.fillAmount < 1f;
                    // The fill must never go down between frames.
                    Assert.True(bar.fillAmount >= lastFill);
                    lastFill = bar.fillAmount;
                }
                // Either a real scene change or a log line quoting the landing scene's name counts
                // as asking, so the test holds whether or not that scene can load.
                asked = SceneManager.GetActiveScene().name != "TALLELOR.Scenes.Splash"
                    || Debug.lines.Skip(firstLine).Any(l => l.Contains("'TALLELOR.Scenes.Landing'"));
            }

            Assert.True(rose);
            Assert.Equal(1f, lastFill);
            Assert.True(asked);
        }

        /// <summary>
        /// Receives the button's message by name; taps counts how many calls arrived.
        /// </summary>
        class TapTarget : MonoBehaviour
        {
            public int taps;
            void OnTapped() { taps++; }
        }

        [Fact]
        public void TapRunsThroughInputPointerAndButtonToItsTarget()
        {
            Engine.Reset();
            TALLELOR.GameInstance.Instance();
            GameObject camera = new GameObject("Camera", typeof(Camera));
            // At z -10 the camera looks toward the origin, so the tap's ray meets the button's
            // collider there.
            camera.transform.position = new Vector3(0, 0, -10);
            GameObject button = new GameObject("Button", typeof(BoxCollider));
            TapTarget target = new GameObject("Target").AddComponent<TapTarget>();
            TALLELOR.GameInstance.SetupButton(button.transform, "OnTapped", target.gameObject);

            Input.QueueTap(button);
            // Four frames let the tap pass through input, pointer and button; exactly one call
            // must arrive.
            Engine.Frames(4);

            Assert.Equal(1, target.taps);
        }

        [Fact]
        public void TimeAnimationRunsToTheEndOfItsDirectionAndCompletesOnce()
        {
            Engine.Reset();
            TALLELOR.GameInstance.Instance();
            TimeAnimation animation = new GameObject("Animation").AddComponent<TimeAnimation>();
            int completes = 0;
            animation.AnimationCompleteCallback += () => completes++;
            // With a length of 0.5 s, the checks below reach the halfway point after 15 frames,
            // which matches frame steps of 1/60 s.
            animation.SetLengthInSeconds(0.5f);

            // The true argument jumps to the end at once, and that jump also fires the completion
            // callback.
            animation.SetDirection(1, true);
            Assert.Equal(1f, animation.GetNormalizedTime());
            Assert.Equal(1, completes);

            // Without the second argument the animation plays back toward 0 over frames instead of
            // jumping.
            animation.SetDirection(-1);
            Engine.Frames(15);
            Assert.True(animation.IsAnimating());
            Assert.Equal(0.5f, animation.GetNormalizedTime(), 3);
            // 20 more frames pass the start; the callback fires once more, not once per frame.
            Engine.Frames(20);
            Assert.False(animation.IsAnimating());
            Assert.Equal(0f, animation.GetTime());
            Assert.Equal(2, completes);

            // The slice starts at 0.75 and is 0.25 long: 0.5 lies before it and clamps to 0, 0.875
            // is (0.875 - 0.75) / 0.25 = 0.5, and 3.2 past a slice of 2 to 3 clamps to 1.
            Assert.Equal(0f, TimeAnimation.GetNormalizedTimeInTimeSlice(0.5f, 0.75f, 0.25f));
            Assert.Equal(0.5f, TimeAnimation.GetNormalizedTimeInTimeSlice(0.875f, 0.75f, 0.25f), 3);
            Assert.Equal(1f, TimeAnimation.GetNormalizedTimeInTimeSlice(3.2f, 2f, 1f));
        }
    }
}
