/*
 * Scores a meal-choosing mission through the PlayerManager singleton: each chosen food adds
 * calories and history, a glycemic impact above 70 counts as a mistake, and success means total
 * calories at or below the target.
 */
using UnityEngine;

public class MissionManager : MonoBehaviour
{
    public float targetCalories = 2000f;
    public float missionTime = 480f; 
    public int maxMistakes = 3;

    private int currentMistakes = 0;

    public void ChooseFood(FoodData food)
    {
        PlayerManager.Instance.AddCalories(food.calories);
        PlayerManager.Instance.AddFoodHistory(food);

        if (food.glycemicImpact > 70f) 
        {
            currentMistakes++;
            Debug.Log("Pilihan kurang sehat!");
        }

        if (currentMistakes >= maxMistakes)
        {
            Debug.Log("Kesempatan habis!");
        }
    }

    public bool IsMissionSuccess()
    {
        return PlayerManager.Instance.playerData.totalCalories <= targetCalories;
    }
}
