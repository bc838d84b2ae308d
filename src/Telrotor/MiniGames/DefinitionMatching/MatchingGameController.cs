/*
 * Builds a term-to-definition matching board. Terms are spawned in list order on the left and
 * definitions from a shuffled copy on the right, each node tagged with its pair's id. A pooled
 * line is handed out for each connection attempt. ValidateMatch compares the two node ids and, on
 * success, locks the line and redraws it between the anchors. Each success increments matchCount,
 * and once it reaches the number of pairs the fixed reward is paid and completion is invoked and
 * broadcast.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Telrotor.MiniGames.DefinitionMatching
{
    public class MatchingGameController : MonoBehaviour
    {
        [Header("Data Source")]
        public List<MatchItemData> matchingPairs;

        [Header("UI Containers")]
        public Transform termContainerLeft;
        public Transform definitionContainerRight;
        public RectTransform lineDrawingContainer; // IMPORTANT: Must be the topmost UI object to ensure lines draw OVER cards

        [Header("Prefabs")]
        public GameObject termNodePrefab;
        public GameObject definitionNodePrefab;
        public GameObject lineConnectionPrefab;

        [Header("Events")]
        public UnityEvent OnGameComplete;

        // Track how many are matched
        private int matchCount = 0;
        
        // Line object pooling
        private List<UILineConnection> linePool = new List<UILineConnection>();
        
        private Camera mainCam;

        [Header("Audio (Optional)")]
        public AudioClip successSound;
        public AudioClip errorSound;
        private AudioSource audioSource;

        private void Start()
        {
            mainCam = Camera.main;
            // Reuses an AudioSource already on the object, otherwise adds one.
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            InitializeGame();
        }

        public void InitializeGame()
        {
            // Destroy is deferred to the end of the frame, so the old children still exist while
            // the new ones are spawned below. Pooled lines are only deactivated.
            ClearContainers();
            matchCount = 0;

            // Spawn Terms
            foreach (var pair in matchingPairs)
            {
                GameObject termObj = Instantiate(termNodePrefab, termContainerLeft);
                UITermNode node = termObj.GetComponent<UITermNode>();
                if (node != null)
                {
                    node.Setup(pair.id, pair.term, this);
                }
            }

            // Shuffle and Spawn Definitions
            List<MatchItemData> shuffledDefinitions = new List<MatchItemData>(matchingPairs);
            // A copy is shuffled so matchingPairs keeps its order for the term column, and the two
            // columns come out in different orders.
            ShuffleList(shuffledDefinitions);

            foreach (var pair in shuffledDefinitions)
            {
                GameObject defObj = Instantiate(definitionNodePrefab, definitionContainerRight);
                UIDefinitionNode node = defObj.GetComponent<UIDefinitionNode>();
                if (node != null)
                {
                    node.Setup(pair.id, pair.definition);
                }
            }
        }

        // --- Drawing Pool Logic ---
        public UILineConnection GetLineFromPool()
        {
            // Look for an inactive line in the pool
            foreach (var line in linePool)
            {
                // The line is reactivated and moved to the end of its siblings, so it draws above
                // the other lines in the container.
                if (!line.gameObject.activeInHierarchy)
                {
                    line.gameObject.SetActive(true);
                    line.transform.SetAsLastSibling(); 
                    return line;
                }
            }

            // If none available, instantiate a new one
            GameObject lineObj = Instantiate(lineConnectionPrefab, lineDrawingContainer);
            UILineConnection newLine = lineObj.GetComponent<UILineConnection>();
            // A new line is created only when every pooled line is active, so the pool grows to
            // the largest number of lines shown at once.
            linePool.Add(newLine);
            return newLine;
        }

        public void ReturnLineToPool(UILineConnection line)
        {
            // Null is ignored. A returned line simply becomes inactive, which makes it a candidate
            // for the next GetLineFromPool call.
            if (line != null)
            {
                line.gameObject.SetActive(false);
            }
        }

        // --- Validation ---
        public bool ValidateMatch(UITermNode termNode, UIDefinitionNode definitionNode, UILineConnection activeLine)
        {
            // A definition that is already matched rejects any further term with the error sound,
            // so each definition holds at most one line.
            if (definitionNode.isMatched)
            {
                PlayError();
                return false; // Cannot match an already matched definition
            }

            // Matching is by id only, so pairs that share an id accept each other's terms.
            if (termNode.assignedId == definitionNode.assignedId)
            {
                // Correct Match!
                definitionNode.MarkAsMatched();
                PlaySuccess();
                
                // Visually lock the line into place (Green)
                activeLine.SetColorState(1);

                // Calculate Anchor Points for Line
                Vector3 termPos = termNode.connectionAnchor.position;
                Vector3 defPos = definitionNode.connectionAnchor.position;

                // We must convert world positions to local space within the line container
                Vector3 localTermPos = lineDrawingContainer.InverseTransformPoint(termPos);
                Vector3 localDefPos = lineDrawingContainer.InverseTransformPoint(defPos);

                // Both ends are the card anchors, not the pointer position, so the locked line
                // runs exactly between the two cards.
                activeLine.DrawLine(localTermPos, localDefPos);

                // Stop it from blocking further raycasts (optional, helps with UI Dragging)
                Image lineImg = activeLine.GetComponent<Image>();
                if (lineImg != null) lineImg.raycastTarget = false;

                // Counted only on success, after the line is drawn.
                CheckGameComplete();
                return true;
            }
            else
            {
                PlayError();
                // On failure the line is left as it is, and the caller receives false.
                return false;
            }
        }

        private void CheckGameComplete()
        {
            matchCount++;
            // With 5 pairs, the fifth success takes this branch. The notice sits inside the
            // MoneyManager check, so it appears only when a MoneyManager exists.
            if (matchCount >= matchingPairs.Count)
            {
                Debug.Log("[MatchingGame] PERFECT SCORE!");

                if (MoneyManager.Instance != null)
                {
                    MoneyManager.Instance.AddMoney(100000);
                    if (NotificationManager.Instance != null)
                    {
                        NotificationManager.Instance.ShowNotification("Matching Game Selesai! Mendapatkan Rp 100.000", false);
                    }
                }

                // Completion is invoked and the success event raised whether or not a MoneyManager
                // exists.
                OnGameComplete?.Invoke();

                // Broadcast to Daily Checklist & all other systems
                Telrotor.Events.GameEventManager.TriggerMiniGameSuccess("MythSlyer");
            }
        }

        // Global mouse to local container conversion
        public Vector2 GetLocalPointInLineContainer(Vector3 position, Camera eventCam)
        {
            // Converts a screen position into the container's local space using the given event
            // camera. RectTransformUtility expects a null camera for a Screen Space Overlay
            // canvas.
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                lineDrawingContainer,
                position,
                eventCam,
                out localPoint
            );
            return localPoint;
        }

        private void ClearContainers()
        {
            foreach (Transform child in termContainerLeft)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in definitionContainerRight)
            {
                Destroy(child.gameObject);
            }
            foreach (var line in linePool)
            {
                line.gameObject.SetActive(false); // Pool them for reuse later
            }
        }

        private void PlaySuccess()
        {
            if (successSound != null && audioSource != null)
                audioSource.PlayOneShot(successSound);
        }

        private void PlayError()
        {
            if (errorSound != null && audioSource != null)
                audioSource.PlayOneShot(errorSound);
        }

        // Fisher-Yates Shuffle
        private void ShuffleList<T>(List<T> list)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                // r lies in i..n-1 because integer Range excludes its upper bound; only the copy
                // passed in is reordered.
                int r = i + Random.Range(0, n - i);
                T temp = list[r];
                list[r] = list[i];
                list[i] = temp;
            }
        }
    }
}
