/*
 * Shows one badge in the list: its name, its icon, and either a completed state or a locked state
 * with progress. It forwards hover events to the shared tooltip controller, using the definition
 * from its last Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Telrotor.Badges;

namespace Telrotor.Badges.UI
{
    public class BadgeUIElement : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private Image badgeIcon;
        [SerializeField] private TextMeshProUGUI badgeNameText;
        [SerializeField] private TextMeshProUGUI progressText;
        [SerializeField] private Slider progressSlider;
        [SerializeField] private GameObject lockedOverlay;

        [Header("Tooltip Data")]
        private BadgeDefinition currentBadgeDef;

        /// <summary>
        /// Name text, icon, progress text and locked overlay must all be assigned; only the slider
        /// is optional.
        /// </summary>
        public void Setup(BadgeDefinition badgeDef, BadgeSaveData saveData)
        {
            currentBadgeDef = badgeDef;

            badgeNameText.text = badgeDef.BadgeName;
            badgeIcon.sprite = badgeDef.Icon;

            if (saveData.IsUnlocked)
            {
                lockedOverlay.SetActive(false);
                if (progressSlider != null) progressSlider.value = 1f;
                progressText.text = "Completed!";
                // Optional: make icon fully colored
                badgeIcon.color = Color.white;
            }
            else
            {
                lockedOverlay.SetActive(true);
                
                if (progressSlider != null)
                {
                    // Example: progress 2 with target 5 gives 0.4, which fits a slider left at its
                    // default 0 to 1 range.
                    progressSlider.value = saveData.ProgressValue / badgeDef.TargetValue;
                }
                
                // The same values appear as text, here "2 / 5".
                progressText.text = $"{saveData.ProgressValue} / {badgeDef.TargetValue}";
                badgeIcon.color = new Color(0.5f, 0.5f, 0.5f, 0.5f); // Dim out icon
            }
        }

        // Call this method from a UI EventTrigger (Pointer Enter) or Hover OnPointerEnter
        public void ShowTooltip()
        {
            // currentBadgeDef stays null until Setup runs, so hovering before then shows nothing.
            if (BadgeTooltipController.Instance != null && currentBadgeDef != null)
            {
                BadgeTooltipController.Instance.ShowTooltip(currentBadgeDef);
            }
        }

        // Call this method from a UI EventTrigger (Pointer Exit) or Hover OnPointerExit
        public void HideTooltip()
        {
            // Closes whichever tooltip is open, since the controller keeps only one.
            if (BadgeTooltipController.Instance != null)
            {
                BadgeTooltipController.Instance.HideTooltip();
            }
        }
    }
}
