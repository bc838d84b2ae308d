/*
 * Turns a collider into a spot trigger. Entering it with a matching tag, or calling
 * TriggerSpotManually directly, passes the assigned SpotData to SpotManager and then fires the
 * inspector event. isTriggerActive gates both paths, and a missing SpotData or SpotManager is
 * logged instead of acted on. The editor gizmo outlines the collider's bounds.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class SpotTrigger : MonoBehaviour
{
    [Header("Configuration")]
    [Tooltip("The SpotData asset defining this location's logic.")]
    public SpotData spotData;

    [Tooltip("The Unity tag required to trigger this spot (usually 'Player').")]
    public string requiredTag = "Player";

    [Tooltip("Event to fire when the player triggers this spot. Useful for opening specific UI, playing sounds, etc.")]
    public UnityEvent onSpotTriggered;

    [Header("State")]
    [Tooltip("Controls whether this trigger is currently responsive.")]
    public bool isTriggerActive = true;

    private Collider triggerCollider;

    void Awake()
    {
        triggerCollider = GetComponent<Collider>();
        // Forcing isTrigger on makes Unity call OnTriggerEnter instead of resolving a physical
        // collision.
        triggerCollider.isTrigger = true;

        if (spotData == null)
        {
            Debug.LogWarning($"[SpotTrigger] {gameObject.name} is missing a SpotData reference!");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Returns before logging, so an inactive trigger stays silent.
        if (!isTriggerActive) return;

        Debug.Log($"[SpotTrigger] Terkena object: {other.gameObject.name} (Tag: {other.tag})");

        if (spotData == null)
        {
            Debug.LogWarning($"[SpotTrigger] SpotData belum dimasukkan ke {gameObject.name}!");
            return;
        }

        // An empty requiredTag lets any collider trigger the spot.
        if (string.IsNullOrEmpty(requiredTag) || other.CompareTag(requiredTag))
        {
            TriggerSpotManually();
        }
    }

    /// <summary>
    /// This path is public, so it repeats the active and data checks for callers that skip
    /// OnTriggerEnter.
    /// </summary>
    public void TriggerSpotManually()
    {
        if (!isTriggerActive) return;

        if (spotData == null)
        {
            Debug.LogWarning($"[SpotTrigger] SpotData belum dimasukkan ke {gameObject.name}!");
            return;
        }

        if (SpotManager.Instance != null)
        {
            SpotManager.Instance.TriggerSpot(spotData);
            
            // Trigger any custom UnityEvents attached in the inspector
            onSpotTriggered?.Invoke();
        }
        else
        {
            Debug.LogError("[SpotTrigger] SpotManager Instance not found in the scene.");
        }
    }

    public void SetTriggerActive(bool active)
    {
        isTriggerActive = active;
        Debug.Log($"[SpotTrigger] {gameObject.name} is now {(active ? "ACTIVE" : "INACTIVE")}");
    }

    void OnDrawGizmos()
    {
        // Draw a visual cube to represent the trigger box
        Gizmos.color = new Color(0.2f, 0.8f, 0.2f, 0.3f);
        Collider col = GetComponent<Collider>();
        if (col != null)
        {
            // bounds is the world-space axis-aligned box, so a rotated collider is drawn
            // unrotated.
            Gizmos.DrawWireCube(col.bounds.center, col.bounds.size);
        }
    }
}
