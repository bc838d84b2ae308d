/*
 * Wires a hidden debug panel that can jump straight to any chapter from 1 to 8 or wipe the save
 * and start again. Awake looks up the panel and its toggle button by child name, and Start
 * attaches the click handlers. Start therefore depends on what Awake found. The handlers reach the
 * audio, game and save managers through their static Instance properties.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiabetesGame
{
    public class DiabetesDebugMenu : MonoBehaviour
    {
        private GameObject debugPanel;
        private Button toggleButton;

        private void Awake()
        {
            // Transform.Find searches only the direct children by this exact name, so a renamed or
            // nested panel is not found and the menu stays inert.
            Transform panelTransform = transform.Find("DebugPanel");
            if (panelTransform != null)
            {
                debugPanel = panelTransform.gameObject;
            }

            Transform btnTransform = transform.Find("ToggleBtn");
            if (btnTransform != null)
            {
                toggleButton = btnTransform.GetComponent<Button>();
            }
        }

        private void Start()
        {
            // The toggle button is wired only when both objects exist, so a click never acts on a
            // missing panel.
            if (toggleButton != null && debugPanel != null)
            {
                toggleButton.onClick.AddListener(TogglePanel);
            }

            // Setup chapter jump buttons
            if (debugPanel != null)
            {
                // Buttons are looked up as JumpBtn_Bab1 through JumpBtn_Bab8, and any that are
                // missing are skipped.
                for (int i = 1; i <= 8; i++)
                {
                    // A fresh copy for each pass is needed because a C# for-loop variable is
                    // shared across iterations. Without it every lambda would see the final value,
                    // 9.
                    int chapterNum = i;
                    Transform jumpTransform = debugPanel.transform.Find($"JumpBtn_Bab{chapterNum}");
                    if (jumpTransform != null)
                    {
                        Button jumpBtn = jumpTransform.GetComponent<Button>();
                        if (jumpBtn != null)
                        {
                            jumpBtn.onClick.AddListener(() => OnJumpClicked(chapterNum));
                        }
                    }
                }

                Transform resetTransform = debugPanel.transform.Find("ResetBtn");
                if (resetTransform != null)
                {
                    Button resetBtn = resetTransform.GetComponent<Button>();
                    if (resetBtn != null)
                    {
                        resetBtn.onClick.AddListener(OnResetClicked);
                    }
                }
            }
        }

        private void TogglePanel()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            if (debugPanel != null)
            {
                // Flips the panel's own active flag, so each click alternates between showing and
                // hiding it.
                debugPanel.SetActive(!debugPanel.activeSelf);
            }
        }

        private void OnJumpClicked(int chapterNum)
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            if (DiabetesGameManager.Instance != null)
            {
                Debug.Log($"[Debug] Jumping directly to Chapter {chapterNum}");
                DiabetesGameManager.Instance.StartChapter(chapterNum);
            }
            else
            {
                Debug.LogError("[Debug] DiabetesGameManager.Instance is null!");
            }
        }

        private void OnResetClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // Nothing happens unless both managers exist. Then the save is reset first, the game
            // state is loaded after the reset, and only then does chapter 1 start.
            if (DiabetesSaveManager.Instance != null && DiabetesGameManager.Instance != null)
            {
                Debug.Log("[Debug] Resetting game save and restarting from Chapter 1");
                DiabetesSaveManager.Instance.ResetGame();
                DiabetesGameManager.Instance.LoadGameState();
                DiabetesGameManager.Instance.StartChapter(1);
            }
        }
    }
}
