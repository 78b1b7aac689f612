/*
 * Passes UI drag events on to 3D objects. When a drag starts, it casts a ray from the main camera
 * through the pointer and keeps any IDraggable on the collider it hits, along with that object's
 * distance from the camera. Each later pointer position is turned into a world point at that same
 * depth. The object receives the world-space movement since the previous event. The kept object
 * and last world point are shared by the three drag callbacks, so OnBeginDrag has to run first,
 * and OnEndDrag clears the object. Deriving from Graphic makes the component a UI raycast target,
 * which is how these pointer events reach it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace quarefen.jalrolix.game
{

    public class InputManager : Graphic, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        IDraggable draggedObject;
        Vector3 lastDragWorldPos;
        float dragDistance;

        
        public void OnBeginDrag(PointerEventData eventData)
        {
            Vector3 mousePos = eventData.position;
            Camera cam = Camera.main;
            Ray ray = cam.ScreenPointToRay(mousePos);
            Debug.DrawRay(ray.origin, ray.direction, Color.red);

            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                draggedObject = hit.collider.GetComponent<IDraggable>();
                // This measures to the hit object's transform, not to the hit point. It becomes
                // the z depth for ScreenToWorldPoint, so pointer motion maps onto a plane at that
                // distance from the camera.
                dragDistance = (cam.transform.position - hit.transform.position).magnitude;
                mousePos.z = dragDistance;
                Vector3 mouseWorld = cam.ScreenToWorldPoint(mousePos);
                // This is seeded even when the hit has no IDraggable. OnDrag ignores it in that
                // case because it returns early on a null object.
                lastDragWorldPos = mouseWorld;

                if (draggedObject != null)
                {
                    draggedObject.OnBeginDrag(eventData, mouseWorld);
                }
            }

        }

        public void OnDrag(PointerEventData eventData)
        {
            if (draggedObject != null)
            {
                Vector3 mousePos = eventData.position;
                Camera cam = Camera.main;
                mousePos.z = dragDistance;
                Vector3 mouseWorld = cam.ScreenToWorldPoint(mousePos);

                // The callee gets only the movement since the last event. For example, going from
                // a world point of (1,0,5) to (1.5,0,5) passes (0.5,0,0).
                draggedObject.OnDrag(eventData, mouseWorld - lastDragWorldPos);

                lastDragWorldPos = mouseWorld;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (draggedObject != null)
            {
                Vector3 mousePos = eventData.position;
                Camera cam = Camera.main;
                MonoBehaviour mb = draggedObject as MonoBehaviour;

                // The depth is measured again from where the object sits now, instead of reusing
                // dragDistance, because the drag has moved it.
                mousePos.z = (cam.transform.position - mb.transform.position).magnitude;
                Vector3 mouseWorld = cam.ScreenToWorldPoint(mousePos);

                draggedObject.OnEndDrag(eventData, mouseWorld);

                draggedObject = null;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
