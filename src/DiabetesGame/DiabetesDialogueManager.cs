/*
 * Runs dialogue scenes line by line. StartDialogue takes a list of lines and a completion
 * callback, fades the dialogue box in and shows the first line. For each line, DisplayLine sends
 * its location to the game manager, raises its action event and sets the portraits for the
 * speaker. It then starts a coroutine that types the text one character at a time. The next button
 * either finishes the line being typed or moves to the next line. After the last line, the box
 * fades out, is deactivated and the callback runs. isTyping and activeLineText are shared between
 * the typing coroutine and the button handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace DiabetesGame
{
    /// <summary>
    /// One scripted line; speaker picks the portraits and name colour, and a non-empty actionEvent
    /// is passed to onActionEvent when the line is shown.
    /// </summary>
    [Serializable]
    public class DialogueLine
    {
        public string speaker;
        public string text;
        public string location;
        public string actionEvent;
    }

    public class DiabetesDialogueManager : MonoBehaviour
    {
        public static DiabetesDialogueManager Instance { get; private set; }

        [Header("UI References")]
        public CanvasGroup dialogueCanvasGroup;
        public TMP_Text speakerText;
        public TMP_Text contentText;
        public Button nextButton;
        
        [Header("Character Panels")]
        public Image characterLeft;
        public Image characterRight;
        public Sprite playerSprite;
        public Sprite guruOlahragaSprite;
        public Sprite guruBiologiSprite;
        public Sprite rakaSprite;
        public Sprite alyaSprite;

        [Header("Typewriter Settings")]
        public float typingSpeed = 0.02f;

        private List<DialogueLine> currentDialogueList = new List<DialogueLine>();
        private int currentLineIndex = 0;
        private Action onDialogueCompleteCallback;
        /// <summary>
        /// Public so other components can subscribe; it fires once per line that has an action
        /// event, before that line's text starts typing.
        /// </summary>
        public Action<string> onActionEvent;

        private bool isTyping = false;
        private string activeLineText = "";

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
            nextButton.onClick.AddListener(OnNextButtonClicked);
        }

        /// <summary>
        /// The list is stored by reference and not copied. An empty list goes straight to
        /// EndDialogue.
        /// </summary>
        public void StartDialogue(List<DialogueLine> lines, Action onComplete)
        {
            currentDialogueList = lines;
            currentLineIndex = 0;
            onDialogueCompleteCallback = onComplete;
            StopAllCoroutines(); // A line still typing from the old dialogue stops, so only the new one types

            dialogueCanvasGroup.gameObject.SetActive(true);
            // Starting from 0 makes every dialogue fade in from fully hidden, even after an
            // unfinished fade-out, whose tween and completion are cancelled.
            LeanTween.cancel(dialogueCanvasGroup.gameObject);
            dialogueCanvasGroup.alpha = 0;
            dialogueCanvasGroup.DOFade(1f, 0.5f);

            DisplayLine();
        }

        private void DisplayLine()
        {
            // An index past the end means the dialogue is over; this is how the last click reaches
            // EndDialogue.
            if (currentLineIndex >= currentDialogueList.Count)
            {
                EndDialogue();
                return;
            }

            DialogueLine line = currentDialogueList[currentLineIndex];

            // Update Location and trigger events if assigned
            if (DiabetesGameManager.Instance != null)
            {
                // Called for every line, even when location is null or empty.
                DiabetesGameManager.Instance.SetLocation(line.location);
            }

            if (!string.IsNullOrEmpty(line.actionEvent))
            {
                onActionEvent?.Invoke(line.actionEvent);
            }

            // Configure characters
            UpdateCharacterSprites(line.speaker);

            // Type text
            StartCoroutine(TypeText(line.speaker, line.text));
        }

        private void UpdateCharacterSprites(string speaker)
        {
            // Reset active states
            characterLeft.gameObject.SetActive(false);
            characterRight.gameObject.SetActive(false);

            // Both spellings show the name "Sistem" in yellow with no portraits.
            if (speaker == "Sistem" || speaker == "System")
            {
                // System/Narrator Mode: No side characters
                speakerText.text = "Sistem";
                speakerText.color = Color.yellow;
                return;
            }

            // Determine sides and sprites
            if (speaker == "Player")
            {
                characterLeft.gameObject.SetActive(true);
                characterLeft.sprite = playerSprite;
                characterLeft.color = Color.white;
                
                speakerText.text = "Kamu";
                speakerText.color = Color.cyan;
            }
            else
            {
                characterRight.gameObject.SetActive(true);
                speakerText.color = Color.green;

                // "Guru" alone is treated as the sports teacher and uses the same portrait.
                if (speaker == "Guru Olahraga" || speaker == "Guru")
                {
                    characterRight.sprite = guruOlahragaSprite;
                    speakerText.text = speaker;
                }
                else if (speaker == "Guru Biologi")
                {
                    characterRight.sprite = guruBiologiSprite;
                    speakerText.text = speaker;
                }
                else if (speaker == "Alya")
                {
                    characterRight.sprite = alyaSprite;
                    speakerText.text = speaker;
                }
                else if (speaker == "Raka")
                {
                    characterRight.sprite = rakaSprite;
                    speakerText.text = speaker;
                }
                else
                {
                    // A speaker without a portrait shows only the name.
                    characterRight.gameObject.SetActive(false);
                    speakerText.text = speaker;
                }

                characterRight.color = Color.white;

                // Keep player panel visible but dimmed on the opposite side to represent conversing
                characterLeft.gameObject.SetActive(true);
                characterLeft.sprite = playerSprite;
                // Grey at 0.6 with 0.8 alpha marks the player as listening while the other side
                // speaks.
                characterLeft.color = new Color(0.6f, 0.6f, 0.6f, 0.8f);
            }
        }

        private IEnumerator TypeText(string speaker, string text)
        {
            isTyping = true;
            activeLineText = text;
            contentText.text = "";

            // Each character waits at least typingSpeed seconds: 100 characters at 0.02 take no
            // less than 2 s, and longer at low frame rates.
            foreach (char letter in text.ToCharArray())
            {
                contentText.text += letter;
                yield return new WaitForSeconds(typingSpeed);
            }

            isTyping = false;
        }

        private void OnNextButtonClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // The first click during typing only completes the line, so it takes a second click to
            // advance.
            if (isTyping)
            {
                // Skip typing instantly
                StopAllCoroutines();
                contentText.text = activeLineText;
                isTyping = false;
            }
            else if (currentLineIndex < currentDialogueList.Count) // Once ended, clicks during the fade-out do nothing
            {
                // Advancing past the last line makes DisplayLine call EndDialogue, and the index
                // then equals Count so the guard above blocks further advances.
                currentLineIndex++;
                DisplayLine();
            }
        }

        private void EndDialogue()
        {
            // The callback waits for the fade-out to finish, so the next scene logic starts only
            // once the box is hidden.
            dialogueCanvasGroup.DOFade(0f, 0.5f).setOnComplete(() =>
            {
                dialogueCanvasGroup.gameObject.SetActive(false);
                onDialogueCompleteCallback?.Invoke();
            });
        }
    }
}
