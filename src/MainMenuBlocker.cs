/*
 * Drives one coloured UI block whose height, position, colour and alpha are tweened with iTween.
 * UpdateTarget must run first: it places the block at full size and stores a collapsed,
 * zero-height pose half a height lower, and UpdateBlockAnim interpolates between the two by a 0–1
 * fraction. The public Trigger and Reverse methods start ValueTo tweens that call the private
 * Update methods by name each frame, so renaming those methods stops the animation. A sidebar
 * block only changes colour, while any other block also grows or shrinks, and currentBlockHeight
 * keeps the last fraction so later tweens start from where the block is.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBlocker : MonoBehaviour
{
    /// <summary>
    /// When set, the block stays where it is and only fades between colours; the height tweens are
    /// skipped.
    /// </summary>
    [SerializeField] bool isSidebar;
    /// <summary>
    /// Full-size pose given to UpdateTarget; it is fraction 1 in UpdateBlockAnim.
    /// </summary>
    Vector2 targetBlockPos = Vector2.zero, targetBlockSize = Vector2.zero;
    /// <summary>
    /// Collapsed pose with the same x, y lowered by half the target height and height 0; it is
    /// fraction 0 in UpdateBlockAnim.
    /// </summary>
    Vector2 nonBlockPos = Vector2.zero, nonBlockSize = Vector2.zero;

    RectTransform myRect;
    Image img;

    [SerializeField] Color lightColor;
    [SerializeField] Color darkColor;
    [SerializeField] Color blackColor;

    /// <summary>
    /// Last fraction passed to UpdateBlockAnim, used as the start value when TriggerBlockMode or
    /// TriggerSelectionMode grows the block back to 1.
    /// </summary>
    float currentBlockHeight;

    void Start()
    {
        // Guarded so UpdateTarget can call this before Unity does; Unity's later call then does
        // nothing, so the colour is not forced back to black.
        if (myRect == null)
        {
            myRect = transform as RectTransform;
            img = GetComponent<Image>();
            img.color = blackColor;
        }
    }

    public void TriggerStartAnim(float delay, float endBlockHeight)
    {
        if (!isSidebar)
        {
            // Shrinks from full size to endBlockHeight over 1 s after the delay, then HideBlock
            // runs. The colour tween below has no delay and also lasts 1 s, so HideBlock's alpha 0
            // comes no earlier than the last colour write, which would otherwise overwrite the
            // alpha.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", endBlockHeight, "time", 1f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlockAnim",
            "oncomplete", "HideBlock"));

            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlackToLight"));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate",
            "UpdateBlackToDark"));
        }
    }

    /// <summary>
    /// Same steps as TriggerStartAnim at half the duration.
    /// </summary>
    public void TriggerFastStartAnim(float delay, float endBlockHeight)
    {
        if (!isSidebar)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", endBlockHeight, "time", .5f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlockAnim",
            "oncomplete", "HideBlock"));

            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlackToLight"));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate",
            "UpdateBlackToDark"));
        }
    }

    public void TriggerFastStartReverseAnim(float delay, float endBlockHeight)
    {
        if (!isSidebar)
        {


            // Alpha is restored first, since HideBlock left the block invisible at the end of a
            // start animation.
            ShowBlock();

            // Grows back from endBlockHeight to full after the delay, while the colour returns to
            // black at once without delay.
            iTween.ValueTo(gameObject, iTween.Hash("from", endBlockHeight, "to", 1, "time", .5f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlockAnim"));

            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlackToLight"));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate",
            "UpdateBlackToDark"));
        }
    }

    /// <summary>
    /// Snaps to the pre-animation state: full height for non-sidebar blocks, black colour, alpha 1.
    /// ShowBlock comes after the colour write because Color.Lerp also sets alpha.
    /// </summary>
    public void ResetToStart()
    {
        if (!isSidebar)
        {
            UpdateBlockAnim(1);
        }

        UpdateBlackToLight(0);
        ShowBlock();
    }

    public void TriggerBlockMode(float delay)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", currentBlockHeight, "to", 1, "time", 1f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlockAnim"));

        // Fades from light back to dark (fraction 1 to 0) while the block grows; this tween has no
        // delay.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateDarkToLight"));
    }

    public void TriggerSelectionMode(float delay)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", currentBlockHeight, "to", 1, "time", 1f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlockAnim"));

        // The colour is set to light immediately rather than tweened.
        UpdateDarkToLight(1);
    }

    public void ReverseSelectionMode(float delay)
    {
        // Collapses from full height to 0 regardless of currentBlockHeight.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlockAnim"));
    }

    public void ReverseBlockMode(float delay)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateBlockAnim"));

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1f, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateDarkToLight"));
    }

    /// <summary>
    /// Sizes the block and derives the collapsed pose. Example: pos (100, 150) and size (200, 300)
    /// give nonBlockPos (100, 0) and nonBlockSize (200, 0).
    /// </summary>
    public void UpdateTarget(Vector2 pos, Vector2 size)
    {
        targetBlockPos = pos;
        targetBlockSize = size;


        // Initialises myRect and img if Unity has not yet run Start, as when a grid cell resizes
        // from another object's Start.
        if (myRect == null)
        {
            Start();
        }

        myRect.anchoredPosition = targetBlockPos;
        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetBlockSize.x);
        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetBlockSize.y);

        nonBlockPos = targetBlockPos;
        nonBlockPos.y -= targetBlockSize.y / 2;
        nonBlockSize = targetBlockSize;
        nonBlockSize.y = 0;

    }

    /// <summary>
    /// With the example target above, fraction 0.5 gives height 150 at position (100, 75), and 0.1
    /// gives height 30.
    /// </summary>
    void UpdateBlockAnim(float percent)
    {
        currentBlockHeight = percent;

        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(nonBlockSize.y, targetBlockSize.y, percent));
        myRect.anchoredPosition = Vector2.Lerp(nonBlockPos, targetBlockPos, percent);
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

    void HideBlock()
    {
        UpdateBlockAlpha(0);
    }

    void ShowBlock()
    {
        UpdateBlockAlpha(1);
    }

    /// <summary>
    /// Changes only alpha, keeping the current RGB.
    /// </summary>
    void UpdateBlockAlpha(float percent)
    {
        Color newCol = img.color;
        newCol.a = percent;
        img.color = newCol;
    }
}
