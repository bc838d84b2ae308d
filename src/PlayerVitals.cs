using UnityEngine;

/// <summary>
/// The player's vital signs; food, quizzes, spots and the time of day add to or take from each one.
/// </summary>
public class PlayerVitals : MonoBehaviour
{
    [Header("Vitals")]
    public float stamina;
    public float bloodSugar;
    public float consistency;
    public float calories;

    public void ModifyStamina(float amount)
    {
        stamina += amount;
    }

    public void ModifyBloodSugar(float amount)
    {
        bloodSugar += amount;
    }

    public void ModifyConsistency(float amount)
    {
        consistency += amount;
    }

    public void ModifyCalories(float amount)
    {
        calories += amount;
    }
}
