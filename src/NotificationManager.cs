/*
 * Shows one message at a time on an overlay canvas, with a fade in, a hold and a fade out. The
 * first instance becomes Instance and sets up its Canvas to sort above other overlays; any later
 * instance destroys its own GameObject. ShowNotification replaces the text and restarts the fade
 * from zero, so a new message cuts off the one being shown.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class NotificationManager : MonoBehaviour
{
    public static NotificationManager Instance { get; private set; }

    [Header("UI Components")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private TextMeshProUGUI notificationText;
    
    [Header("Settings")]
    [SerializeField] private float displayDuration = 3f;
    [SerializeField] private float fadeDuration = 0.5f;
    
    private Coroutine currentFadeRoutine;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Kept hidden until the first message arrives.
            if (canvasGroup != null) canvasGroup.alpha = 0f; // Ocultar al inicio
            
            // --- ASEGURAR QUE EL CANVAS SE DIBUJE ENCIMA DE TODO ---
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }
            canvas.renderMode = RenderMode.ScreenSpaceOverlay; // Render mode = 0
            // overrideSorting makes this canvas use its own sortingOrder even when it sits under
            // another canvas.
            canvas.overrideSorting = true;
            // short.MaxValue (32767) is the largest value sortingOrder accepts.
            canvas.sortingOrder = short.MaxValue; // El mayor valor posible para forzar que esté encima
            
            // Aseguramos que tenga un GraphicRaycaster
            if (GetComponent<UnityEngine.UI.GraphicRaycaster>() == null)
            {
                // A GraphicRaycaster lets pointer events reach UI elements on this canvas.
                gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ShowNotification(string message, bool isError = false)
    {
        if (notificationText == null || canvasGroup == null)
        {
            Debug.LogWarning("[NotificationManager] UI Components not assigned!");
            return;
        }

        // Asegurar que el Canvas esté al frente de todo en la jerarquía
        transform.SetAsLastSibling();

        notificationText.text = message;
        
        if (currentFadeRoutine != null)
        {
            // Stopping the running fade keeps two routines from writing alpha at once; the new one
            // starts at alpha 0, so a visible message blinks out and fades in again.
            StopCoroutine(currentFadeRoutine);
        }
        currentFadeRoutine = StartCoroutine(FadeNotification());
    }

    private IEnumerator FadeNotification()
    {
        // Fade In
        float elapsed = 0f;
        while (elapsed < fadeDuration)
        {
            // Alpha rises linearly over fadeDuration; if fadeDuration is 0 the loop is skipped and
            // alpha jumps straight to 1.
            canvasGroup.alpha = elapsed / fadeDuration;
            elapsed += Time.deltaTime;
            yield return null;
        }
        // The hold below and both fade loops run on scaled time, so with Time.timeScale at 0 the
        // notification stays as it is until time resumes.
        canvasGroup.alpha = 1f;

        // Wait
        yield return new WaitForSeconds(displayDuration);

        // Fade Out
        elapsed = 0f;
        while (elapsed < fadeDuration)
        {
            canvasGroup.alpha = 1f - (elapsed / fadeDuration);
            elapsed += Time.deltaTime;
            yield return null;
        }
        canvasGroup.alpha = 0f;
        
        // Cleared so the next ShowNotification has no finished routine to stop.
        currentFadeRoutine = null;
    }
}
