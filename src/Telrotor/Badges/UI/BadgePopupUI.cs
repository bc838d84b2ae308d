using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Telrotor.Badges;

namespace Telrotor.Badges.UI
{
    public class BadgePopupUI : MonoBehaviour
    {
        [Header("Prefab References")]
        [SerializeField] private Image badgeIcon;
        [SerializeField] private TextMeshProUGUI badgeNameText;
        [SerializeField] private TextMeshProUGUI badgeDescText;
        [SerializeField] private Animator popupAnimator; // Optional animation
        
        /// <summary>
        /// Polled every frame by BadgePopupController to end the display early.
        /// </summary>
        public bool IsClosed { get; private set; }

        // This gets called by BadgePopupController when spawning the prefab
        public void Setup(BadgeDefinition badgeDef)
        {
            if (badgeNameText != null) badgeNameText.text = badgeDef.BadgeName;
            if (badgeDescText != null) badgeDescText.text = badgeDef.Description;
            if (badgeIcon != null) badgeIcon.sprite = badgeDef.Icon;
        }

        // Call this method from a UI Button on the prefab to manually dismiss the popup
        public void ClosePopup()
        {
            // A second click returns here, so the hide trigger and the delayed Destroy are issued
            // only once.
            if (IsClosed) return;
            
            IsClosed = true;
            PlayHideAnimation();
            
            // Wait a bit for the hide animation before destroying
            Destroy(gameObject, 0.5f);
        }

        // Optional Animation Triggers
        public void PlayShowAnimation()
        {
            // The trigger names must match trigger parameters in the popup's Animator controller.
            // Without an Animator, both calls do nothing.
            if(popupAnimator != null) popupAnimator.SetTrigger("Show");
        }

        public void PlayHideAnimation()
        {
            if(popupAnimator != null) popupAnimator.SetTrigger("Hide");
        }
    }
}
