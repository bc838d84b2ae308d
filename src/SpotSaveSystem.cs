/*
 * Stores visited spot ids as a JSON list under a single PlayerPrefs key. Every query reloads and
 * parses the stored JSON. Saving adds an id only once and writes the whole list back immediately.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SpotSaveSystem
{
    private const string SAVE_KEY = "Telrotor_VisitedSpots";

    /// <summary>
    /// A wrapper class is needed because JsonUtility only serializes objects, not a bare list at
    /// the top level.
    /// </summary>
    [System.Serializable]
    private class SaveData
    {
        public List<string> visitedSpotIds = new List<string>();
    }

    public static void SaveVisitedSpot(string spotId)
    {
        var visitedSpots = LoadVisitedSpots();
        // A duplicate id causes no write at all.
        if (!visitedSpots.Contains(spotId))
        {
            visitedSpots.Add(spotId);
            string json = JsonUtility.ToJson(new SaveData { visitedSpotIds = visitedSpots });
            PlayerPrefs.SetString(SAVE_KEY, json);
            PlayerPrefs.Save();
        }
    }

    public static List<string> LoadVisitedSpots()
    {
        if (PlayerPrefs.HasKey(SAVE_KEY))
        {
            string json = PlayerPrefs.GetString(SAVE_KEY);
            SaveData data = JsonUtility.FromJson<SaveData>(json);
            if (data != null && data.visitedSpotIds != null)
            {
                // A missing key or a null list falls through to a new empty list.
                return data.visitedSpotIds;
            }
        }
        return new List<string>();
    }

    public static bool HasVisited(string spotId)
    {
        return LoadVisitedSpots().Contains(spotId);
    }
    
    public static void ClearSaveData()
    {
        // Deleting the key makes every spot count as unvisited again.
        PlayerPrefs.DeleteKey(SAVE_KEY);
        PlayerPrefs.Save();
    }
}
