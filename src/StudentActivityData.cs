using UnityEngine;

/// <summary>
/// Asset describing one student activity: its id, name, icon, calorie burn, time cost in minutes
/// and description text.
/// </summary>
[CreateAssetMenu(fileName = "ActivityData", menuName = "Telrotor/Student Activity")]
public class StudentActivityData : ScriptableObject
{
    [Header("Identitas")]
    public string activityId;
    public string activityName;

    [Header("Visual")]
    public Sprite activityIcon;

    [Header("Effect")]
    public float calorieBurn;
    public float timeCost;

    [Header("Description")]
    [TextArea] public string description;
}
