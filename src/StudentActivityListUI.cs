using UnityEngine;

/// <summary>
/// Builds the activity list once on Start by instantiating one card for each activity asset under
/// contentParent.
/// </summary>
public class StudentActivityListUI : MonoBehaviour
{
    public StudentActivityData[] activities;
    public StudentActivityCardUI activityPrefab;
    public Transform contentParent;

    void Start()
    {
        foreach (var data in activities)
        {
            StudentActivityCardUI card = Instantiate(activityPrefab, contentParent);
            card.Setup(data);
        }
    }
}
