/*
 * Highlights the part the user picks and restores it afterwards. A part is highlighted in one of
 * three ways. A comma-separated list of mesh names from PartsInfoBox swaps every listed renderer
 * to clickedMaterial. A CamFocusObject highlights itself. Otherwise the clicked renderer's own
 * materials are swapped. The original materials are kept so the next click or DeselectCurrentPart
 * can put them back. In experimental mode, clicks count only in the Parts state and also slide the
 * info panel in with the part's data.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PartFunctionality : MonoBehaviour
{
    //for changing mat over
    public Material clickedMaterial;
    /// <summary>
    /// Original materials of the single clicked renderer, held until they are restored.
    /// </summary>
    private Material[] oldMaterials;

    //for multimesh
    private System.Collections.ArrayList oldMaterialsArray;
    /// <summary>
    /// Also set for multi-mesh and focus-object clicks, where it is the clicked object rather than
    /// a recoloured mesh.
    /// </summary>
    private GameObject clickedObject;
    /// <summary>
    /// Parallel to oldMaterialsArray: entry i holds the original materials of clickedObjects[i].
    /// </summary>
    private GameObject[] clickedObjects;
    public static PartFunctionality instance;
    private bool isMultiMesh;

    //for experimental
    public bool isExperimentalMode;

    /// <summary>
    /// Set only when the last click went through a CamFocusObject; it is checked before any
    /// material restore.
    /// </summary>
    CamFocusObject prevClickCamFocus;

    private void Awake()
    {
        instance = this;
    }

    //could have empty path or not
    public void PartClicked(GameObject clicked, string partName = "", CamFocusObject focusObj = null)
    {
        // With experimental mode off, StateManager is never consulted.
        if (isExperimentalMode && StateManager.instance.currentState != DisplayState.Parts) return;

        // The previous highlight is undone before the new one is applied. A focus object undoes
        // its own highlight; otherwise the stored materials go back.
        if (prevClickCamFocus != null)
        {
            prevClickCamFocus.UndoHighlight();
            prevClickCamFocus = null;
        }
        else
        {
            if (clickedObject != null && oldMaterials != null)
            {
                clickedObject.GetComponent<Renderer>().materials = oldMaterials; //set parts with materials stored
                clickedObject = null;
                oldMaterials = null;
            }
            // The multi-mesh restore also needs clickedObject, which is set together with
            // clickedObjects.
            if (clickedObject != null && clickedObjects != null && oldMaterialsArray != null)
            {

                for (int i = 0; i < clickedObjects.Length; i++)
                {
                    clickedObjects[i].GetComponent<Renderer>().materials = (Material[])oldMaterialsArray[i];
                }
                clickedObject = null;
                clickedObjects = null;
                oldMaterialsArray = null;
            }
        }

        clickedObject = clicked;

        //changing the clicked part to be highlighted
        string multiMesh = PartsInfoBox.instance.getMultiMesh(clickedObject.name);

        // Scenes whose name contains PX30 always take the focus-object or single-mesh path.
        if(SceneManager.GetActiveScene().name.Contains("PX30"))
        {
            //multimesh not set up for PX30 right now
            multiMesh = "";
        }

        if (!string.IsNullOrEmpty(multiMesh))
        {
            //then this part is made up of multiple meshes of the mother part clicked
            isMultiMesh = true;
            // For "Body,Cap", both names are looked up with GameObject.Find, so each name must
            // match an active object that has a Renderer.
            var parts = multiMesh.Split(',');
            oldMaterialsArray = new System.Collections.ArrayList();
            clickedObjects = new GameObject[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                GameObject partObject = GameObject.Find(parts[i]);
                clickedObjects[i] = partObject;
                // Each read of Renderer.materials returns a new array, so the stored array keeps
                // the originals while the next read is overwritten.
                oldMaterialsArray.Add(partObject.GetComponent<Renderer>().materials);
                Material[] materials = partObject.GetComponent<Renderer>().materials;
                partObject.GetComponent<Renderer>().materials = SelectCurrentPart(materials);
            }
        }
        else if(focusObj != null)
        {
            // Materials are not swapped here, so oldMaterials stays null and the next restore goes
            // through prevClickCamFocus.
            focusObj.Highlight();
            prevClickCamFocus = focusObj;
        }
        else
        {
            isMultiMesh = false;

            oldMaterials = clickedObject.GetComponent<Renderer>().materials; //store old mats
            Material[] materials = clickedObject.GetComponent<Renderer>().materials;
            clickedObject.GetComponent<Renderer>().materials = SelectCurrentPart(materials); //set parts with the clicked material

        }
        if (isExperimentalMode)
        {
            //if button was clicked, set part accordingly
            InfoPanelAnimator.instance.MoveObjectsIn();
            // A button can pass a display name; a click in the scene falls back to the object's
            // name.
            if (partName != "")
            {
                PartsInfoBox.instance.displayData(partName);
            }
            else
            {
                PartsInfoBox.instance.displayData(clickedObject.name);
            }
        }
    }


    //replaces every material of the part with the clicked material
    Material[] SelectCurrentPart(Material[] clickedMaterials)
    {
        // Edits the passed array in place and returns it. The slot count is kept, so every submesh
        // still gets a material.
        for (int i = 0; i < clickedMaterials.Length; i++)
        {
            clickedMaterials[i] = clickedMaterial;
        }
        return clickedMaterials;
    }
   
    /// <summary>
    /// Checks the three highlight kinds in the same order as PartClicked. The info panel slides out
    /// only when something was actually restored.
    /// </summary>
    public void DeselectCurrentPart()
    {
        if (prevClickCamFocus != null)
        {
            prevClickCamFocus.UndoHighlight();
            prevClickCamFocus = null;

            InfoPanelAnimator.instance.MoveObjectsOut();
        }
        else if (isMultiMesh)
        {
            //then set clicked parts to their old mats
            if (clickedObjects != null && clickedObjects.Length != 0)
            {
                // Relies on the same index order used when the originals were stored.
                for (int i = 0; i < clickedObjects.Length; i++)
                {
                    clickedObjects[i].GetComponent<Renderer>().materials = (Material[])oldMaterialsArray[i];
                }
                clickedObject = null;
                clickedObjects = null;
                oldMaterialsArray = null;

                InfoPanelAnimator.instance.MoveObjectsOut();
            }
        }
        else if (clickedObject != null && oldMaterials != null)
        {
            clickedObject.GetComponent<Renderer>().materials = oldMaterials;
            clickedObject = null;
            oldMaterials = null;

            InfoPanelAnimator.instance.MoveObjectsOut();
        }
    }
}
