/*
 * Persists one SaveData object as JSON in PlayerPrefs under a fixed key. A single instance
 * survives scene loads and loads the stored data in Awake; callers read and change the live object
 * from GetData and must call SaveGame to write it out, while ResetGame replaces it with defaults
 * and writes those at once.
 */
using UnityEngine;

namespace DiabetesGame
{
    [System.Serializable]
    public class SaveData
    {
        public int currentChapter = 1;
        /// <summary>
        /// These defaults are what a new game or ResetGame starts with.
        /// </summary>
        public int money = 500000; // Starting money
        public int quizCorrectAnswers = 0;
        public int flashcardsCompleted = 0; // How many of the 12 flashcards read
        public string reflectionText = "";
        public float progress = 0f;
        public bool isGameOver = false;
    }

    public class DiabetesSaveManager : MonoBehaviour
    {
        public static DiabetesSaveManager Instance { get; private set; }

        private const string SAVE_KEY = "DiabetesGame_SaveData";
        private SaveData currentSaveData;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                LoadGame();
            }
            else
            {
                // Any later instance destroys itself, so only the first one and its loaded data
                // are used.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Returns the same object on each call, so changes made by callers stay in memory until
        /// SaveGame.
        /// </summary>
        public SaveData GetData()
        {
            if (currentSaveData == null)
            {
                LoadGame();
            }
            return currentSaveData;
        }

        public void SaveGame()
        {
            if (currentSaveData == null)
            {
                currentSaveData = new SaveData();
            }

            string jsonData = JsonUtility.ToJson(currentSaveData);
            PlayerPrefs.SetString(SAVE_KEY, jsonData);
            PlayerPrefs.Save();
            Debug.Log("Game Saved: " + jsonData);
        }

        public void LoadGame()
        {
            if (PlayerPrefs.HasKey(SAVE_KEY))
            {
                string jsonData = PlayerPrefs.GetString(SAVE_KEY);
                currentSaveData = JsonUtility.FromJson<SaveData>(jsonData);
                Debug.Log("Game Loaded: " + jsonData);
            }
            else
            {
                currentSaveData = new SaveData();
                Debug.Log("New Game Data Initialized.");
            }
        }

        public void ResetGame()
        {
            currentSaveData = new SaveData();
            SaveGame();
        }
    }
}
