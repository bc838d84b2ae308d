/*
 * Describes one exploration spot: its display info, the action to run on discovery, optional
 * payloads for each action type, and its rewards. The id defaults to a fresh GUID string, and
 * visited progress is saved under that id, so changing it makes the spot count as unvisited.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSpotData", menuName = "Telrotor/Spot/Spot Data")]
public class SpotData : ScriptableObject
{
    [Header("Basic Info")]
    public string id = System.Guid.NewGuid().ToString();
    public string spotName;
    [TextArea(2, 4)]
    public string description;
    public Sprite icon;

    [Header("Behavior")]
    public SpotEventType eventType;
    public bool isReplayable;

    [Header("Payloads (Optional depending on Event Type)")]
    [Tooltip("For SpawnObject event")]
    public GameObject prefabToSpawn;

    [Tooltip("For StartMiniGame event (e.g. 'GI_Minigame', 'Matching_Minigame')")]
    public string minigameId;

    [Tooltip("For StartDialog event")]
    public ScriptableObject dialogData;

    [Header("Rewards")]
    public int rewardCoins;
    /// <summary>
    /// SpotManager applies stamina and consistency rewards only when they are above zero.
    /// </summary>
    public float rewardStamina;
    public float rewardConsistency;
}

/// <summary>
/// SpotManager acts only on SpawnObject by instantiating the prefab; the other types are just
/// logged.
/// </summary>
public enum SpotEventType
{
    SpawnObject,
    StartMiniGame,
    StartDialog,
    CustomEvent
}
