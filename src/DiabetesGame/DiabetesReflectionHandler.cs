/*
 * Lets the player write a reflection, submit it to the game manager and reopen it for editing. One
 * action button toggles between submitting and editing, and SetSubmittedState keeps isSubmitted,
 * the input field's lock, the button label and the next button's visibility in step. A reflection
 * already stored in the game manager is shown on start in the submitted state; the next button
 * starts chapter 8.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DiabetesGame
{
    public class DiabetesReflectionHandler : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField inputField;
        public Button actionButton;
        public TMPro.TextMeshProUGUI buttonText;
        public Button nextButton;

        private bool isSubmitted = false;

        private void Start()
        {
            if (actionButton != null)
            {
                actionButton.onClick.AddListener(OnActionButtonClicked);
            }
            if (nextButton != null)
            {
                nextButton.onClick.AddListener(OnNextButtonClicked);
                // Hidden until a reflection is submitted; SetSubmittedState controls it from then
                // on.
                nextButton.gameObject.SetActive(false);
            }

            // Pre-fill if a reflection was already saved
            if (DiabetesGameManager.Instance != null)
            {
                string existingReflection = DiabetesGameManager.Instance.GetReflection();
                if (!string.IsNullOrEmpty(existingReflection))
                {
                    inputField.text = existingReflection;
                    SetSubmittedState(true);
                }
                else
                {
                    SetSubmittedState(false);
                }
            }
        }

        private void OnActionButtonClicked()
        {
            // While submitted, the button acts as edit: it unlocks the field without clearing the
            // saved text.
            if (isSubmitted)
            {
                // Edit mode
                SetSubmittedState(false);
                return;
            }

            string text = inputField.text;
            // Empty or whitespace-only text is ignored, leaving the state unchanged.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            if (DiabetesGameManager.Instance != null)
            {
                DiabetesGameManager.Instance.SetReflection(text);
            }

            SetSubmittedState(true);
        }

        /// <summary>
        /// Single place that switches between modes, so the four pieces of UI state cannot drift
        /// apart.
        /// </summary>
        private void SetSubmittedState(bool submitted)
        {
            isSubmitted = submitted;
            
            inputField.interactable = !submitted;
            
            if (buttonText != null)
            {
                buttonText.text = submitted ? "Ubah" : "Kirim";
            }
            
            if (nextButton != null)
            {
                nextButton.gameObject.SetActive(submitted);
            }
        }

        private void OnNextButtonClicked()
        {
            if (DiabetesGameManager.Instance != null)
            {
                DiabetesGameManager.Instance.StartChapter(8);
            }
        }
    }
}
