/*
 * Drop target for the food cards. A dropped object carrying DraggableFoodItem is passed to its
 * SetAssignedZone with this zone, and anything else is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Telrotor.MiniGames.GIClassification
{
    public class UIDropZone : MonoBehaviour, IDropHandler
    {
        [Tooltip("Is this the High GI or Low GI zone?")]
        public GICategory zoneCategory;
        
        public void OnDrop(PointerEventData eventData)
        {
            if (eventData.pointerDrag != null)
            {
                var foodItem = eventData.pointerDrag.GetComponent<DraggableFoodItem>();
                if (foodItem != null)
                {
                    foodItem.SetAssignedZone(this);
                }
            }
        }
    }
}
