/*
 * Serializable snapshot of one activity's id, name, calorie burn and time cost, copied from
 * StudentActivityData at construction.
 */
using UnityEngine;

[System.Serializable]
public class ActivityHistory
{
    public string activityId;
    public string activityName;
    public float calorieBurn;
    public float timeCost;
    public string timeStamp;

    public ActivityHistory(StudentActivityData data)
    {
        activityId = data.activityId;
        activityName = data.activityName;
        calorieBurn = data.calorieBurn;
        timeCost = data.timeCost;
        // Local wall-clock time as hours, minutes and seconds only, with no date part.
        timeStamp = System.DateTime.Now.ToString("HH:mm:ss");
    }
}
