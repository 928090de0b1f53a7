/*
 * Makes a model piece selectable by swapping the material on its renderers. Awake gathers its own
 * renderers and its children's, and remembers each one's shared material. SetSelected switches
 * every renderer to one shared highlight material and back again. Init receives the owning Part
 * and this piece's JSON node, whose comma-separated "MultiMesh" value names other pieces that are
 * selected together with this one through the Part's name lookup. Clicked raises OnClick, which
 * Part subscribes to.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace TALLELOR
{
    namespace Scenes
    {
        namespace Part
        {
            public class ClickablePart : MonoBehaviour
            {
                public delegate void Click(ClickablePart part);

                public Click OnClick;

                List<Renderer> renderers;
                List<Material> materials;

                /// <summary>
                /// Shared by every instance; the null check in Awake means only the first piece to
                /// wake loads it from Resources.
                /// </summary>
                static Material selectedMaterial;
                bool bSelected;

                JSONNode dataNode;
                Part partManagerRef;

                List<string> multimeshData;

                void Awake()
                {
                    if (selectedMaterial == null)
                        selectedMaterial = Resources.Load<Material>("TALLELOR/Scenes/Part/TALLELOR_Selection_Mat");
                                       
                    renderers = new List<Renderer>();
                    materials = new List<Material>();

                    Renderer r = GetComponent<Renderer>();

                    if (r != null)
                        renderers.Add(r);

                    // The children's renderers hold this object's own too, which is listed once above.
                    foreach (Renderer child in GetComponentsInChildren<Renderer>())
                        if (child != r)
                            renderers.Add(child);

                    // materials[i] belongs to renderers[i]; SetSelected relies on this index
                    // pairing to restore each renderer's own material.
                    for (int i = 0; i < renderers.Count; ++i)
                        materials.Add(renderers[i].sharedMaterial);
                }

                public void Init(Part partManagerRef, JSONNode dataNode)
                {
                    this.partManagerRef = partManagerRef;
                    this.dataNode = dataNode;

                    multimeshData = new List<string>();
                    // Without a "MultiMesh" entry the list stays empty, so selecting this piece
                    // selects no others.
                    if(dataNode["MultiMesh"] != null)
                    {
                        // For example "A,B" yields "A" and "B"; spaces after commas are kept, so
                        // names must match the dictionary keys exactly.
                        string[] data = ((string)dataNode["MultiMesh"]).Split(',');
                        multimeshData.AddRange(data);
                    }
                }

                void Clicked()
                {
                    if (OnClick != null)
                        OnClick(this);
                }

                /// <summary>
                /// Averages the world-space bounds centers of all renderers, for example centers
                /// (0,0,0) and (2,0,0) give (1,0,0).
                /// </summary>
                public Vector3 GetBoundsCenter()
                {
                    Vector3 center = Vector3.zero;

                    for (int i = 0; i < renderers.Count; ++i)
                    {
                        if (i == 0)
                            center = renderers[0].bounds.center;
                        else
                            center += renderers[i].bounds.center;
                    }

                    center /= renderers.Count;

                    return center;
                }

                public void SetSelected(bool bSelected, bool bUpdateMultiMeshes = false)
                {
                    // Returning on no change also ends the recursion when linked pieces name each
                    // other, since the partner is already in the new state.
                    if (this.bSelected == bSelected)
                        return;

                    this.bSelected = bSelected;

                    for (int i = 0; i < renderers.Count; ++i)
                    {
                        if (bSelected)
                            renderers[i].sharedMaterial = selectedMaterial;
                        else
                            renderers[i].sharedMaterial = materials[i];
                    }

                    // A call with true comes from a linked piece and does not spread further, so
                    // links reach exactly one level.
                    if (bUpdateMultiMeshes == false)
                    {
                        for (int i = 0; i < multimeshData.Count; ++i)
                        {
                            ClickablePart part = null;
                            // Names with no matching ClickablePart leave part null and are
                            // skipped.
                            partManagerRef.clickablePartsByName.TryGetValue(multimeshData[i], out part);
                            
                            if (part != null)
                                part.SetSelected(bSelected, true);
                        }
                    }
                }
            }
        }
    }
}
