using UnityEngine;

/// <summary>
/// Singleton that owns the player's data; food cards, the mission and activity cards change it
/// through Instance.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public static PlayerManager Instance { get; private set; }

    [Header("Player")]
    public PlayerData playerData = new PlayerData();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void AddCalories(float amount)
    {
        playerData.totalCalories += amount;
    }

    /// <summary>
    /// A food is listed once, so rebuilt cards that add their saved picks again do not repeat it.
    /// </summary>
    public void AddFoodHistory(FoodData food)
    {
        if (!playerData.chosenFoods.Contains(food))
        {
            playerData.chosenFoods.Add(food);
        }
    }

    public void RemoveFoodHistory(FoodData food)
    {
        playerData.chosenFoods.Remove(food);
    }

    /// <summary>
    /// Burns the activity's calories, spends its minutes and records it with the time it was done.
    /// </summary>
    public void ApplyActivity(StudentActivityData activity)
    {
        playerData.totalCalories -= activity.calorieBurn;
        playerData.remainingTime -= activity.timeCost;
        playerData.activityHistory.Add(new ActivityHistory(activity));
    }
}
