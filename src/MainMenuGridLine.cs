/*
 * Fades one grid line's Image between black, dark and light colours with iTween tweens that call
 * the private Update methods by name, and sets its width on request. Start initialises lazily so
 * Resize can run before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuGridLine : MonoBehaviour
{
    [SerializeField] bool isCenterLine;
    public bool IsCenterLine { get { return isCenterLine; } }

    RectTransform myRect;
    Image img;

    [SerializeField] Color lightColor;
    [SerializeField] Color darkColor;
    [SerializeField] Color blackColor;

    void Start()
    {
        // Guarded so Resize can initialise early; Unity's later call then leaves the colour alone.
        if (myRect == null)
        {
            myRect = transform as RectTransform;
            img = GetComponent<Image>();
            img.color = blackColor;
        }
    }

    public void TriggerStartAnim()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate",
        "UpdateBlackToDark"));
    }

    public void TriggerFastStartAnim()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate",
        "UpdateBlackToDark"));
    }

    public void TriggerFastStartReverseAnim()
    {
        // The fast start tween run backwards, from dark to black.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate",
        "UpdateBlackToDark"));
    }

    public void TriggerSelectionMode()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateDarkToLight"));
    }

    public void ReverseSelectionMode(float delay)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateDarkToLight"));
    }

    public void TriggerStandardMode()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateDarkToLight"));
    }

    public void ResetToStart()
    {
        // Sets the colour to black, the state the start animations fade from.
        UpdateBlackToLight(0);
    }

    public void Resize(float newWidth)
    {
        // MainMenuUI.Start calls Resize, which may come before this object's own Start.
        if (myRect == null)
        {
            Start();
        }

        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
    }

    void UpdateBlackToDark(float percent)
    {
        img.color = Color.Lerp(blackColor, darkColor, percent);
    }

    void UpdateBlackToLight(float percent)
    {
        img.color = Color.Lerp(blackColor, lightColor, percent);
    }

    void UpdateDarkToLight(float percent)
    {
        img.color = Color.Lerp(darkColor, lightColor, percent);


    }
}
