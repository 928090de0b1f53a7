// Stand-in of the engine's UI event system types (UnityEngine.EventSystems), written for this
// project from its callers: only the click handler interface and its event data.
namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
