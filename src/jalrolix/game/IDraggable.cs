using UnityEngine;
using UnityEngine.EventSystems;

namespace quarefen.jalrolix.game
{
    /// <summary>
    /// A 3D object that InputManager drags: it receives the pointer event with the pointer's world
    /// position (begin and end) or the world movement since the last drag event.
    /// </summary>
    public interface IDraggable
    {
        void OnBeginDrag(PointerEventData eventData, Vector3 worldPosition);
        void OnDrag(PointerEventData eventData, Vector3 worldDelta);
        void OnEndDrag(PointerEventData eventData, Vector3 worldPosition);
    }
}
