/*
 * Drives animation playback from a UI slider: SliderUpdate writes the slider's normalized value (0
 * to 1) into the "currentTime" float of one or two Animators. PlayAnim and PauseAnim start or stop
 * a tween through StateManager and block or re-allow transitions, with play and pause buttons
 * swapped to match isPlaying. Playback also ends when SliderUpdate sees the value pass 0.99 while
 * rising. Pressing and releasing the handle broadcasts "Camera Enabled" false and true, which
 * LookViaMouseClick uses to gate camera dragging.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimSliderPartDeux : MonoBehaviour
{
    public float CurrentTime
    {
        get
        {
            return slider.normalizedValue;
        }
    }

    public static AnimSliderPartDeux instance;

    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Image playBtn;
    [SerializeField]
    private Image pauseBtn;
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image handle;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Animator anim2;
    private Vector3 handleStartScale;

    

    private bool isPlaying = false;
    /// <summary>
    /// Set by SetSliderActive; while false, UpdatePlayPauseButtons keeps both buttons hidden
    /// whatever isPlaying says.
    /// </summary>
    private bool shouldBeActive = false;

    /// <summary>
    /// The last two values seen by SliderUpdate, compared to tell whether the slider is moving
    /// forward.
    /// </summary>
    private float sliderValue = 0f;
    private float prevSliderValue = 0f;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        slider.gameObject.SetActive(false);
        playBtn.gameObject.SetActive(false);
        pauseBtn.gameObject.SetActive(false);
        handleStartScale = handle.transform.localScale;
    }

    public void PlayAnim()
    {
        // A value above 0.99 counts as finished, so playing from the end rewinds to 0 before the
        // start point goes to the tween.
        if (slider.normalizedValue > 0.99)
        {
            slider.normalizedValue = 0f;
        }
        StateManager.instance.StartAnimTween(slider.normalizedValue);
        isPlaying = true;
        UpdatePlayPauseButtons();
        // Transitions stay blocked until PauseAnim or the end check in SliderUpdate calls
        // AllowTransitions.
        StateManager.instance.DisallowTransitions();
    }

    public void PauseAnim()
    {
        StateManager.instance.StopAnimTween();
        isPlaying = false;
        UpdatePlayPauseButtons();
        StateManager.instance.AllowTransitions();
    }

    public void ResetAnim()
    {
        PauseAnim();
        UpdateSliderNormPos(0f);
    }

    public void HandlePress()
    {
        Messenger.Broadcast<bool>("Camera Enabled", false);
        // Enlarges the handle to 1.5 times its Start scale while held, e.g. (1, 1, 1) becomes
        // (1.5, 1.5, 1); z is set to 1 rather than scaled.
        handle.transform.localScale = new Vector3(handleStartScale.x * 1.5f, handleStartScale.y * 1.5f, 1f);
        PauseAnim();
    }

    public void HandleRelease()
    {
        Messenger.Broadcast<bool>("Camera Enabled", true);
        handle.transform.localScale = handleStartScale;
    }

    private void UpdatePlayPauseButtons()
    {
        // Play and pause are shown exclusively by isPlaying; the activeSelf checks skip SetActive
        // when nothing would change.
        if (shouldBeActive)
        {
            if (playBtn.gameObject.activeSelf != !isPlaying)
            {
                playBtn.gameObject.SetActive(!isPlaying);
            }
            if (pauseBtn.gameObject.activeSelf != isPlaying)
            {
                pauseBtn.gameObject.SetActive(isPlaying);
            }
        }
        else
        {
            if (playBtn.gameObject.activeSelf)
            {
                playBtn.gameObject.SetActive(false);
            }
            if (pauseBtn.gameObject.activeSelf)
            {
                pauseBtn.gameObject.SetActive(false);
            }
        }
    }

    public void SetSliderActive(bool isActive)
    {
        shouldBeActive = isActive;
        slider.gameObject.SetActive(isActive);
        if (isActive)
        {
            playBtn.gameObject.SetActive(!isPlaying);
            pauseBtn.gameObject.SetActive(isPlaying);
        }
        else
        {
            playBtn.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(false);
        }
    }

    public void UpdateSliderNormPos(float newPos)
    {
        slider.normalizedValue = newPos;
    }

    public void SliderUpdate()
    {
        prevSliderValue = sliderValue;
        sliderValue = slider.normalizedValue;
        anim.SetFloat("currentTime", slider.normalizedValue);
        if (anim2 != null)
        {
            anim2.SetFloat("currentTime", slider.normalizedValue);
        }

        // Requires the value to have risen since the last call, so 0.98 to 0.995 ends playback but
        // a drag from 1.0 back to 0.995 does not. This only resets the flag, buttons and
        // transition lock; it does not call StopAnimTween.
        if (slider.normalizedValue > 0.99 && prevSliderValue < sliderValue)
        {
            isPlaying = false;
            UpdatePlayPauseButtons();
            StateManager.instance.AllowTransitions();
        }
    }
}
