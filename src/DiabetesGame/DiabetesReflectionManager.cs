/*
 * Collects a written reflection with a single submit button that both saves it to the game manager
 * and starts chapter 8. Any reflection already stored is shown in the field on start.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DiabetesGame
{
    public class DiabetesReflectionManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_InputField reflectionInputField;
        public Button submitButton;
        public TMP_Text warningText;

        private void Start()
        {
            submitButton.onClick.AddListener(OnSubmitClicked);
            if (warningText != null)
            {
                // The warning stays hidden until a too-short submission.
                warningText.gameObject.SetActive(false);
            }

            // If we previously typed it, show it
            if (DiabetesGameManager.Instance != null && !string.IsNullOrEmpty(DiabetesGameManager.Instance.GetReflection()))
            {
                reflectionInputField.text = DiabetesGameManager.Instance.GetReflection();
            }
        }

        private void OnSubmitClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // Requires at least five characters after trimming: "ok  " trims to "ok", length 2,
            // and shows the warning instead.
            if (string.IsNullOrEmpty(reflectionInputField.text) || reflectionInputField.text.Trim().Length < 5)
            {
                if (warningText != null)
                {
                    warningText.text = "Mohon berikan refleksi jawaban yang cukup jelas.";
                    warningText.gameObject.SetActive(true);
                }
                return;
            }

            // Save answer and move to next chapter
            if (DiabetesGameManager.Instance != null)
            {
                // The untrimmed text is saved; nothing is saved or advanced when the game manager
                // instance is absent.
                DiabetesGameManager.Instance.SetReflection(reflectionInputField.text);
                DiabetesGameManager.Instance.StartChapter(8);
            }
        }
    }
}
