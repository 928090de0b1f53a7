/*
 * Animates an info panel in and out. Each object and background image tweens between its Start
 * position and a hidden spot half a screen height above it, with random 0 to 0.2 s staggers. A
 * 0.25 s value tween runs alongside and drives UpdateBGAlpha. That method lerps each background's
 * own material copy between white with size 0 and the captured colour and size. isPanelVisible
 * makes repeated In or Out calls no-ops until the opposite call.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;

public class MoreInfoPanelAnimator : MonoBehaviour
{
    public bool PanelVisible
    {
        get
        {
            return isPanelVisible;
        }
    }

    public static MoreInfoPanelAnimator instance;
    [SerializeField]
    private Transform[] objects;
    private Vector3[] startPositions;
    private Vector3[] hiddenPositions;
    [SerializeField]
    private Image[] bgs;
    private float bgStartAlpha = 0f;
    private Material[] bgMaterials;
    private Vector3[] bgStartPositions;
    private Vector3[] bgHiddenPositions;

    private float bgStartSize = 0f;

    private Color bgStartColor;

    private bool isPanelVisible = false;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        startPositions = new Vector3[objects.Length];
        hiddenPositions = new Vector3[objects.Length];
        for (int i = 0; i < objects.Length; i++)
        {
            startPositions[i] = objects[i].position;
            // Offsets along world up by half the screen height, e.g. 540 for a 1080-pixel screen;
            // computed once, so a later resolution change leaves it as is.
            hiddenPositions[i] = objects[i].position + (Vector3.up * Screen.height * 0.5f);
        }
        bgStartAlpha = bgs[0].color.a;
        // Colour and size are read from bgs[0] alone and applied to every background, so bgs needs
        // at least one entry.
        bgStartColor = bgs[0].material.GetColor("_Color");
        bgStartSize = bgs[0].material.GetFloat("_Size");

        bgStartPositions = new Vector3[bgs.Length];
        bgHiddenPositions = new Vector3[bgs.Length];
        bgMaterials = new Material[bgs.Length];
        for (int i = 0; i < bgs.Length; i++)
        {
            bgStartPositions[i] = bgs[i].transform.position;
            bgHiddenPositions[i] = bgs[i].transform.position + (Vector3.up * Screen.height * 0.5f);
            // Each image gets its own material copy, so the _Color and _Size writes leave the
            // original material untouched.
            bgMaterials[i] = Instantiate(bgs[i].material);
            bgs[i].material = bgMaterials[i];
        }
        // Runs after the copies are assigned, so UpdateBGAlpha(0) writes into the per-image
        // materials.
        HideAllObjectsInstant();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void MoveObjectsIn()
    {
        if (isPanelVisible)
        {
            return;
        }

        isPanelVisible = true;
        float maxDelay = 0.2f;

        for (int i = 0; i < objects.Length; i++)
        {
            float thisDelay = Random.Range(0f, maxDelay);
            iTween.MoveTo(objects[i].gameObject, iTween.Hash("position", startPositions[i], "time", 0.5f, "delay", thisDelay, "easetype", iTween.EaseType.easeOutBack));
        }

        for (int i = 0; i < bgs.Length; i++)
        {
            float thisDelay = Random.Range(0f, maxDelay);
            iTween.MoveTo(bgs[i].gameObject, iTween.Hash("position", bgStartPositions[i], "time", 0.5f, "delay", thisDelay, "easetype", iTween.EaseType.easeOutBack));
        }

        // The fade starts at 0.25 s and ends at 0.5 s, while staggered moves end between 0.5 and
        // 0.7 s; "onupdatetarget" routes the progress to UpdateBGAlpha here.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.25f, "delay", 0.25f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateBGAlpha", "onupdatetarget", this.gameObject));
    }

    public void MoveObjectsOut()
    {
        if (!isPanelVisible)
        {
            return;
        }
        isPanelVisible = false;
        float maxDelay = 0.2f;

        for (int i = 0; i < objects.Length; i++)
        {
            float thisDelay = Random.Range(0f, maxDelay);
            // easeInExpo starts slowly and accelerates away, unlike the overshooting easeOutBack
            // entry.
            iTween.MoveTo(objects[i].gameObject, iTween.Hash("position", hiddenPositions[i], "time", 0.5f, "delay", thisDelay, "easetype", iTween.EaseType.easeInExpo));
        }

        for (int i = 0; i < bgs.Length; i++)
        {
            float thisDelay = Random.Range(0f, maxDelay);
            iTween.MoveTo(bgs[i].gameObject, iTween.Hash("position", bgHiddenPositions[i], "time", 0.5f, "delay", thisDelay, "easetype", iTween.EaseType.easeInExpo));
        }

        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.25f, "delay", 0.25f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdateBGAlpha", "onupdatetarget", this.gameObject));
    }

    private void HideAllObjectsInstant()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].position = hiddenPositions[i];
        }

        for (int i = 0; i < bgs.Length; i++)
        {
            bgs[i].transform.position = bgHiddenPositions[i];
        }
        UpdateBGAlpha(0f);        
    }

    private void ShowAllObjectsInstant()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].position = startPositions[i];
        }

        for (int i = 0; i < bgs.Length; i++)
        {
            bgs[i].transform.position = bgStartPositions[i];
        }
        UpdateBGAlpha(1f);
    }

    private void UpdateBGAlpha(float percent)
    {
        for (int i = 0; i < bgs.Length; i++)
        {
            // Progress 0 gives white with _Size 0 and 1 the captured values; e.g. a captured size
            // of 4 at 0.5 gives 2.
            bgMaterials[i].SetColor("_Color", Color.Lerp(Color.white, bgStartColor, percent));
            bgMaterials[i].SetFloat("_Size", Mathf.Lerp(0f, bgStartSize, percent));
        }
    }
}
