/*
 * Slides up to four UI panels vertically between a closed anchored y of -260 and an open y of
 * -114.65. MoveObjectsIn and MoveObjectsOut start one iTween ValueTo per panel with a random 0 to
 * 0.2 s delay. iTween then calls the matching UpdateBoxNIn method by name each frame with a 0 to 1
 * progress. isPanelVisible turns repeat calls in the same direction into no-ops, and the O and P
 * keys trigger in and out.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelAnimator : MonoBehaviour
{
    public bool PanelVisible
    {
        get
        {
            return isPanelVisible;
        }
    }

    public static InfoPanelAnimator instance;
    [SerializeField]
    private RectTransform[] bgs;

    private bool isPanelVisible = false;

    /// <summary>
    /// Progress 0 maps to boxClosedY and 1 to boxOpenY in each UpdateBoxNIn.
    /// </summary>
    private float boxOpenY = -114.65f;
    private float boxClosedY = -260f;

    private Vector2 ancPos;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        HideAllObjectsInstant();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            MoveObjectsIn();
        }

        if (Input.GetKeyDown(KeyCode.P))
        {
            MoveObjectsOut();
        }
    }

    public void MoveObjectsIn()
    {
        if (isPanelVisible)
        {
            return;
        }

        isPanelVisible = true;
        float maxDelay = 0.2f;

        for (int i = 0; i < bgs.Length; i++)
        {
            float thisDelay = Random.Range(0f, maxDelay);
            // The callback name comes from the index, e.g. i = 0 gives "UpdateBox1In"; with only
            // UpdateBox1In to UpdateBox4In defined, this relies on bgs holding at most four
            // panels.
            string updateMethod = "UpdateBox" + (i + 1).ToString() + "In";
            // easeOutBack overshoots past 1, and LerpUnclamped lets the panel travel briefly
            // beyond the open y before settling.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "delay", thisDelay, "easetype", iTween.EaseType.easeOutBack, "onupdate", updateMethod));
        }
        
    }

    public void MoveObjectsOut()
    {
        if (!isPanelVisible)
        {
            return;
        }

        isPanelVisible = false;
        float maxDelay = 0.2f;

        for (int i = 0; i < bgs.Length; i++)
        {
            float thisDelay = Random.Range(0f, maxDelay);
            // Reuses the "In" callbacks with the range reversed (1 to 0), so the same lerp carries
            // panels back to the closed y.
            string updateMethod = "UpdateBox" + (i + 1).ToString() + "In";
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5f, "delay", thisDelay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", updateMethod));
        }
    }

    private void HideAllObjectsInstant()
    {
        // Places every panel at the closed y; it indexes bgs[0] to bgs[3], so bgs needs four
        // entries when Start runs.
        UpdateBox1In(0f);
        UpdateBox2In(0f);
        UpdateBox3In(0f);
        UpdateBox4In(0f);
    }

    private void ShowAllObjectsInstant()
    {
        UpdateBGAlpha(1f);
    }

    private void UpdateBox1In(float percent)
    {
        ancPos = bgs[0].anchoredPosition;
        ancPos.y = Mathf.LerpUnclamped(boxClosedY, boxOpenY, percent);
        bgs[0].anchoredPosition = ancPos;
    }

    private void UpdateBox2In(float percent)
    {
        ancPos = bgs[1].anchoredPosition;
        ancPos.y = Mathf.LerpUnclamped(boxClosedY, boxOpenY, percent);
        bgs[1].anchoredPosition = ancPos;
    }

    private void UpdateBox3In(float percent)
    {
        ancPos = bgs[2].anchoredPosition;
        ancPos.y = Mathf.LerpUnclamped(boxClosedY, boxOpenY, percent);
        bgs[2].anchoredPosition = ancPos;
    }

    private void UpdateBox4In(float percent)
    {
        ancPos = bgs[3].anchoredPosition;
        ancPos.y = Mathf.LerpUnclamped(boxClosedY, boxOpenY, percent);
        bgs[3].anchoredPosition = ancPos;
    }

    private void UpdateBGAlpha(float percent)
    {
    }
}
