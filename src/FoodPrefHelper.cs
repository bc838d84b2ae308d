/*
 * Stores each food's selected flag in PlayerPrefs as 1 or 0 under a key built from its id.
 */
using UnityEngine;

public static class FoodPrefHelper
{
    public static string GetKey(string foodId)
    {
        return "FOOD_SELECTED_" + foodId;
    }

    public static bool IsSelected(string foodId)
    {
        return PlayerPrefs.GetInt(GetKey(foodId), 0) == 1;
    }

    public static void SetSelected(string foodId, bool value)
    {
        PlayerPrefs.SetInt(GetKey(foodId), value ? 1 : 0);
    }

    public static void ClearAll()
    {
        // Deletes every PlayerPrefs key, which also resets the dialog voice preference.
        PlayerPrefs.DeleteAll();
    }
}
