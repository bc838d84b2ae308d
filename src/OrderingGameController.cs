/*
 * Runs a drag-to-order mini-game: it builds one slot per entry in processSteps and one card per
 * step in shuffled order, then plays an intro that blocks card input until it ends. SubmitOrder
 * reads each slot's occupying card and compares it with processSteps at the same index. A full but
 * wrong order opens a reused review popup; a correct one pays a reward once, plays a sound and
 * raises OnGameComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OrderingGameController : MonoBehaviour
{
    [Header("Data Source")]
    public List<ProcessStepData> processSteps;

    [Header("UI Containers")]
    public Transform cardPoolContainer; 
    public Transform slotContainer;     
    public Transform dragContainer;     

    [Header("Prefabs")]
    public GameObject cardPrefab;
    public GameObject slotPrefab;
    public GameObject reviewPopupPrefab;
    
    [Header("Events")]
    public UnityEvent OnGameComplete;

    [Header("Audio")]
    public AudioClip successSFX;
    public AudioClip errorSFX;
    /// <summary>
    /// Taken from this GameObject in Awake, or added there when absent.
    /// </summary>
    private AudioSource audioSource;

    /// <summary>
    /// Slot order matches processSteps indices; card order is the shuffled creation order, which
    /// the intro animates.
    /// </summary>
    private List<OrderingSlotUI> activeSlots = new List<OrderingSlotUI>();
    private List<OrderingCardUI> activeCards = new List<OrderingCardUI>();
    private bool isComplete = false;

    [Header("Shuffle Animation")]
    [Tooltip("Delay (seconds) between each card flying in.")]
    public float cardFlyInDelay = 0.2f;
    [Tooltip("Duration (seconds) for one card to fly into position.")]
    public float cardFlyInDuration = 0.6f;
    [Tooltip("How far (pixels) each card starts away from its final position.")]
    public float cardFlyInDistance = 300f;
    [Tooltip("Number of rapid swap passes to show the shuffle effect.")]
    public int shuffleSwapPasses = 6;
    [Tooltip("Duration (seconds) of each swap during the shuffle phase.")]
    public float swapDuration = 0.2f;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    private void Start()
    {
        InitializeGame();
    }

    /// <summary>
    /// Can be called again to restart: the board is emptied first, and the intro starts last so it
    /// animates the new cards.
    /// </summary>
    public void InitializeGame()
    {
        ClearBoard();
        CreateSlots();
        CreateCards();
        isComplete = false;
        StartCoroutine(PlayShuffleIntro());
    }

    private void ClearBoard()
    {
        // Destroy only takes effect at the end of the frame, so the lists are cleared at once to
        // track only the new objects.
        foreach (Transform child in slotContainer) Destroy(child.gameObject);
        foreach (Transform child in cardPoolContainer) Destroy(child.gameObject);
        activeSlots.Clear();
        activeCards.Clear();
    }

    private void CreateSlots()
    {
        for (int i = 0; i < processSteps.Count; i++)
        {
            GameObject slotObj = Instantiate(slotPrefab, slotContainer);
            OrderingSlotUI slot = slotObj.GetComponent<OrderingSlotUI>();
            slot.Setup(i, this);
            activeSlots.Add(slot);
        }
    }

    private void CreateCards()
    {
        // A copy is shuffled so processSteps keeps the correct order that slots and the review
        // depend on.
        List<ProcessStepData> shuffledSteps = new List<ProcessStepData>(processSteps);
        Shuffle(shuffledSteps);

        foreach (var step in shuffledSteps)
        {
            GameObject cardObj = Instantiate(cardPrefab, cardPoolContainer);
            OrderingCardUI card = cardObj.GetComponent<OrderingCardUI>();
            card.Setup(step, this);
            activeCards.Add(card);
        }
    }

    // ─────────────────────────────────────────────────────────────
    //  SHUFFLE INTRO ANIMATION
    // ─────────────────────────────────────────────────────────────

    private IEnumerator PlayShuffleIntro()
    {
        // Disable all interactions while intro plays
        SetCardsInteractable(false);

        // 1. Stagger-pop each card in from zero scale and a random tilt
        List<Coroutine> popIns = new List<Coroutine>();

        foreach (OrderingCardUI card in activeCards)
        {
            RectTransform rt = card.GetComponent<RectTransform>();
            CanvasGroup cg = card.GetComponent<CanvasGroup>();

            // Each card starts invisible, at zero scale and tilted up to 45 degrees either way.
            float angle = Random.Range(-45f, 45f);
            if (cg != null) cg.alpha = 0f;
            if (rt != null) 
            {
                rt.localScale = Vector3.zero;
                rt.localRotation = Quaternion.Euler(0, 0, angle);
            }

            popIns.Add(StartCoroutine(AnimateCardPopIn(rt, cg, angle, cardFlyInDuration)));
            // With the defaults (0.2 s apart, 0.6 s each), the fifth card starts at 0.8 s and ends
            // near 1.4 s.
            yield return new WaitForSeconds(cardFlyInDelay);
        }

        // Wait until the last card finishes popping in
        if (popIns.Count > 0)
        {
            // Yielding a Coroutine waits for it to finish; because all pop-ins share one duration,
            // the last one started is the last to end.
            yield return popIns[popIns.Count - 1];
        }

        // 2. Shuffle Rocking: rapid swaps between +20 and -20
        for (int pass = 0; pass < shuffleSwapPasses; pass++)
        {
            // Passes alternate -20, 20, -20 and so on; with 6 passes of 0.2 s, rocking lasts 1.2 s
            // before the 0.2 s settle.
            float targetAngle = (pass % 2 == 0) ? -20f : 20f;
            yield return StartCoroutine(RockAllCards(targetAngle, swapDuration));
        }

        // 3. Smooth settle to 0 degrees over final swapDuration
        yield return StartCoroutine(RockAllCards(0f, swapDuration));

        // Re-enable interactions
        SetCardsInteractable(true);
    }

    /// <summary>
    /// Pops a single card in (scale, rotation and alpha) with an ease-out curve.
    /// </summary>
    private IEnumerator AnimateCardPopIn(RectTransform rt, CanvasGroup cg, float startAngle, float duration)
    {
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // t is clamped so the last frame cannot overshoot; the cubic ease gives 0.875 at t =
            // 0.5, so most of the growth happens early.
            float t = Mathf.Clamp01(elapsed / duration);
            // Ease-out cubic: fast start, gentle settle
            float ease = 1f - Mathf.Pow(1f - t, 3f);

            if (rt != null)
            {
                rt.localScale = Vector3.one * ease;
                rt.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(startAngle, 0f, ease));
            }
            if (cg != null) cg.alpha = ease;

            yield return null;
        }

        // Exact final values are set here, which also covers a zero duration where the loop never
        // runs.
        if (rt != null)
        {
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;
        }
        if (cg != null) cg.alpha = 1f;
    }

    /// <summary>
    /// Lerps all active card RectTransforms to a target angle simultaneously.
    /// </summary>
    private IEnumerator RockAllCards(float targetAngle, float duration)
    {
        RectTransform[] rts = new RectTransform[activeCards.Count];
        float[] startAngles = new float[activeCards.Count];

        for (int i = 0; i < activeCards.Count; i++)
        {
            rts[i] = activeCards[i].GetComponent<RectTransform>();
            // eulerAngles.z is read in 0..360, so -20 reads as 340; shifting it to -20 makes a
            // lerp to 20 turn 40 degrees instead of 320.
            startAngles[i] = rts[i] != null ? rts[i].localRotation.eulerAngles.z : 0f;

            // Normalize angle to -180..180 for smooth lerp
            if (startAngles[i] > 180f) startAngles[i] -= 360f;
        }

        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);

            for (int i = 0; i < rts.Length; i++)
            {
                if (rts[i] != null)
                {
                    rts[i].localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(startAngles[i], targetAngle, t));
                }
            }

            yield return null;
        }

        // Snap to exact target
        foreach (RectTransform rt in rts)
        {
            if (rt != null) rt.localRotation = Quaternion.Euler(0, 0, targetAngle);
        }
    }

    private void SetCardsInteractable(bool interactable)
    {
        foreach (OrderingCardUI card in activeCards)
        {
            CanvasGroup cg = card.GetComponent<CanvasGroup>();
            if (cg != null)
            {
                // With both flags off, cards ignore clicks and drags during the intro; cards
                // without a CanvasGroup are not changed.
                cg.interactable = interactable;
                cg.blocksRaycasts = interactable;
            }
        }
    }

    /// <summary>
    /// Does nothing; results come only from SubmitOrder.
    /// </summary>
    public void OnCardPlaced()
    {
        // No reward trigger here
    }

    public void SubmitOrder()
    {
        if (isComplete) return;

        int filledSlots = 0;
        bool isAllCorrect = true;

        // An empty slot counts as wrong; a filled slot is right only when its card holds the same
        // ProcessStepData object as processSteps[i].
        for (int i = 0; i < activeSlots.Count; i++)
        {
            var card = activeSlots[i].GetOccupyingCard();
            if (card != null)
            {
                filledSlots++;
                if (card.GetData() != processSteps[i])
                {
                    isAllCorrect = false;
                }
            }
            else
            {
                isAllCorrect = false;
            }
        }

        // Ensure ALL slots are filled
        if (filledSlots < processSteps.Count)
        {
            // Unfilled slots take precedence, e.g. 4 of 5 filled gives only this notice and the
            // error sound, with no review.
            Debug.Log("[OrderingGame] Not all slots filled. Showing notification.");
            if (NotificationManager.Instance != null)
            {
                NotificationManager.Instance.ShowNotification("Harap isi semua urutan terlebih dahulu!", isError: true);
            }
            else
            {
                Debug.LogWarning("[OrderingGame] NotificationManager.Instance is null!");
            }
            PlayError();
            return;
        }

        if (!isAllCorrect)
        {
            Debug.Log("[OrderingGame] Order is incorrect. Showing review and notification.");
            if (NotificationManager.Instance != null)
            {
                NotificationManager.Instance.ShowNotification("Urutan masih salah, perhatikan ulasan berikut!", isError: true);
            }
            ShowReviewPopup();
            PlayError();
        }
        else
        {
            CompleteGame();
        }
    }

    /// <summary>
    /// Created on the first wrong submit and reused after that; closing only deactivates it, so
    /// later calls reactivate the same object.
    /// </summary>
    private OrderingReviewPopup cachedReviewPopup;

    private void ShowReviewPopup()
    {
        if (reviewPopupPrefab == null) return;

        if (cachedReviewPopup == null)
        {
            GameObject popupObj = Instantiate(reviewPopupPrefab, transform.parent);
            cachedReviewPopup = popupObj.GetComponent<OrderingReviewPopup>();
        }
        else
        {
            cachedReviewPopup.gameObject.SetActive(true);
        }

        // Build current player order list
        List<ProcessStepData> currentOrderList = new List<ProcessStepData>();
        foreach (var slot in activeSlots)
        {
            var card = slot.GetOccupyingCard();
            // An empty slot adds null so each index still lines up with its slot for the review's
            // comparison.
            currentOrderList.Add(card != null ? card.GetData() : null);
        }

        cachedReviewPopup.Setup(processSteps, currentOrderList);
    }

    private void CompleteGame()
    {
        // Set before paying so the guard at the top of SubmitOrder blocks a second reward.
        isComplete = true;
        Debug.Log("[OrderingGame] SUCCESS! Giving reward.");
        PlaySuccess();

        // Without a MoneyManager, the reward and its notice are skipped, but OnGameComplete is
        // still raised.
        if (MoneyManager.Instance != null)
        {
            MoneyManager.Instance.AddMoney(100000);
            if (NotificationManager.Instance != null)
            {
                NotificationManager.Instance.ShowNotification("Permainan Urutan Selesai! Mendapatkan Rp 100.000", isError: false);
            }
        }
        else
        {
            Debug.LogWarning("[OrderingGame] MoneyManager.Instance is null! Reward skipped.");
        }

        OnGameComplete?.Invoke();
    }

    private void PlaySuccess() 
    {
        if (successSFX != null && audioSource != null) audioSource.PlayOneShot(successSFX);
    }

    private void PlayError() 
    {
        if (errorSFX != null && audioSource != null) audioSource.PlayOneShot(errorSFX);
    }

    /// <summary>
    /// A Fisher–Yates shuffle: integer Random.Range excludes its maximum, so k falls in 0..n, and
    /// each position swaps with an index not yet fixed. Lists with 0 or 1 items stay as they are.
    /// </summary>
    private void Shuffle<T>(List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
