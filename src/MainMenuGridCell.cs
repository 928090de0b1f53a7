/*
 * Lays out one cell of a four-by-two menu grid and animates its text strip, its icon flash and its
 * own MainMenuBlocker. Resize must run before the animations: it positions and sizes the cell,
 * hands the same rectangle to the blocker, sizes the icon, bar and text, and caches the icon
 * Images. Each Trigger and Reverse method adds a small random delay per cell, forwards it to the
 * matching blocker method, and tweens the text position through UpdateTextRect, which iTween calls
 * by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuGridCell : MonoBehaviour
{
    [SerializeField] bool isCenterCell;
    public bool IsCenterCell { get { return isCenterCell; } }

    float currentWidth, currentHeight;
    int row, column;
    RectTransform myRect;

    [SerializeField] RectTransform iconRect;
    Image iconImage;
    [SerializeField] RectTransform barRect;
    [SerializeField] RectTransform textRect;

    [SerializeField] MainMenuBlocker blocker;

    [SerializeField] Color flashColor;

    Vector2 mainPos;
    Vector2 mainSize;
    Vector2 closedPos;
    Vector2 closedSize;

    Image[] icons;

    /// <summary>
    /// Fraction of the cell height that the 30-unit bar takes; passed to the blocker as the height
    /// it shrinks to.
    /// </summary>
    float barHeightPercent;

    /// <summary>
    /// myRect may already be set by Resize, which can run first; iconImage is assigned only here,
    /// so FlashIcon needs Start to have run.
    /// </summary>
    void Start()
    {
        if (myRect == null)
        {
            myRect = transform as RectTransform;
        }


        iconImage = iconRect.GetComponent<Image>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            HideMenu();
        }
    }

    /// <summary>
    /// Indices 0–3 fill the lower row and 4–7 the upper; column is index mod 4. Example: width 206,
    /// height 288 and index 5 give row 1, column 1, position (-103, 144) and barHeightPercent of
    /// about 0.104.
    /// </summary>
    public void Resize(int index, float newWidth, float newHeight)
    {
        currentWidth = newWidth;
        currentHeight = newHeight;
        barHeightPercent = 30 / currentHeight;

        row = (index < 4) ? -1 : 1;
        column = index % 4;

        // Set here too, since this can be called before this cell's Start.
        if (myRect == null)
            myRect = transform as RectTransform;

        Vector2 newpos = myRect.anchoredPosition;
        // x steps by one width from -1.5 widths, so columns 0–3 sit at -1.5, -0.5, 0.5 and 1.5
        // widths; y is half a height up or down.
        newpos.x = (currentWidth * -1.5f) + (currentWidth * column);
        newpos.y = (currentHeight / 2) * row;
        myRect.anchoredPosition = newpos;

        mainPos = newpos;

        closedPos = mainPos;

        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentWidth);
        myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentHeight);

        mainSize.x = currentWidth;
        mainSize.y = currentHeight;

        closedSize = mainSize;
        closedSize.y = 0;

        // The closed pose sits at y 0 for the upper row and one full height down for the lower
        // row.
        if (mainPos.y > 0)
            closedPos.y = 0;
        else
            closedPos.y = -currentHeight;

        Vector2 blockSize = new Vector2(currentWidth, currentHeight);

        blocker.UpdateTarget(newpos, blockSize);


        // The icon is square, fitting the height left after the 30-unit bar and never wider than
        // the cell.
        float iconSize = Mathf.Min(currentHeight - 30, currentWidth);

        iconRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, iconSize);
        iconRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, iconSize);

        newpos = iconRect.anchoredPosition;
        // The icon and bar sit at y 15; the text starts at -15 and UpdateTextRect slides it up to
        // 15.
        newpos.y = 15;
        iconRect.anchoredPosition = newpos;

        barRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentWidth);
        barRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30);
        newpos = barRect.anchoredPosition;
        newpos.x = 0;
        newpos.y = 15;
        barRect.anchoredPosition = newpos;



        textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentWidth);
        textRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30);
        newpos = textRect.anchoredPosition;
        newpos.x = 0;
        newpos.y = -15;
        textRect.anchoredPosition = newpos;

        // GetComponentsInChildren also returns the Image on iconRect itself; UpdateIconFlash
        // recolours this array, so FlashIcon needs Resize to have run first.
        icons = iconRect.GetComponentsInChildren<Image>();

        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].enabled = false;
            icons[i].enabled = true;
        }
    }

    public void TriggerStartAnim()
    {
        // A random delay of up to 0.3 s staggers the cells; the text waits 1 s more, the blocker's
        // shrink time, so it rises as the block finishes.
        float delay = Random.Range(0f, .3f);

        blocker.TriggerStartAnim(delay, barHeightPercent);

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .5, "delay", 1f + delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateTextRect"));
    }

    public void TriggerFastStartAnim()
    {
        float delay = Random.Range(0f, .2f);

        blocker.TriggerFastStartAnim(delay, barHeightPercent);

        // Starting at 0.35 s plus the delay, the text finishes at 0.6 s plus the delay, just after
        // the blocker's 0.5 s shrink.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .25, "delay", .35f + delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateTextRect"));
    }

    public void TriggerFastStartReverseAnim()
    {
        float delay = Random.Range(0f, .2f);

        blocker.TriggerFastStartReverseAnim(delay, barHeightPercent);

        // The text drops back at once with no delay, while the blocker's growth waits for its own
        // delay.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .25, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateTextRect"));
    }

    public void ActivateBlocker()
    {
        blocker.gameObject.SetActive(true);
    }

    public void DeactivateBlocker()
    {
        blocker.gameObject.SetActive(false);
    }

    public void ResetBlockersToStart()
    {
        blocker.ResetToStart();
        // Puts the text back at -15 to match the full-height black block.
        UpdateTextRect(0);
    }

    public void TriggerBlockerMode()
    {
        float delay = Random.Range(0f, .3f);

        blocker.TriggerBlockMode(delay);

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .5, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateTextRect"));
    }

    public void ReverseBlockerMode(float delay)
    {
        float randomDelay = Random.Range(0f, .3f);

        // Only the blocker gets the extra random stagger; the text uses the given delay alone.
        blocker.ReverseBlockMode(delay + randomDelay);

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .5, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateTextRect"));
    }

    public void TriggerSelectionMode()
    {
        float delay = Random.Range(0f, .3f);

        blocker.TriggerSelectionMode(delay);

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .5, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateTextRect"));
    }

    public void ReverseSelectionMode(float delay)
    {
        float randomDelay = Random.Range(0f, .3f);

        blocker.ReverseSelectionMode(delay + randomDelay);

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .5, "delay", delay, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateTextRect"));
    }

    public void FlashIcon()
    {
        // Fades the icon colour from flashColor back to white over 0.25 s.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .25, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateIconFlash"));
    }

    public void HideMenu()
    {
    }

    void UpdateTextRect(float percent)
    {
        Vector2 newpos = textRect.anchoredPosition;
        newpos.y = Mathf.Lerp(-15f, 15f, percent);
        textRect.anchoredPosition = newpos;
    }

    void UpdateIconFlash(float percent)
    {
        Color newcol = Color.Lerp(Color.white, flashColor, percent);
        iconImage.color = newcol;

        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].color = newcol;
        }
    }
}
