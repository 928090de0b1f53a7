/*
 * Treats a set of paired button objects as one selection group. Each index has an unclicked and a
 * clicked GameObject, and ButtonClick shows the clicked one for a single index and the unclicked
 * one for the rest. Start caches the Image and text of each unclicked button so ActivateButton can
 * dim or restore them. Button 3 is selected 0.2 s after start. Other scripts reach it through the
 * static instance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TwoPostUIManager : MonoBehaviour
{
    public static TwoPostUIManager instance;

    [SerializeField]
    private GameObject[] unclickedButtons;
    [SerializeField]
    private GameObject[] clickedButtons;
    [SerializeField]
    private GameObject btnReset;

    private Image[] icons;
    private TextMeshProUGUI[] labels;

    /// <summary>
    /// Both colours share one grey; the inactive one has a quarter of the alpha.
    /// </summary>
    private Color activeColor = new Color(0.333f, 0.337f, 0.356f, 1f);
    private Color inactiveColor = new Color(0.333f, 0.337f, 0.356f, 0.25f);

    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        icons = new Image[unclickedButtons.Length];
        labels = new TextMeshProUGUI[unclickedButtons.Length];
        for (int i = 0; i < unclickedButtons.Length; i++)
        {
            Transform t = unclickedButtons[i].transform;
            icons[i] = t.GetComponent<Image>();
            labels[i] = t.GetComponentInChildren<TextMeshProUGUI>();
        }
        // ButtonClick(3) runs later through Invoke by name, and needs at least four entries in
        // both button arrays.
        Invoke("DelayedInit", .2f);
    }

    private void DelayedInit()
    {
        ButtonClick(3);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ButtonClick(int id)
    {
        // Loops over the unclicked array, so clickedButtons must be at least as long. An id
        // outside the range leaves every button unclicked.
        for (int i = 0; i < unclickedButtons.Length; i++)
        {
            if (i == id)
            {
                clickedButtons[i].SetActive(true);
                unclickedButtons[i].SetActive(false);
            }
            else
            {
                clickedButtons[i].SetActive(false);
                unclickedButtons[i].SetActive(true);
            }
        }
    }

    public void ClickedPause()
    {
        // Resets only index 1 to its unclicked state and leaves the others as they are.
        clickedButtons[1].SetActive(false);
        unclickedButtons[1].SetActive(true);
    }

    public void SetResetVisibility(bool isVisible)
    {
        if (isVisible)
        {
            // Forwards to MenuNewAnimator.instance with a 0.5 argument, so that instance must
            // exist when this is called.
            MenuNewAnimator.instance.OpenReset(.5f);
        }
        else
        {
            MenuNewAnimator.instance.CloseReset(.5f);
        }
    }

    public void ActivateButton(int buttonID, bool shouldBeActive)
    {
        if (shouldBeActive)
        {
            // Tints only the cached unclicked-button icon and label; the clicked objects keep
            // their colours.
            icons[buttonID].color = activeColor;
            labels[buttonID].color = activeColor;
        }
        else
        {
            icons[buttonID].color = inactiveColor;
            labels[buttonID].color = inactiveColor;
        }
    }

    public void SetAllButtonsActive(bool shouldBeActive)
    {
        for (int i = 0; i < unclickedButtons.Length; i++)
        {
            ActivateButton(i, shouldBeActive);
        }
    }

    public void SetInfoButtonActive(bool isVisible)
    {

    }

    public void SetShowMenuButtonActive(bool isActive)
    {
    }
}
