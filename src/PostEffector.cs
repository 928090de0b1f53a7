/*
 * Runs every image rendered by the camera it sits on through materialToUse, in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostEffector : MonoBehaviour
{
    public Material materialToUse;
    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, materialToUse);
    }
}
