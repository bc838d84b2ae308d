using System.Collections.Generic;

/// <summary>
/// The player's day as PlayerManager keeps it; remainingTime counts minutes.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public string playerName;
    public float totalCalories;
    public float remainingTime;
    public List<FoodData> chosenFoods = new List<FoodData>();
    public List<ActivityHistory> activityHistory = new List<ActivityHistory>();
}
