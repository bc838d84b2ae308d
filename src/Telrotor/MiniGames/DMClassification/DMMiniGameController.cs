/*
 * Runs a two-phase sorting quiz. It shuffles the item assets and spawns one draggable card per
 * asset. On submit it checks that every card sits in a drop zone, then compares each zone's
 * category with the card's correct category. Each comparison becomes a DMAnswerResult in a queue,
 * and the score and coin reward are shown and paid once. The review button then takes results off
 * that queue one popup at a time. When the queue is empty, completion is invoked and broadcast,
 * and isGameCompleted blocks any second scoring.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Telrotor.MiniGames.DMClassification
{
    // Holds one per-item answer result for the sequential review phase
    public class DMAnswerResult
    {
        /// <summary>
        /// Filled in at submit time, so the review shows the zone chosen at that moment even if
        /// cards are moved afterwards.
        /// </summary>
        public DMMiniGameItemData ItemData;
        public DMCategory PlayerAnswer;
        public bool IsCorrect;
    }

    public class DMMiniGameController : MonoBehaviour
    {
        [Header("Data Source")]
        public List<DMMiniGameItemData> allGameItems;

        [Header("UI Generation")]
        public GameObject draggableItemPrefab;
        public Transform draggableItemContainer;

        [Header("Validation")]
        public Button submitButton;

        [Header("Result Panel – Score (Phase 1)")]
        public GameObject resultPanel;
        public TMPro.TextMeshProUGUI correctAnswersText;
        public TMPro.TextMeshProUGUI rewardText;
        public Button reviewButton;           // "Lihat Jawaban" – starts the per-item phase

        [Header("Review Popup – Per-item (Phase 2)")]
        public GameObject reviewPopup;
        public UnityEngine.UI.Image reviewItemImage;
        public TMPro.TextMeshProUGUI reviewItemNameText;
        public TMPro.TextMeshProUGUI reviewStatusText;    // "✅ Benar" atau "❌ Salah"
        public TMPro.TextMeshProUGUI reviewAnswerText;    // e.g. "Jawaban benar: Faktor Risiko"
        public TMPro.TextMeshProUGUI reviewNoteText;      // educational note
        public TMPro.TextMeshProUGUI reviewCounterText;   // e.g. "3 / 10"
        public Button reviewNextButton;

        [Header("Reward Settings")]
        public int rewardPerCorrectAnswer = 10000;

        [Header("Events")]
        public UnityEvent OnGameComplete;

        // Internal state
        private List<DraggableDMItem> spawnedItems = new List<DraggableDMItem>();
        /// <summary>
        /// Filled in spawn order by ValidateAnswers and emptied by one entry per review step.
        /// totalReviewCount keeps the original size, so the running position can be worked out as
        /// entries leave.
        /// </summary>
        private Queue<DMAnswerResult> reviewQueue = new Queue<DMAnswerResult>();
        private int totalReviewCount = 0;
        /// <summary>
        /// Set when the score is shown. After that ValidateAnswers returns at once, so the reward
        /// cannot be paid a second time.
        /// </summary>
        private bool isGameCompleted = false;

        private void Start()
        {
            // Both panels start hidden and are only turned on by the score and review steps.
            if (resultPanel != null) resultPanel.SetActive(false);
            if (reviewPopup != null) reviewPopup.SetActive(false);

            InitializeGame();

            if (submitButton != null) submitButton.onClick.AddListener(ValidateAnswers);
            if (reviewButton != null) reviewButton.onClick.AddListener(StartReviewQueue);
            if (reviewNextButton != null) reviewNextButton.onClick.AddListener(OnReviewNextClicked);
        }

        public void InitializeGame()
        {
            // Shuffles the serialized list itself in place, so the spawn order and the later
            // review order both follow the shuffled order.
            ShuffleList(allGameItems);

            foreach (var data in allGameItems)
            {
                GameObject itemObj = Instantiate(draggableItemPrefab, draggableItemContainer);
                DraggableDMItem draggable = itemObj.GetComponent<DraggableDMItem>();

                // An instance without DraggableDMItem is still created but not tracked, so it
                // never counts toward validation or score.
                if (draggable != null)
                {
                    draggable.Setup(data);
                    spawnedItems.Add(draggable);
                }
            }
        }

        public void ValidateAnswers()
        {
            if (isGameCompleted) return;

            foreach (var item in spawnedItems)
            {
                // Any card with no zone stops the submit before scoring. isGameCompleted stays
                // false, so the player can place the rest and submit again.
                if (item.CurrentZone == null)
                {
                    if (NotificationManager.Instance != null)
                        NotificationManager.Instance.ShowNotification("Belum semuanya dikerjakan!", true);
                    return;
                }
            }

            int correctCount = 0;

            // Cleared before refilling, so the queue holds exactly one result per spawned card
            // from this submit.
            reviewQueue.Clear();
            foreach (var item in spawnedItems)
            {
                // Only exact enum equality counts. With no spawned cards the loops are skipped,
                // the score reads 0 / 0 and the reward is 0.
                bool isCorrect = item.CurrentZone.zoneCategory == item.ItemData.correctCategory;
                if (isCorrect) correctCount++;

                reviewQueue.Enqueue(new DMAnswerResult
                {
                    ItemData     = item.ItemData,
                    PlayerAnswer = item.CurrentZone.zoneCategory,
                    IsCorrect    = isCorrect
                });
            }

            // Stored before any dequeue, so ShowNextReviewItem can work out the position from the
            // shrinking queue.
            totalReviewCount = reviewQueue.Count;

            Debug.Log($"[DMMiniGame] {correctCount}/{spawnedItems.Count} correct.");
            ShowScorePhase(correctCount);
        }

        private void ShowScorePhase(int correctCount)
        {
            // The flag is set before the UI update and the payment, so any later submit returns
            // early.
            isGameCompleted = true;

            if (resultPanel != null) resultPanel.SetActive(true);

            if (correctAnswersText != null)
                correctAnswersText.text = $"Jawaban Benar: {correctCount} / {spawnedItems.Count}";

            // Example: 7 correct at 10000 each gives 70000. The N0 format shows it as a whole
            // number with the current culture's group separators.
            int reward = correctCount * rewardPerCorrectAnswer;
            if (rewardText != null)
                rewardText.text = $"Koin: +{reward:N0}";

            // The reward is paid here at scoring time, before any review, and only when a
            // MoneyManager instance exists.
            if (MoneyManager.Instance != null)
                MoneyManager.Instance.AddMoney(reward);
        }

        // ── Phase 2: Per-Item Review ───────────────────────────────────────

        private void StartReviewQueue()
        {
            // Hides the score panel and shows the first queued result. With an empty queue this
            // goes straight to completion.
            if (resultPanel != null) resultPanel.SetActive(false);
            ShowNextReviewItem();
        }

        private void ShowNextReviewItem()
        {
            // An empty queue means every result has been shown, so the popup closes,
            // OnGameComplete runs and the success event is raised with this game's key. This
            // branch is reached by the Next click after the last item.
            if (reviewQueue.Count == 0)
            {
                if (reviewPopup != null) reviewPopup.SetActive(false);
                OnGameComplete?.Invoke();
                Telrotor.Events.GameEventManager.TriggerMiniGameSuccess("DMClassification");
                return;
            }

            DMAnswerResult result = reviewQueue.Dequeue();
            // Counts from 1. With 10 results, the first dequeue leaves 9, so the counter reads 1 /
            // 10, and the last item reads 10 / 10.
            int reviewed = totalReviewCount - reviewQueue.Count;

            if (reviewCounterText != null)
                reviewCounterText.text = $"{reviewed} / {totalReviewCount}";

            if (reviewItemImage != null)
            {
                // The image object is hidden when the asset has no sprite, so the previous item's
                // picture never stays on screen.
                bool hasImage = result.ItemData.itemImage != null;
                reviewItemImage.gameObject.SetActive(hasImage);
                if (hasImage) reviewItemImage.sprite = result.ItemData.itemImage;
            }

            if (reviewItemNameText != null)
                reviewItemNameText.text = result.ItemData.itemName;

            if (reviewStatusText != null)
                reviewStatusText.text = result.IsCorrect ? "✅ Benar!" : "❌ Salah";

            if (reviewAnswerText != null)
            {
                // A correct answer shows only the category. A wrong one shows the chosen and the
                // correct category on two lines.
                if (result.IsCorrect)
                {
                    reviewAnswerText.text = "Kategori: " + CategoryLabel(result.ItemData.correctCategory);
                }
                else
                {
                    reviewAnswerText.text =
                        "Jawaban Anda: " + CategoryLabel(result.PlayerAnswer) +
                        "\nJawaban Benar: " + CategoryLabel(result.ItemData.correctCategory);
                }
            }

            if (reviewNoteText != null)
            {
                // A null note and an empty note both hide the note text.
                bool hasNote = !string.IsNullOrEmpty(result.ItemData.educationalNote);
                reviewNoteText.gameObject.SetActive(hasNote);
                if (hasNote) reviewNoteText.text = result.ItemData.educationalNote;
            }

            if (reviewNextButton != null)
            {
                TMPro.TextMeshProUGUI btnLabel = reviewNextButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                if (btnLabel != null)
                    btnLabel.text = reviewQueue.Count == 0 ? "Selesai ✓" : "Lanjut →";
            }

            if (reviewPopup != null) reviewPopup.SetActive(true);
        }

        public void OnReviewNextClicked()
        {
            ShowNextReviewItem();
        }

        // ── Helpers ───────────────────────────────────────────────────────

        private static string CategoryLabel(DMCategory cat)
        {
            // Maps the two enum members to display text. Any other value, such as a cast integer,
            // yields a dash.
            switch (cat)
            {
                case DMCategory.Gejala:      return "Gejala";
                case DMCategory.FaktorRisiko: return "Faktor Risiko";
                default:                      return "—";
            }
        }

        // Fisher-Yates Shuffle
        private void ShuffleList<T>(List<T> list)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                // Integer Random.Range excludes its upper bound, so r falls in i..n-1; for
                // example, n = 4 and i = 1 give r in 1..3. Each position swaps with itself or a
                // later one, and an empty list skips the loop.
                int r = i + UnityEngine.Random.Range(0, n - i);
                T temp = list[r];
                list[r] = list[i];
                list[i] = temp;
            }
        }
    }
}
