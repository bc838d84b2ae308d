/*
 * Marks a target slot for a DraggablePillar with the id it accepts and shows whether it is filled
 * by tinting its background. DraggablePillar reads isOccupied and calls SetOccupied on a correct
 * drop; ResetZone restores the empty look.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DiabetesGame
{
    public class PillarDropZone : MonoBehaviour
    {
        public string matchingPillarId;
        public string labelText;

        [Header("UI Status")]
        public Image bgImage;
        public TMP_Text label;
        [HideInInspector] public bool isOccupied = false;
        private DraggablePillar occupiedBy;

        private void Start()
        {
            if (label != null)
            {
                label.text = labelText;
            }
            // Start begins with the zone empty, whatever isOccupied held before.
            ResetZone();
        }

        public void SetOccupied(DraggablePillar pillar)
        {
            isOccupied = true;
            occupiedBy = pillar;
            if (bgImage != null)
            {
                // Correct match tint (light green)
                bgImage.color = new Color(0.2f, 0.8f, 0.2f, 0.8f);
            }
        }

        public void ResetZone()
        {
            isOccupied = false;
            occupiedBy = null;
            if (bgImage != null)
            {
                // Default tint (white transparent)
                bgImage.color = new Color(1f, 1f, 1f, 0.15f);
            }
        }
    }
}
