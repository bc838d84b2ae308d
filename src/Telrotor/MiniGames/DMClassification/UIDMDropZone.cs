/*
 * Drop target that passes any dropped object carrying DraggableDMItem to that card's
 * SetAssignedZone. Other dropped objects are ignored, and the zone accepts any number of cards.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Telrotor.MiniGames.DMClassification
{
    public class UIDMDropZone : MonoBehaviour, IDropHandler
    {
        [Tooltip("Is this the Gejala or Faktor Risiko zone?")]
        public DMCategory zoneCategory;
        
        public void OnDrop(PointerEventData eventData)
        {
            if (eventData.pointerDrag != null)
            {
                var dmItem = eventData.pointerDrag.GetComponent<DraggableDMItem>();
                if (dmItem != null)
                {
                    dmItem.SetAssignedZone(this);
                }
            }
        }
    }
}
