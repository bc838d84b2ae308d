/*
 * Runs a matching mini-game in which pillars are dragged onto drop zones. After each successful
 * match it recounts the matched pillars and shows the tally. Once every pillar matches, it enables
 * the check button, and a click on that button moves the main game manager to chapter 6. Start
 * wires the button and calls ResetGame, which returns all pillars and zones to their start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DiabetesGame
{
    public class DiabetesDragGameManager : MonoBehaviour
    {
        /// <summary>
        /// Singleton: the first instance to wake claims it, and any later copy destroys its own
        /// GameObject.
        /// </summary>
        public static DiabetesDragGameManager Instance { get; private set; }

        [Header("Drag Elements")]
        public List<DraggablePillar> pillars = new List<DraggablePillar>();
        public List<PillarDropZone> dropZones = new List<PillarDropZone>();

        [Header("UI Status")]
        public Button checkButton;
        public TMP_Text statusText;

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

        private void Start()
        {
            // Setup Check button listener
            checkButton.onClick.AddListener(OnCheckButtonClicked);
            checkButton.interactable = false;

            statusText.text = "Tarik pilar dari kiri ke fungsi yang tepat di kanan!";

            // Reset game
            ResetGame();
        }

        /// <summary>
        /// Recounts from zero on each call instead of keeping a running total, so a repeated call
        /// cannot inflate the tally; with 3 of 5 pillars matched the text reads 3 / 5.
        /// </summary>
        public void OnMatchSuccess()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayCorrect();
            }

            int matchCount = 0;
            foreach (var p in pillars)
            {
                if (p.IsMatched())
                {
                    matchCount++;
                }
            }

            statusText.text = $"Berhasil mencocokkan {matchCount} / {pillars.Count} pilar!";

            if (matchCount == pillars.Count)
            {
                statusText.text = "<color=green>Semua pilar cocok sempurna!</color>";
                // This is the only place the check button is enabled; Start and ResetGame disable
                // it.
                checkButton.interactable = true;

                if (DiabetesAudioManager.Instance != null)
                {
                    DiabetesAudioManager.Instance.PlaySuccess();
                }
            }
        }

        private void OnCheckButtonClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // Chapter 6 shows the flashcard panel. There is no null check here, unlike the audio
            // calls, so the main game manager must exist.
            DiabetesGameManager.Instance.StartChapter(6); // Navigate forward to Flashcards
        }

        public void ResetGame()
        {
            foreach (var p in pillars)
            {
                p.ResetToStart();
            }

            foreach (var z in dropZones)
            {
                z.ResetZone();
            }

            checkButton.interactable = false;
        }
    }
}
