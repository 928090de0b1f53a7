/*
 * Builds and runs the whole grid menu: it sizes the layout from the screen aspect, places the
 * cells, lines and two sidebar blocks, and drives their animations as a group. Awake fixes a
 * 1024-unit-wide layout and publishes the static instance, and Start positions everything and
 * schedules the opening animation. A button flashes its cell and, after 0.2 s, either loads the
 * chosen scene through TransitionerSlim or hides the menu if that scene is already active. The
 * object survives scene loads, and ShowMenu and HideMenu fade a full-screen overlay over the
 * switch between the hidden and shown grid.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuUI : MonoBehaviour
{
    /// <summary>
    /// Holds the last MainMenuUI to run Awake; other code reaches the menu through it.
    /// </summary>
    public static MainMenuUI instance;

    /// <summary>
    /// -1 means no cell is selected; YesClicked loads a scene only when it is above -1.
    /// </summary>
    int selectedIndex = -1;

    float screenWidth, screenHeight, gridTotalWidth, gridTotalHeight, cellWidth, cellHeight;

    [SerializeField] MainMenuGridCell[] pumpCells;
    [SerializeField] RectTransform[] hLines;
    [SerializeField] RectTransform[] vLines;
    [SerializeField] MainMenuGridLine[] lines;
    [SerializeField] MainMenuBlocker[] sidebarBlockers;
    RectTransform leftBlockerTransform;
    RectTransform rightBlockerTransform;
    float camWidth, camHeight;

    [SerializeField] string[] sceneNames;

    [SerializeField] string[] descriptiveTexts;

    [SerializeField] Color lightColor;
    [SerializeField] Color darkColor;
    [SerializeField] Color blackColor;

    [SerializeField] Image totalOverlay;
    [SerializeField] Image totalBackground;
    [SerializeField] Image leftMarginBar;
    [SerializeField] Image rightMarginBar;



    string sceneToLoad;

    /// <summary>
    /// The layout is measured in units of a 1024-wide screen. Example: at 16:9, screenHeight is
    /// 576, the grid is 824 by 576 after 200 units go to the two sidebars, and each cell is 206 by
    /// 288.
    /// </summary>
    void Awake()
    {
        instance = this;

        // Kept across scene loads so the menu stays available after ButtonClicked switches scenes.
        DontDestroyOnLoad(gameObject);

        float aspectRatio = (float)Screen.width / Screen.height;

        screenWidth = 1024;
        screenHeight = screenWidth / aspectRatio;

        gridTotalWidth = screenWidth - 200;
        gridTotalHeight = screenHeight;

        cellWidth = gridTotalWidth / 4;
        cellHeight = gridTotalHeight / 2;

        camWidth = (cellWidth * 2 - 4) / screenWidth;
        camHeight = (screenHeight - 4) / screenHeight;

    }

    void Start()
    {
        // Needs at least two sidebar blockers: index 0 is the left one, index 1 the right.
        leftBlockerTransform = sidebarBlockers[0].transform as RectTransform;
        rightBlockerTransform = sidebarBlockers[1].transform as RectTransform;




        // Both sidebars are set 100 wide and moved 50 inward, matching the 200 units taken from
        // the grid width in Awake.
        if (SessionData.instance.isIphoneX)
        {
            leftBlockerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
            Vector2 leftmargpos = leftBlockerTransform.anchoredPosition;
            leftmargpos.x = 50;
            leftBlockerTransform.anchoredPosition = leftmargpos;

            rightBlockerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
            Vector2 rightmargpos = rightBlockerTransform.anchoredPosition;
            rightmargpos.x = -50;
            rightBlockerTransform.anchoredPosition = rightmargpos;
        }
        else
        {
            leftBlockerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
            Vector2 leftmargpos = leftBlockerTransform.anchoredPosition;
            leftmargpos.x = 50;
            leftBlockerTransform.anchoredPosition = leftmargpos;

            rightBlockerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
            Vector2 rightmargpos = rightBlockerTransform.anchoredPosition;
            rightmargpos.x = -50;
            rightBlockerTransform.anchoredPosition = rightmargpos;
        }




        Vector3 newpos;

        // A cell's array index sets its grid slot, so the order of pumpCells sets the layout.
        for (int i = 0; i < pumpCells.Length; i++)
        {
            pumpCells[i].Resize(i, cellWidth, cellHeight);
        }

        for (int i = 0; i < vLines.Length; i++)
        {
            newpos = vLines[i].anchoredPosition;
            newpos.x = (-cellWidth * 2) + (cellWidth * i);
            vLines[i].anchoredPosition = newpos;
        }

        for (int i = 0; i < hLines.Length; i++)
        {
            newpos = hLines[i].anchoredPosition;
            // Horizontal lines step one cell height from -1 height: with 288-unit cells, at -288,
            // 0 and 288.
            newpos.y = -cellHeight + (cellHeight * i);
            hLines[i].anchoredPosition = newpos;
        }

        // Only lines[0] gets a width, two cell widths minus 4 (408 with 206-unit cells).
        lines[0].Resize((cellWidth * 2) - 4);

        // The opening animation starts 1 s after layout.
        Invoke("StartMenuAnims", 1f);
    }

    
    void Update()
    {
    }
    
    /// <summary>
    /// index picks both the cell to flash and the scene name, so pumpCells and sceneNames must line
    /// up. The 0.2 s wait lets most of the 0.25 s flash play before loading.
    /// </summary>
    public void ButtonClicked(int index)
    {
        pumpCells[index].FlashIcon();
        sceneToLoad = sceneNames[index];
        Invoke("LoadScene", .2f);
    }

    void LoadScene()
    {
        // Choosing the scene that is already active closes the menu instead of reloading it.
        if(SceneManager.GetActiveScene().name == sceneToLoad)
        {
            HideMenu();
        }
        else
            TransitionerSlim.instance.LoadScene(sceneToLoad);
    }

    void StartMenuAnims()
    {
        for (int i = 0; i < pumpCells.Length; i++)
        {
            pumpCells[i].TriggerStartAnim();
        }

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].TriggerStartAnim();
        }

        for (int i = 0; i < sidebarBlockers.Length; i++)
        {
            // Sidebars ignore the height arguments and only fade from black to dark.
            sidebarBlockers[i].TriggerStartAnim(0, 0);
        }
    }

    void StartFastMenuAnims()
    {
        for (int i = 0; i < pumpCells.Length; i++)
        {
            pumpCells[i].TriggerFastStartAnim();
        }

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].TriggerFastStartAnim();
        }

        for (int i = 0; i < sidebarBlockers.Length; i++)
        {
            sidebarBlockers[i].TriggerFastStartAnim(0, 0);
        }
    }

    void StartFastMenuReverseAnims()
    {
        for (int i = 0; i < pumpCells.Length; i++)
        {
            pumpCells[i].TriggerFastStartReverseAnim();
        }

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].TriggerFastStartReverseAnim();
        }

        for (int i = 0; i < sidebarBlockers.Length; i++)
        {
            sidebarBlockers[i].TriggerFastStartReverseAnim(0, 0);
        }
    }

    void ShowSelectionMode()
    {
        for (int i = 0; i < pumpCells.Length; i++)
        {
            // Outer cells darken and cover up, centre cells take the selection look, and only
            // centre lines change colour.
            if (!pumpCells[i].IsCenterCell)
            {
                pumpCells[i].TriggerBlockerMode();
            }
            else
            {
                pumpCells[i].TriggerSelectionMode();
            }
        }

        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].IsCenterLine)
            {
                lines[i].TriggerSelectionMode();
            }
        }


        // Runs just after the 1.3 s delay that the fade-in below waits for.
        Invoke("EnablePumpCam", 1.31f);

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .5f, "delay", 1.3f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdatePumpCamAlpha"));
    }

    public void YesClicked()
    {
        if (selectedIndex > -1)
        {
            TransitionerSlim.instance.LoadScene(sceneNames[selectedIndex]);
        }

        FlashYesIcon();
    }

    public void NoClicked()
    {
        selectedIndex = -1;

        for (int i = 0; i < pumpCells.Length; i++)
        {
            if (!pumpCells[i].IsCenterCell)
            {
                // The 0.5 s delay lets the fade-outs below, which start at once and last 0.5 s,
                // finish before the cells return.
                pumpCells[i].ReverseBlockerMode(.5f);
            }
            else
            {
                pumpCells[i].ReverseSelectionMode(.5f);
            }
        }

        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].IsCenterLine)
            {
                lines[i].ReverseSelectionMode(.5f);
            }
        }

        FlashNoIcon();

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateModelTextVisibility"));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .5f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdatePumpCamAlpha", "oncomplete", "DisablePumpCam"));
    }

    public void FlashYesIcon()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .25, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateYesFlash"));
    }

    public void FlashNoIcon()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .25, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateNoFlash"));
    }

    void EnablePumpCam()
    {
    }

    void DisablePumpCam()
    {
    }

    public void ShowMenu()
    {
        ActivateOverlay();

        // The overlay fades in over 0.25 s, and ShowCellBlockers runs once its alpha reaches 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .25f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateOverlayVisibility", "oncomplete", "ShowCellBlockers"));
    }

    void ShowCellBlockers()
    {
        // Each cell goes back to a full-height black block with its text lowered before any
        // animation starts.
        for (int i = 0; i < pumpCells.Length; i++)
        {
            pumpCells[i].ActivateBlocker();
            pumpCells[i].gameObject.SetActive(true);
            pumpCells[i].ResetBlockersToStart();
        }

        sidebarBlockers[0].gameObject.SetActive(true);
        sidebarBlockers[1].gameObject.SetActive(true);

        sidebarBlockers[0].ResetToStart();
        sidebarBlockers[1].ResetToStart();


        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].gameObject.SetActive(true);
            lines[i].ResetToStart();
        }

        leftMarginBar.enabled = true;
        rightMarginBar.enabled = true;

        // The overlay clears at once to reveal the reset grid, then the fast start animation
        // plays.
        UpdateOverlayVisibility(0);


        StartFastMenuAnims();
    }

    void HideMenu()
    {
        // The reverse animations take 0.5 s plus up to 0.2 s of random cell delay, so the 0.75 s
        // wait covers them before the grid is switched off.
        StartFastMenuReverseAnims();

        Invoke("HideOverlay", .75f);
    }

    /// <summary>
    /// Reaches the same end state as HideOverlay without any animation.
    /// </summary>
    public void HideMenuInstant()
    {
        for (int i = 0; i < pumpCells.Length; i++)
        {
            pumpCells[i].DeactivateBlocker();
            pumpCells[i].gameObject.SetActive(false);
        }

        sidebarBlockers[0].gameObject.SetActive(false);
        sidebarBlockers[1].gameObject.SetActive(false);

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].gameObject.SetActive(false);
        }

        leftMarginBar.enabled = false;
        rightMarginBar.enabled = false;

        UpdateOverlayVisibility(0);

        DeactivateOverlay();
    }

    void HideOverlay()
    {
        // The overlay turns opaque at once to hide the grid being disabled, then fades out over
        // 0.25 s and is switched off at the end.
        ActivateOverlay();

        UpdateOverlayVisibility(1);

        for (int i = 0; i < pumpCells.Length; i++)
        {
            pumpCells[i].DeactivateBlocker();
            pumpCells[i].gameObject.SetActive(false);
        }

        sidebarBlockers[0].gameObject.SetActive(false);
        sidebarBlockers[1].gameObject.SetActive(false);

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].gameObject.SetActive(false);
        }

        leftMarginBar.enabled = false;
        rightMarginBar.enabled = false;

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", .25f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", "UpdateOverlayVisibility", "oncomplete", "DeactivateOverlay"));

    }

    void DeactivateOverlay()
    {
        totalOverlay.enabled = false;
    }

    void ActivateOverlay()
    {
        totalOverlay.enabled = true;
    }

    void UpdatePumpCamAlpha(float percent)
    {
    }

    void UpdateConfirmButtonPositions(float percent)
    {
    }

    void UpdateYesFlash(float percent)
    {
    }

    void UpdateNoFlash(float percent)
    {
    }

    void UpdateModelTextVisibility(float percent)
    {
    }

    /// <summary>
    /// Changes only the overlay's alpha, keeping its RGB.
    /// </summary>
    void UpdateOverlayVisibility(float percent)
    {
        Color newcol = totalOverlay.color;
        newcol.a = percent;
        totalOverlay.color = newcol;
    }
}
