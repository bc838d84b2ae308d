/*
 * Asset for one food: an id that forms its PlayerPrefs selection key, a display name and image,
 * and nutrition values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FoodData", menuName = "Telrotor/Food")]
public class FoodData : ScriptableObject
{
    public string foodId;
    public string foodName;
    public Sprite foodImage;

    public float calories;
    public float carbohydrates;
    public float protein;
    public float fat;

    /// <summary>
    /// The inspector slider limits this to 0–100.
    /// </summary>
    [Range(0, 100)]
    public float glycemicImpact;

    public float metabolicLoad;
}
