/*
 * Switches the viewer between its play, function and parts meshes, keeping one of them active at a
 * time, and handles part taps in parts mode. changeMesh records the view, sets up the animation
 * slider and the camera zoom through Messenger, then swaps meshes through switchMesh.
 * displayPartInfo listens for "Display Part Info" and, only in the PARTS view, tints the tapped
 * part, restores the previous part's material, shows the info box once and fills it.
 * displayWithTransition activates two hierarchies and hands all their descendants to a
 * TransitionObjectManager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class TALLELORMeshes : MonoBehaviour
{
    public GameObject playMesh, functionMesh, partsMesh;
    /// <summary>
    /// curMesh is the one mesh active now; changeMesh stages nextMesh before switchMesh swaps it
    /// in.
    /// </summary>
    private GameObject curMesh, nextMesh;
    private string curView;
    private Animator transition;

    public AnimSliderPartDeux animSlider;
    public PartsInfoBox partsInfoBox;
    public Animator partsInfoBoxAnimator;
    private bool partsInfoBoxVisible = false;

    /// <summary>
    /// The highlighted part's material from before tinting, put back when another part is tapped.
    /// </summary>
    private Material oldMaterial;
    public Material clickedMaterial;
    GameObject curPart, clickedPart;

    TransitionObjectManager transitionObjectManager;

    public bool isInPartsMode = false;

    private void Awake()
    {
        // The view starts in PLAY with playMesh as the current mesh, matching the "PLAY" case of
        // changeMesh.
        curView = "PLAY";
        animSlider.gameObject.SetActive(false);

        curMesh = playMesh;
        functionMesh.SetActive(false);

        Messenger.AddListener<GameObject>("Display Part Info", displayPartInfo);
    }

    public void changeMesh(string newMesh)
    {
        // Upper-casing lets "parts" or "Parts" match the cases below.
        newMesh = newMesh.ToUpper();
        animSlider.gameObject.SetActive(false);
        curView = newMesh;
        switch (newMesh)
        {
            case "PLAY":
                nextMesh = playMesh;
                animSlider.ResetAnim();
                // The slider is hidden and reset here; only PARTS shows it and starts playback.
                animSlider.SetSliderActive(false);
                isInPartsMode = false;
                Messenger.Broadcast<string>("Zoom Cam", "in");
                break;
            case "FUNCTION":
                nextMesh = functionMesh;
                isInPartsMode = false;
                Messenger.Broadcast<string>("Zoom Cam", "in");
                break;
            case "PARTS":
                animSlider.SetSliderActive(true);
                animSlider.gameObject.SetActive(true);
                animSlider.PlayAnim();

                nextMesh = partsMesh;
                isInPartsMode = true;
                // Sets speedParam on the outgoing mesh's Animator, before switchMesh deactivates
                // it.
                curMesh.GetComponent<Animator>().SetFloat("speedParam", 0.5f);
                Messenger.Broadcast<string>("Zoom Cam", "out");
                break;
        }
        switchMesh();
    }

    public void switchMesh()
    {
        // The old mesh is hidden before curMesh is reassigned, otherwise the reference to it would
        // be lost while it stayed visible.
        curMesh.SetActive(false);
        curMesh = nextMesh;
        curMesh.SetActive(true);
    }

    public void displayWithTransition(GameObject fromObj, GameObject toObj)
    {
        // The manager is looked up lazily on first use and cached for later calls.
        if (transitionObjectManager == null)
        {
            transitionObjectManager = FindObjectOfType<TransitionObjectManager>();
        }

        //Create a temporary list to contain our GameObjects for transition.
        List<GameObject> fromList = new List<GameObject>();
        List<GameObject> toList = new List<GameObject>();


        //Add our TransitionObjects into their respective lists
        fromList.Add(fromObj);
        toList.Add(toObj);

        fromObj.SetActive(true);

        // Both hierarchies are activated before their children are gathered, so the transition
        // gets visible objects.
        List<GameObject> fromDescendants = GetNestedTransforms(fromObj.transform).Select(x => x.gameObject).ToList();

        GetNestedTransforms(fromObj.transform).ForEach(x => x.gameObject.SetActive(true));


        toObj.SetActive(true);

        List<GameObject> toDescendants = GetNestedTransforms(toObj.transform).Select(x => x.gameObject).ToList();

        GetNestedTransforms(toObj.transform).ForEach(x => x.gameObject.SetActive(true));

        transitionObjectManager.TransitionTo(fromDescendants, toDescendants, transitionObjectManager.DefaultTransitionMaterial, transitionObjectManager.DefaultTransitionTime);
    }

    /// <summary>
    /// Depth-first collection of every descendant Transform, whether or not it has a MeshRenderer;
    /// a child's descendants are added before the child itself.
    /// </summary>
    private List<Transform> GetNestedTransforms(Transform baseObj)
    {
        List<Transform> descendants = new List<Transform>();

        foreach (Transform child in baseObj)
        {
            if (child.childCount > 0)
            {
                descendants.AddRange(GetNestedTransforms(child));
            }
            descendants.Add(child);
        }

        return descendants;
    }

    private void displayPartInfo(GameObject partClicked)
    {
        if (curView == "PARTS")
        {
            // Restores the previous part before the new one is tinted, so at most one part ever
            // shows clickedMaterial.
            if (curPart != null)
            {
                curPart.GetComponent<Renderer>().material = oldMaterial;

                curPart = null;
            }

            // Saved before the swap so the original look can come back on the next tap.
            oldMaterial = partClicked.GetComponent<Renderer>().material;
            partClicked.GetComponent<Renderer>().material = clickedMaterial;
            curPart = partClicked;

            Debug.Log("Cur Part: " + curPart.name + " : " + partsInfoBoxVisible);

            // The show animation runs only on the first tap; later taps just refresh the text.
            if (!partsInfoBoxVisible)
            {
                partsInfoBoxVisible = true;
                partsInfoBoxAnimator.SetFloat("speedParam", 1.0f);
                partsInfoBoxAnimator.SetTrigger("ShowInfoBox");
            }

            partsInfoBox.displayData(curPart.name);
        }
    }
}
