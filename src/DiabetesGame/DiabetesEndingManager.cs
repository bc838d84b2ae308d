/*
 * Fills the ending panel from the game manager singleton each time the panel is enabled and plays
 * the success sound. The restart button clears the save data, reloads the game state and starts
 * chapter 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DiabetesGame
{
    public class DiabetesEndingManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_Text quizCorrectText;
        public TMP_Text flashcardCountText;
        public TMP_Text finalBalanceText;
        public TMP_Text progressText;
        public TMP_Text closingMessageText;
        public Button restartButton;

        /// <summary>
        /// Runs on every enable, so the figures refresh each time the panel is shown.
        /// </summary>
        private void OnEnable()
        {
            DisplayStatistics();
        }

        /// <summary>
        /// Start runs once per component, so the listener is added only once even if the panel is
        /// shown again.
        /// </summary>
        private void Start()
        {
            // Setup button listeners
            restartButton.onClick.AddListener(OnRestartClicked);
        }

        private void DisplayStatistics()
        {
            // Without a game manager the texts keep what they had and no sound plays.
            if (DiabetesGameManager.Instance == null) return;

            int correct = DiabetesGameManager.Instance.GetQuizScore();
            int cards = DiabetesGameManager.Instance.GetFlashcardCount();
            int money = DiabetesGameManager.Instance.GetMoney();

            // The totals of 5 and 12 are fixed here and are not read from the quiz or the deck.
            quizCorrectText.text = $"Quiz Benar : {correct} / 5";
            flashcardCountText.text = $"Flashcard : {cards} / 12";
            // N0 adds group separators in the current culture and no decimals, so 15000 prints as
            // "Rp 15,000" under an English culture.
            finalBalanceText.text = "Saldo : Rp " + money.ToString("N0");
            progressText.text = "Progress : 100%";

            closingMessageText.text = 
                $"Diabetes mellitus bukan hanya tentang gula darah tinggi. Penyakit ini berkaitan dengan kebiasaan kecil yang dilakukan setiap hari.\n\n" +
                $"Memilih makanan sehat, aktif bergerak, mengelola stres, tidur cukup, dan memeriksakan kesehatan secara rutin adalah langkah sederhana yang dapat memberikan manfaat besar bagi masa depan.\n\n" +
                $"Terima kasih telah belajar dan bermain.";

            // Play success sound
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlaySuccess();
            }
        }

        private void OnRestartClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // Save data is reset first and loaded back, so StartChapter(1) saves the fresh state
            // through SaveGameState.
            if (DiabetesSaveManager.Instance != null)
            {
                DiabetesSaveManager.Instance.ResetGame();
            }

            if (DiabetesGameManager.Instance != null)
            {
                DiabetesGameManager.Instance.LoadGameState();
                DiabetesGameManager.Instance.StartChapter(1);
            }
        }
    }
}
