using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Handles spot triggers. It rate-limits them, records first visits in SpotSaveSystem, gives
/// rewards, raises the discovered or revisited events, and runs the spot's action. Revisits give no
/// rewards and rerun the action only for replayable spots. Exploration progress is the share of
/// registered spots whose ids are saved as visited.
/// </summary>
public class SpotManager : MonoBehaviour
{
    public static SpotManager Instance;

    [Header("Exploration Data")]
    [Tooltip("Drag all available SpotData assets here to track global exploration progress.")]
    public List<SpotData> allSpots = new List<SpotData>();

    [Header("Events")]
    public UnityEvent<SpotData> OnSpotDiscovered;
    public UnityEvent<SpotData> OnSpotRevisited;

    private float lastTriggerTime = 0f;
    /// <summary>
    /// The cooldown is shared across all spots: if spot A is accepted at 10.0 s, spot B at 10.6 s
    /// is dropped.
    /// </summary>
    private const float TRIGGER_COOLDOWN = 1.0f;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    public void TriggerSpot(SpotData spotData)
    {
        if (spotData == null) return;

        if (Time.time - lastTriggerTime < TRIGGER_COOLDOWN)
        {
            return;
        }
        // The time is updated only for triggers that get past the cooldown.
        lastTriggerTime = Time.time;

        if (!SpotSaveSystem.HasVisited(spotData.id))
        {
            // First time visit
            Debug.Log($"[SpotManager] Discovered NEW Spot: {spotData.spotName}");
            // Saving first makes the spot count as visited right away, so HasVisited returns true
            // for any later trigger.
            SpotSaveSystem.SaveVisitedSpot(spotData.id);

            PlayerVitals vitals = FindObjectOfType<PlayerVitals>();
            // Rewards need both vitals and MoneyManager. Without them the spot is still saved and
            // the discovery event still fires, but nothing is granted.
            if (vitals != null && MoneyManager.Instance != null)
            {
                MoneyManager.Instance.AddMoney(25000);
                if (spotData.rewardStamina > 0) 
                {
                    vitals.ModifyStamina(spotData.rewardStamina);
                }
                if (spotData.rewardConsistency > 0)
                {
                    vitals.ModifyConsistency(spotData.rewardConsistency);
                }

                if (NotificationManager.Instance != null)
                {
                    NotificationManager.Instance.ShowNotification($"Menemukan {spotData.spotName}! +Rp 25.000", false);
                }
            }

            // Listeners run before the spot's action, and SpotUIController uses this event to show
            // the popup and rebuild its list.
            OnSpotDiscovered?.Invoke(spotData);
            ExecuteSpotEvent(spotData);
        }
        else
        {
            // Revisit
            Debug.Log($"[SpotManager] Revisiting Spot: {spotData.spotName}");
            OnSpotRevisited?.Invoke(spotData);

            if (spotData.isReplayable)
            {
                ExecuteSpotEvent(spotData);
            }
        }
    }

    private void ExecuteSpotEvent(SpotData spotData)
    {
        switch (spotData.eventType)
        {
            case SpotEventType.SpawnObject:
                if (spotData.prefabToSpawn != null)
                {
                    // The spawn point is one unit above this manager's transform, not above the
                    // spot itself.
                    GameObject.Instantiate(spotData.prefabToSpawn, transform.position + Vector3.up, Quaternion.identity);
                }
                break;

            case SpotEventType.StartMiniGame:
                Debug.Log($"[SpotManager] Starting MiniGame ID: {spotData.minigameId}");
                break;

            case SpotEventType.StartDialog:
                Debug.Log($"[SpotManager] Starting Dialog: {spotData.dialogData?.name}");
                break;

            case SpotEventType.CustomEvent:
                Debug.Log($"[SpotManager] Executing Custom Event for: {spotData.spotName}");
                break;
        }
    }

    public float GetExplorationProgress()
    {
        // Returning early avoids a 0/0 division, which would give NaN.
        if (allSpots.Count == 0) return 0f;
        
        var visited = SpotSaveSystem.LoadVisitedSpots();
        int visitedCount = 0;
        
        foreach (var spot in allSpots)
        {
            if (visited.Contains(spot.id)) visitedCount++;
        }
        
        // Saved ids that are not in allSpots do not count, so with 2 of 5 registered spots visited
        // the result is 0.4.
        return (float)visitedCount / allSpots.Count;
    }
}
