/*
 * Runs a food sorting round that can be retried. Cards are shuffled and spawned. Each submit needs
 * every card in a zone, keeps correct cards in place, and sends wrong ones back while queueing
 * them for feedback. That queue is shown one popup per mistake and advanced by
 * OnFeedbackNextClicked. Only the mistake count of the first complete submit is kept, and an
 * all-correct submit pays the reward reduced by that count, then invokes and broadcasts
 * completion.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Telrotor.MiniGames.GIClassification
{
    public class GIMiniGameController : MonoBehaviour
    {
        [Header("Data Source")]
        public List<GIMiniGameItemData> allGameItems;

        [Header("UI Generation")]
        public GameObject draggableItemPrefab;
        public Transform draggableItemContainer;

        [Header("Validation UI")]
        public Button submitButton;

        [Header("Feedback Popup")]
        public GameObject feedbackPopup;
        public TMPro.TextMeshProUGUI feedbackItemNameText;
        public TMPro.TextMeshProUGUI feedbackNoteText;
        public UnityEngine.UI.Image feedbackItemImage;
        public Button feedbackNextButton;

        [Header("Events")]
        public UnityEvent OnGameComplete;

        private List<DraggableFoodItem> spawnedItems = new List<DraggableFoodItem>();
        private Queue<DraggableFoodItem> queuedMistakes = new Queue<DraggableFoodItem>();
        private int firstAttemptMistakeCount = -1; // -1 means not yet recorded
        /// <summary>
        /// Set only by HandlePerfectScore; after that every submit returns at once.
        /// </summary>
        private bool isGameCompleted = false;

        private void Start()
        {
            InitializeGame();

            if (submitButton != null)
            {
                submitButton.onClick.AddListener(ValidateAnswers);
            }
        }

        public void InitializeGame()
        {
            // Shuffles the serialized list itself in place, so the spawn order follows it.
            ShuffleList(allGameItems);

            foreach (var data in allGameItems)
            {
                GameObject itemObj = Instantiate(draggableItemPrefab, draggableItemContainer);
                DraggableFoodItem draggable = itemObj.GetComponent<DraggableFoodItem>();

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

            // Check if all items are placed
            foreach (var item in spawnedItems)
            {
                // A card with no zone stops this submit before any checks, including a card sent
                // back by an earlier submit. In that case the first-attempt count is not recorded
                // yet.
                if (item.CurrentZone == null)
                {
                    if (NotificationManager.Instance != null)
                    {
                        NotificationManager.Instance.ShowNotification("Belum semuanya dikerjakan!", true);
                    }
                    return;
                }
            }

            int correctCount = 0;
            // Cleared so the queue holds only this submit's mistakes. Any feedback from an earlier
            // submit that was not yet shown is dropped.
            queuedMistakes.Clear();

            foreach (var item in spawnedItems)
            {
                if (item.CurrentZone.zoneCategory == item.ItemData.correctCategory)
                {
                    correctCount++;
                    // Keep it in the zone!
                }
                else
                {
                    // Wrong category! Queue it and return to origin
                    queuedMistakes.Enqueue(item);
                    item.ReturnToOrigin(); // This clears CurrentZone so the user must put it somewhere else
                }
            }

            // Record first-attempt mistakes on the very first submit
            if (firstAttemptMistakeCount == -1)
            {
                // Later submits leave this value alone, so correcting mistakes on a retry never
                // lowers the penalty.
                firstAttemptMistakeCount = queuedMistakes.Count;
            }

            Debug.Log($"[GIMiniGame] Validation complete. {correctCount}/{spawnedItems.Count} correct. First attempt mistakes: {firstAttemptMistakeCount}");

            // Every card is in a zone at this point, so any card not counted correct has been
            // queued. The else branch therefore always has at least one mistake.
            if (correctCount == spawnedItems.Count)
            {
                HandlePerfectScore();
            }
            else
            {
                if (queuedMistakes.Count > 0)
                {
                    if (NotificationManager.Instance != null)
                    {
                        NotificationManager.Instance.ShowNotification($"Ada {queuedMistakes.Count} jawaban yang salah!", true);
                    }
                    // Shows the first mistake; each OnFeedbackNextClicked shows the next one.
                    ShowNextMistakeFeedback();
                }
            }
        }

        private void ShowNextMistakeFeedback()
        {
            // Once the queue is empty the popup closes. This only hides feedback; the game
            // finishes on a later all-correct submit.
            if (queuedMistakes.Count == 0)
            {
                if (feedbackPopup != null) feedbackPopup.SetActive(false);
                return; 
            }

            DraggableFoodItem mistakeItem = queuedMistakes.Dequeue();
            // Any category other than LowGI gets the high label.
            string correctZoneName = mistakeItem.ItemData.correctCategory == GICategory.LowGI ? "Rendah" : "Tinggi";
            string feedbackMessage = $"Ayuk coba lagi, kamu dapat menaruh {mistakeItem.ItemData.itemName} di indeks glikemik {correctZoneName}!\n\n{mistakeItem.ItemData.educationalNote}";

            if (feedbackItemNameText != null)
            {
                feedbackItemNameText.text = mistakeItem.ItemData.itemName;
            }
            if (feedbackNoteText != null)
            {
                feedbackNoteText.text = feedbackMessage;
            }
            // When the asset has no sprite, the image keeps whatever sprite it showed last.
            if (feedbackItemImage != null && mistakeItem.ItemData.itemImage != null)
            {
                feedbackItemImage.sprite = mistakeItem.ItemData.itemImage;
            }

            if (feedbackPopup != null)
            {
                feedbackPopup.SetActive(true);
            }
        }

        public void OnFeedbackNextClicked()
        {
            // After user closes a feedback, either show next feedback OR finish the mini-game
            ShowNextMistakeFeedback();
        }

        private void HandlePerfectScore()
        {
            Debug.Log("[GIMiniGame] PERFECT SCORE!");
            isGameCompleted = true;

            int baseReward = 100000;
            int penaltyPerMistake = 10000;
            // Example: 3 first-attempt mistakes give 100000 - 30000 = 70000. Ten or more mistakes
            // give 0, since Max clamps at zero.
            int finalReward = Mathf.Max(0, baseReward - (firstAttemptMistakeCount * penaltyPerMistake));

            // Payment and notice happen only with a MoneyManager; the completion below runs either
            // way.
            if (MoneyManager.Instance != null)
            {
                MoneyManager.Instance.AddMoney(finalReward);
                if (NotificationManager.Instance != null)
                {
                    string rewardMsg = firstAttemptMistakeCount == 0
                        ? $"Luar Biasa! Misi Selesai. Mendapatkan Rp {finalReward:N0}"
                        : $"Selesai! Mendapatkan Rp {finalReward:N0} (Penalti {firstAttemptMistakeCount} kesalahan)";
                    NotificationManager.Instance.ShowNotification(rewardMsg, false);
                }
            }

            OnGameComplete?.Invoke();

            // Broadcast to Daily Checklist & all other systems
            Telrotor.Events.GameEventManager.TriggerMiniGameSuccess("MoleculeMapper");
        }

        // Fisher-Yates Shuffle
        private void ShuffleList<T>(List<T> list)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                // Integer Range excludes its upper bound, so r lies in i..n-1, and an empty list
                // skips the loop.
                int r = i + UnityEngine.Random.Range(0, n - i);
                T temp = list[r];
                list[r] = list[i];
                list[i] = temp;
            }
        }
    }
}
