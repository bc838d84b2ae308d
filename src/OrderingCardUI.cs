using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// A drag first frees the card from its slot. The EventSystem delivers the drop to the target
/// before OnEndDrag. A slot must therefore call SetToSlot during its drop handling, or the card
/// goes back to the pool.
/// </summary>
public class OrderingCardUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Header("UI Elements")]
    public Image iconImage;
    public TextMeshProUGUI titleText;
    public CanvasGroup canvasGroup;

    [Header("Settings")]
    public float scaleOnDrag = 1.1f;

    private ProcessStepData data;
    private OrderingGameController controller;
    private Transform originalParent;
    private RectTransform rectTransform;
    private OrderingSlotUI currentSlot; // Slot tempat kartu ini duduk sekarang
    private Canvas canvas;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        // The drag handlers always use canvasGroup, so one is added if none was assigned.
        if (canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    // 1. Fungsi Setup (Dipanggil Controller saat kartu dibuat)
    public void Setup(ProcessStepData stepData, OrderingGameController gameController)
    {
        data = stepData;
        controller = gameController;

        if (titleText != null)
            titleText.text = data.stepName;

        if (iconImage != null)
        {
            iconImage.sprite = data.stepIcon;
            // Sembunyikan gambar jika tidak ada sprite, hanya tampilkan teks
            iconImage.enabled = data.stepIcon != null;
        }
    }

    public ProcessStepData GetData()
    {
        return data;
    }

    // --- EVENT DRAGGING ---

    public void OnBeginDrag(PointerEventData eventData)
    {
        originalParent = transform.parent;
        
        // Pindahkan ke DragContainer agar tampil paling depan (di atas slot/pool lain)
        if (controller != null && controller.dragContainer != null)
        {
            transform.SetParent(controller.dragContainer);
        }

        // Trik UI: Matikan raycast target agar kursor bisa "menembus" kartu
        // dan mendeteksi slot yang ada di bawahnya saat dilepas.
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.7f; // Visual feedback: sedikit transparan
        transform.localScale = Vector3.one * scaleOnDrag;

        // Lepas dari slot lama jika ada
        if (currentSlot != null)
        {
            // The slot is freed at drag start, so dropping on the same slot places the card there
            // again.
            currentSlot.OnCardRemoved();
            currentSlot = null; // Sementara tidak menempel di slot manapun
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Update posisi mengikuti jari/mouse dengan memperhitungkan skala Canvas
        float scaleFactor = canvas != null ? canvas.scaleFactor : 1f;
        // Pointer delta is in screen pixels. With scaleFactor 2, a 20-pixel move shifts the card
        // 10 units, keeping it under the pointer.
        rectTransform.anchoredPosition += eventData.delta / scaleFactor;
    }

    /// <summary>
    /// Any drop that no slot accepted sends the card back to the pool.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        // Aktifkan kembali interaksi raycast
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1f;
        transform.localScale = Vector3.one;

        // --- LOGIKA VALIDASI ---
        // Cek apakah kartu saat ini berada di dalam slot manapun?
        // (currentSlot diisi lewat SetToSlot saat kartu ditempatkan di slot)
        
        if (currentSlot == null)
        {
            // Jika dilepas di udara / pool / slot penuh / bukan slot valid
            ReturnToPool();
        }
        // Jika dilepas di slot valid, currentSlot sudah terisi lewat SetToSlot.
    }

    // --- LOGIKA POSISI ---

    public void SetToSlot(OrderingSlotUI slot)
    {
        currentSlot = slot;
        
        // Masukkan ke dalam CardContainer slot tersebut (agar layout bekerja)
        Transform container = slot.cardContainer != null ? slot.cardContainer : slot.transform;
        // Falls back to the slot itself when it has no cardContainer.
        transform.SetParent(container);
        
        // Reset posisi lokal agar berada di tengah container
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        // Lapor ke controller bahwa kartu sudah ditempatkan
        if (controller != null)
        {
            // Called on every placement, including putting the card back into the slot it just
            // left.
            controller.OnCardPlaced();
        }
    }

    public void ReturnToPool()
    {
        // The old slot was already told at drag start, so OnCardRemoved is not called again here.
        currentSlot = null;
        // Kembali ke pool asal
        if (controller != null && controller.cardPoolContainer != null)
        {
            transform.SetParent(controller.cardPoolContainer);
        }
        
        // Reset posisi agar rapi di tengah pool
        rectTransform.anchoredPosition = Vector2.zero; 
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }
}
