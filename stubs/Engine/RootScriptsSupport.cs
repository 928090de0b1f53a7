// Stand-in of engine members that the root-level scripts of src/ call, written for this project
// from their callers: the UI event system's question whether the pointer is over a UI object.
namespace UnityEngine.EventSystems
{
    /// <summary>The UI event system: the pointer is over UI when the object under the finger is a UI object (it has a RectTransform).</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        public bool IsPointerOverGameObject()
        {
            GameObject go = Physics.underFinger;
            return go != null && go.activeInHierarchy && go.transform is RectTransform;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Drawing calls; there is no renderer, so nothing is drawn.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
