using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DiabetesGame;

namespace DiabetesGame
{
    /// <summary>
    /// Controller for the drag-and-match chapter. Pillars report matches to it through Instance, so
    /// only one can be live at a time.
    /// </summary>
    public class DiabetesDragGameManager : MonoBehaviour
    {
        public static DiabetesDragGameManager Instance { get; private set; }

        [Header("Drag Elements")]
        public List<DraggablePillar> pillars = new List<DraggablePillar>();
        public List<PillarDropZone> dropZones = new List<PillarDropZone>();

        [Header("UI Status")]
        public Button checkButton;
        public TMP_Text statusText;

        private void Awake()
        {
            // The first instance wins. Any later duplicate destroys its whole GameObject, so other
            // components placed on that object go with it.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Setup Check button listener
            checkButton.onClick.AddListener(OnCheckButtonClicked);
            // Check stays locked until every pillar is matched. ResetGame locks it again.
            checkButton.interactable = false;

            statusText.text = "Tarik pilar dari kiri ke fungsi yang tepat di kanan!";

            // Reset game
            ResetGame();
        }

        public void OnMatchSuccess()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayCorrect();
            }

            // The count is rebuilt from each pillar's own state on every report. A pillar that
            // reports more than once is still counted only once.
            int matchCount = 0;
            foreach (var p in pillars)
            {
                if (p.IsMatched())
                {
                    matchCount++;
                }
            }

            statusText.text = $"Berhasil mencocokkan {matchCount} / {pillars.Count} pilar!";

            // With an empty pillars list, the first call unlocks Check, since 0 == 0.
            if (matchCount == pillars.Count)
            {
                statusText.text = "<color=green>Semua pilar cocok sempurna!</color>";
                checkButton.interactable = true;

                if (DiabetesAudioManager.Instance != null)
                {
                    DiabetesAudioManager.Instance.PlaySuccess();
                }
            }
        }

        private void OnCheckButtonClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // Chapter 6 is the flashcard panel in DiabetesGameManager.StartChapter.
            DiabetesGameManager.Instance.StartChapter(6); // Navigate forward to Flashcards
        }

        public void ResetGame()
        {
            foreach (var p in pillars)
            {
                p.ResetToStart();
            }

            foreach (var z in dropZones)
            {
                z.ResetZone();
            }

            checkButton.interactable = false;
        }
    }

    /// <summary>
    /// Closing screen. Statistics are refreshed in OnEnable, so they update each time
    /// StartChapter(8) activates the panel, not only on first load.
    /// </summary>
    public class DiabetesEndingManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_Text quizCorrectText;
        public TMP_Text flashcardCountText;
        public TMP_Text finalBalanceText;
        public TMP_Text progressText;
        public TMP_Text closingMessageText;
        public Button restartButton;

        private void OnEnable()
        {
            DisplayStatistics();
        }

        private void Start()
        {
            // Setup button listeners
            restartButton.onClick.AddListener(OnRestartClicked);
        }

        private void DisplayStatistics()
        {
            // Without the game manager, the texts keep whatever they held before and no sound
            // plays.
            if (DiabetesGameManager.Instance == null) return;

            int correct = DiabetesGameManager.Instance.GetQuizScore();
            int cards = DiabetesGameManager.Instance.GetFlashcardCount();
            int money = DiabetesGameManager.Instance.GetMoney();

            // The totals are fixed. The flashcard total of 12 matches the twelve cards built in
            // DiabetesFlashcardManager.SetupFlashcards.
            quizCorrectText.text = $"Quiz Benar : {correct} / 5";
            flashcardCountText.text = $"Flashcard : {cards} / 12";
            // N0 groups thousands using the current culture, e.g. 500000 shows as "500,000" or
            // "500.000".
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
