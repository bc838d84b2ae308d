/*
 * Fills a tooltip prefab's fields from a badge definition and lets a button on the prefab destroy
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Telrotor.Badges;

namespace Telrotor.Badges.UI
{
    public class BadgeTooltipUI : MonoBehaviour
    {
        [Header("Prefab References")]
        [SerializeField] private Image badgeIcon;
        [SerializeField] private TextMeshProUGUI badgeNameText;
        [SerializeField] private TextMeshProUGUI badgeDescText;
        [SerializeField] private TextMeshProUGUI educationalMeaningText;

        /// <summary>
        /// Unassigned fields are skipped, but badgeDef itself must be non-null;
        /// BadgeTooltipController checks this before calling.
        /// </summary>
        public void Setup(BadgeDefinition badgeDef)
        {
            if (badgeNameText != null) badgeNameText.text = badgeDef.BadgeName;
            if (badgeDescText != null) badgeDescText.text = badgeDef.Description;
            if (educationalMeaningText != null) educationalMeaningText.text = badgeDef.EducationalMeaning;
            if (badgeIcon != null) badgeIcon.sprite = badgeDef.Icon;
        }

        public void CloseTooltip()
        {
            // Afterwards the controller's reference compares equal to null, so its HideTooltip
            // does nothing.
            Destroy(gameObject);
        }
    }
}
