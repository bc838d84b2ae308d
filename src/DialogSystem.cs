/*
 * Drives a dialog scene. Start shows the first line of the assigned DialogData, and each Next
 * press either skips the running typewriter or advances to the next line. ShowDialogLine sets the
 * speaker side, sprite and voice clip, where the voice may be switched by gender from a
 * PlayerPrefs flag, then starts the typewriter. It increments the index last, so the index points
 * one past the line on screen. Past the last line it fires OnDialogFinished and optionally loads a
 * scene, and RefreshVoice replays the shown line's voice after the preference changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Febucci.UI;
using Febucci.UI.Core;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[System.Serializable]
public class DialogLine
{
	/// <summary>
	/// Decides which character object is active and which image receives the expression sprite.
	/// </summary>
	public CharacterSide speakerSide; // Left atau Right

	public string characterName;

	[TextArea(3, 10)]
	public string dialogText;

	public Sprite expressionSprite;     // Ekspresi karakter
	public AudioClip voiceClip;         // Suara karakter

	[Header("Voice Change Option")]
	public bool canChangeVoice = false;     	// Bisa ubah suara
	public AudioClip maleVoice;         // Suara animus
	public AudioClip femaleVoice;       // Suara anima

}

public class DialogSystem : MonoBehaviour
{
	[Header("UI Components")]
	public GameObject characterLeftObject;
	public GameObject characterRightObject;
	public Image characterLeftImage;
	public Image characterRightImage;
	public TextMeshProUGUI nameText;
	public TextMeshProUGUI dialogText;
	public AudioSource voiceSource;

	[Header("Scene Transition (Optional)")]
	public string SceneName;

	[Header("Default Sprites")]
	public Sprite leftDefaultSprite;
	public Sprite rightDefaultSprite;

	[Header("Dialog Data")]
	public DialogData dialogData;

	[Header("Typewriter")]
	[SerializeField] private TypewriterCore typewriter;

	[Header("Events")]
	public UnityEvent OnDialogFinished;

	/// <summary>
	/// Index of the next line to show, not the one on screen.
	/// </summary>
	private int currentLineIndex = 0;
	/// <summary>
	/// Set true when typing starts and cleared by the typewriter's onTextShowed callback; it
	/// decides whether Next skips or advances.
	/// </summary>
	private bool isTyping = false;

    // --- HELPER: Pref Management ---
    private const string VoicePrefsKey = "Dialog_UseFemaleVoice";

    /// <summary>
    /// Stored as 1 or 0 in PlayerPrefs, so it is shared by every DialogSystem and persists across
    /// scenes; it reads false (male) when the key is absent.
    /// </summary>
    public static bool useFemaleVoice
    {
        get => PlayerPrefs.GetInt(VoicePrefsKey, 0) == 1;
        set => PlayerPrefs.SetInt(VoicePrefsKey, value ? 1 : 0);
    }
    // -----------------------------


    void Start()
    {
        ShowDialogLine();
    }

    public void ShowDialogLine()
    {
        // With an empty dialogLines array the first call from Start ends the dialog at once. The
        // index stays at Length here, so any later call lands in this branch again and repeats the
        // event and scene load.
        if (currentLineIndex >= dialogData.dialogLines.Length)
        {
            Debug.Log("Dialog selesai");
            OnDialogFinished?.Invoke();

            if (!string.IsNullOrEmpty(SceneName))
            {
                SceneManager.LoadScene(SceneName);
            }

            return;
        }

        DialogLine line = dialogData.dialogLines[currentLineIndex];

        // Set nama dan teks
        nameText.text = line.characterName;

        // Aktifkan kiri atau kanan
        characterLeftObject.SetActive(line.speakerSide == CharacterSide.Left);
        characterRightObject.SetActive(line.speakerSide == CharacterSide.Right);

        // Ganti ekspresi
        if (line.speakerSide == CharacterSide.Left)
            characterLeftImage.sprite = line.expressionSprite ?? leftDefaultSprite;
        else
            characterRightImage.sprite = line.expressionSprite ?? rightDefaultSprite;

        // Tentukan suara
        AudioClip selectedVoice = line.voiceClip;

		Debug.Log($"Playing Dialog Line. canChangeVoice: {line.canChangeVoice}, useFemaleVoice: {useFemaleVoice}");

		if (line.canChangeVoice)
		{
			// With canChangeVoice on, a null gendered clip makes the line silent rather than
			// falling back to voiceClip.
			selectedVoice = useFemaleVoice ? line.femaleVoice : line.maleVoice;
            Debug.Log($"Selected Voice Clip: {(selectedVoice != null ? selectedVoice.name : "NULL")} (Gender: {(useFemaleVoice ? "Female" : "Male")})");
		}

        // Mainkan suara
        if (selectedVoice != null)
        {
            // Stopping first cuts off the previous line's clip before the new one starts.
            voiceSource.Stop();
            voiceSource.clip = selectedVoice;
            voiceSource.Play();
        }
        else
        {
            voiceSource.Stop(); // The line plays silent, without the previous line's voice
            Debug.LogWarning("No voice clip selected for this line.");
        }

        // Mulai typewriter
        isTyping = true;
        // Clearing first keeps a single callback per line; otherwise each shown line would add
        // another listener.
        typewriter.onTextShowed.RemoveAllListeners();
        typewriter.onTextShowed.AddListener(() => { isTyping = false; });

        typewriter.ShowText(line.dialogText);

        // Incremented after display; RefreshVoice relies on this by reading the element at index
        // minus one.
        currentLineIndex++;
    }

	public void RefreshVoice()
    {
        // currentLineIndex is incremented AFTER showing a line,
        // so the line currently displayed is at currentLineIndex - 1.
        
        if (currentLineIndex > 0 && currentLineIndex <= dialogData.dialogLines.Length)
        {
            DialogLine line = dialogData.dialogLines[currentLineIndex - 1];
            
            if (line.canChangeVoice)
            {
                AudioClip selectedVoice = useFemaleVoice ? line.femaleVoice : line.maleVoice;
                if (selectedVoice != null)
                {
                    voiceSource.Stop();
                    voiceSource.clip = selectedVoice;
                    voiceSource.Play();
                    Debug.Log($"Refreshed Voice Clip: {selectedVoice.name} (Gender: {(useFemaleVoice ? "Female" : "Male")})");
                }
            }
        }
    }

    // Called from UI Next Button
    public void OnNextButtonClicked()
    {
        // A press during typing only completes the text; the following press advances.
        if (isTyping)
        {
            typewriter.SkipTypewriter();
        }
        else
        {
            ShowDialogLine();
        }
    }
}

public enum CharacterSide
{
    Left,
    Right
}
