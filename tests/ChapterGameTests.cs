/*
 * Plays the chapter game end to end on the scene that ChapterScene.Build returns. Tests click
 * named objects, step the host clock, then check which panel is shown, texts, colours and the JSON
 * save kept in PlayerPrefs. Play builds the scene and steps one 0.02 s frame so start-up code
 * runs. PlayFrom writes a save first, so the game resumes at a chosen chapter. Click steps one
 * frame after every click, so checks see the state after the click's handlers and one update. Each
 * fact covers one job, from saving and dialogue to quiz, drag game, flashcards, reflection,
 * ending, debug menu and sound.
 */
using System.Collections.Generic;
using System.Linq;
using DiabetesGame;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Jobs D1–D10: the chapter game as example/ builds and plays it.
/// </summary>
public class ChapterGameTests : EngineTest
{
    /// <summary>
    /// The list is in chapter order, so panel index + 1 is the chapter: StartChapter(4) shows
    /// PanelStress and chapter 8 shows PanelEnding. ShownPanels filters this list by activeSelf, so
    /// asserting a one-element array also proves that every other panel is hidden.
    /// </summary>
    private static readonly string[] Panels =
        { "PanelIntro", "PanelMateri", "PanelQuiz", "PanelStress", "PanelDragGame", "PanelFlashcard", "PanelReflection", "PanelEnding" };

    /// <summary>
    /// Play replaces this on every call. After Host.Reset the old scene is gone, so D1 and D7 call
    /// Play again before reading it.
    /// </summary>
    private ChapterScene scene;

    /// <summary>
    /// Gives tests direct access to the manager's chapter, money and result methods, so setup can
    /// skip the UI.
    /// </summary>
    private DiabetesGameManager Game => scene.Game;

    private void Play()
    {
        // The single 0.02 s step lets start-up code load the save, show the first panel and type
        // the first letter; D2 reads "B" right after Play.
        scene = ChapterScene.Build();
        Host.Step(0.02f);
    }

    /// <summary>
    /// Resumes a save at the given chapter, as a player coming back would.
    /// </summary>
    private void PlayFrom(int chapter)
    {
        // Only currentChapter is written. The first D1 test's companion shows that money and
        // reflection then take their defaults.
        PlayerPrefs.SetString("DiabetesGame_SaveData", "{\"currentChapter\":" + chapter + "}");
        Play();
    }

    private void Click(string name)
    {
        // Host.Click runs the object's click handlers. The frame after it lets per-frame code
        // react before the test reads any state.
        Host.Click(scene[name]);
        Host.Step(0.02f);
    }

    /// <summary>
    /// Reads the TMP_Text on the named object itself, so the name must be a text object; button
    /// labels are read through their own "…Label" children.
    /// </summary>
    private string Text(string name) => scene.Get<TMP_Text>(name).text;

    private string[] ShownPanels() => Panels.Where(p => scene[p].activeSelf).ToArray();

    /// <summary>
    /// Parses the raw PlayerPrefs string on each call, so assertions check what was written to
    /// storage, not the manager's in-memory values.
    /// </summary>
    private static SaveData Saved() => JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString("DiabetesGame_SaveData"));

    /// <summary>
    /// "N0" groups thousands with the running culture's separator and drops decimals. The money
    /// texts are compared against this, while D4 checks the fine text as a literal.
    /// </summary>
    private static string Rupiah(int amount) => amount.ToString("N0");

    /// <summary>
    /// Plays the given number of lines: the first click completes a line, the second moves on.
    /// </summary>
    private void Talk(int lines)
    {
        // Each line takes two clicks: while a line is still typing, the first click shows all of
        // it and the second moves on. Click steps a frame after each one.
        for (int i = 0; i < lines; i++)
        {
            Click("DialogueNextButton");
            Click("DialogueNextButton");
        }
    }

    [Fact]
    public void D1_ChaptersShowOnePanelSaveEachChangeAndResume()
    {
        // A fresh start shows only the intro, a balance of 500000 and 0% progress.
        Play();
        Assert.Equal(new[] { "PanelIntro" }, ShownPanels());
        Assert.Equal("Saldo: Rp" + Rupiah(500000), Text("MoneyText"));
        Assert.Equal("Progress: 0%", Text("ProgressText"));

        // The progress values fit (chapter − 1) / 7 rounded: chapter 1 gives 0%, chapter 4 gives 3
        // / 7 = 42.9, so 43%, and chapter 8 gives 100% in D8.
        Game.StartChapter(4);
        Assert.Equal(new[] { "PanelStress" }, ShownPanels());
        Assert.Equal("Progress: 43%", Text("ProgressText"));
        // No explicit save call is made, so the save must already hold chapter 5 and 480000
        // straight after these calls.
        Game.StartChapter(5);
        Game.DeductMoney(20000);
        Game.SetReflection("Saya akan berjalan kaki");
        Assert.Equal("Saldo: Rp" + Rupiah(480000), Text("MoneyText"));
        Assert.Equal(5, Saved().currentChapter);
        Assert.Equal(480000, Saved().money);

        // Host.Reset clears the engine but keeps this test's prefs file, so the next Play resumes
        // at chapter 5 with its money and reflection.
        Host.Reset();
        Play();
        Assert.Equal(new[] { "PanelDragGame" }, ShownPanels());
        Assert.Equal(480000, Game.GetMoney());
        Assert.Equal("Saldo: Rp" + Rupiah(480000), Text("MoneyText"));
        Assert.Equal("Saya akan berjalan kaki", Game.GetReflection());
    }

    [Fact]
    public void D1_ASaveWithMissingFieldsResumesWithTheDefaults()
    {
        // Only the chapter is stored, as PlayFrom writes it.
        PlayerPrefs.SetString("DiabetesGame_SaveData", "{\"currentChapter\":3}");
        Play();
        Assert.Equal(new[] { "PanelQuiz" }, ShownPanels());
        // The missing fields fall back to 500000 money and an empty string, not to zero or null.
        Assert.Equal(500000, Game.GetMoney());
        Assert.Equal("", Game.GetReflection());
        Assert.Equal(3, Saved().currentChapter);
    }

    [Fact]
    public void D2_DialogueTypesFollowsTheSpeakerAndLeadsOn()
    {
        Play();
        var content = scene.Get<TMP_Text>("DialogueText");
        var speaker = scene.Get<TMP_Text>("SpeakerText");
        string first = "Bel olahraga berbunyi. Hari ini guru olahraga tidak langsung mengajak siswa berlari.";
        // At 0.02 s per frame, each of these frames adds one letter: "B" after Play, then "Be".
        Assert.Equal("B", content.text);
        Host.Step(0.02f);
        Assert.Equal("Be", content.text);
        // The first line belongs to "Sistem" in yellow, with no left character and the field
        // background shown instead of the classroom.
        Assert.Equal("Sistem", speaker.text);
        Assert.Equal(Color.yellow, speaker.color);
        Assert.False(scene["CharacterLeft"].activeSelf);
        Assert.True(scene["SchoolFieldBG"].activeSelf);
        Assert.False(scene["ClassroomBG"].activeSelf);

        // The first Next click completes the line. Running 0.2 s more leaves it unchanged, so
        // typing has stopped rather than restarted.
        Click("DialogueNextButton");
        Assert.Equal(first, content.text);
        Host.Run(0.2f);
        Assert.Equal(first, content.text);
        // The second click advances, and the next line starts typing from its first letters.
        Click("DialogueNextButton");
        Assert.Equal("Se", content.text);

        // Talk(1) finishes the second line and the lone click opens the third. The teacher speaks
        // in green on the right, and the idle left character is dimmed to the grey tint.
        Talk(1);
        Click("DialogueNextButton");
        Assert.Equal("Guru Olahraga", speaker.text);
        Assert.Equal(Color.green, speaker.color);
        Assert.Equal("GuruOlahraga", scene.Get<Image>("CharacterRight").sprite.name);
        Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 0.8f), scene.Get<Image>("CharacterLeft").color);
        // On the player's own line, the right character is hidden and the left one is back to full
        // white.
        Click("DialogueNextButton");
        Talk(1);
        Click("DialogueNextButton");
        Assert.Equal("Kamu", speaker.text);
        Assert.Equal(Color.cyan, speaker.color);
        Assert.False(scene["CharacterRight"].activeSelf);
        Assert.Equal(Color.white, scene.Get<Image>("CharacterLeft").color);
        Click("DialogueNextButton");

        // Once the remaining lines are finished, the 0.6 s wait covers the fade. The dialogue
        // panel then closes and chapter 2's lesson panel opens.
        Talk(6);
        Host.Run(0.6f);
        Assert.False(scene["DialoguePanel"].activeSelf);
        Assert.Equal(new[] { "PanelMateri" }, ShownPanels());

        string events = "";
        // The handler is subscribed before chapter 4 starts, so every action event is caught, in
        // order, with a trailing space after each.
        DiabetesDialogueManager.Instance.onActionEvent += e => events += e + " ";
        Game.StartChapter(4);
        Host.Step(0.02f);
        // Chapter 4 switches to the classroom background and opens on "Alya".
        Assert.True(scene["ClassroomBG"].activeSelf);
        Assert.False(scene["SchoolFieldBG"].activeSelf);
        Assert.Equal("Alya", speaker.text);
        Talk(7);
        Host.Run(0.6f);
        // The three stress events fire during chapter 4's dialogue. Its end then leads to chapter
        // 5's drag game.
        Assert.Equal("stress_anim_1 stress_anim_2 stress_anim_3 ", events);
        Assert.Equal(new[] { "PanelDragGame" }, ShownPanels());

        // A Next click during the fade-out ends nothing twice.
        int ended = 0;
        // This is a one-line dialogue with a counting callback. Talk(1) finishes it and starts the
        // fade, and the extra click lands during the fade.
        DiabetesDialogueManager.Instance.StartDialogue(new List<DialogueLine> { new DialogueLine { speaker = "Sistem", text = "Selesai." } }, () => ended++);
        Talk(1);
        Click("DialogueNextButton");
        Host.Run(0.6f);
        Assert.Equal(1, ended);

        // A jump during chapter 1's fade-out: chapter 4's dialogue stays and chapter 1's completion never runs.
        Game.StartChapter(1);
        // Talk(10) runs chapter 1's dialogue into its fade-out before the debug jump.
        Talk(10);
        // The debug panel must be opened first; D9 shows that jump buttons ignore clicks while it
        // is closed.
        Click("ToggleBtn");
        Click("JumpBtn_Bab4");
        Host.Run(0.6f);
        // After the old fade has run out, chapter 4's panel and its dialogue are still open.
        Assert.True(scene["DialoguePanel"].activeSelf);
        Assert.Equal(new[] { "PanelStress" }, ShownPanels());

        // A jump while a line types: only the new dialogue's line types out.
        Click("JumpBtn_Bab1");
        // After 3 s the text equals chapter 1's first line exactly, so nothing left over from
        // chapter 4's typing is mixed in.
        Host.Run(3f);
        Assert.Equal(first, content.text);
    }

    [Fact]
    public void D3_LessonPagesTurnAndTheLastStartsTheQuiz()
    {
        PlayFrom(2);
        // The lesson has three pages. On the first, Prev is disabled and only page 1 is active.
        Assert.Equal("Halaman 1 / 3", Text("MateriPageNum"));
        Assert.False(scene.Get<Button>("MateriPrevButton").interactable);
        Assert.True(scene["MateriPage1"].activeSelf);

        Click("MateriNextButton");
        Assert.Equal("Halaman 2 / 3", Text("MateriPageNum"));
        Assert.False(scene["MateriPage1"].activeSelf);
        Assert.True(scene["MateriPage2"].activeSelf);
        Click("MateriPrevButton");
        Assert.Equal("Halaman 1 / 3", Text("MateriPageNum"));
        // Prev on the first page stays at page 1 rather than wrapping to the last.
        Click("MateriPrevButton");
        Assert.Equal("Halaman 1 / 3", Text("MateriPageNum"));

        Click("MateriNextButton");
        Click("MateriNextButton");
        // On page 3 the Next label changes, and the next click leaves the lesson for the quiz.
        Assert.Equal("Mulai Quiz", Text("MateriNextButtonLabel"));
        Click("MateriNextButton");
        Assert.Equal(new[] { "PanelQuiz" }, ShownPanels());
    }

    [Fact]
    public void D4_QuizMarksAnswersFinesMistakesOnceAndMovesOn()
    {
        PlayFrom(3);
        Assert.Equal("Soal 1 / 5", Text("QuizNumber"));
        // Next stays hidden until an answer is chosen.
        Assert.False(scene["QuizNextButton"].activeSelf);

        // Option 2 is right for question 1: it turns green and no money is taken.
        Click("QuizOption2");
        Assert.Equal(Color.green, scene.Get<Image>("QuizOption2").color);
        Assert.StartsWith("<color=green>BENAR!", Text("QuizFeedback"));
        Assert.Equal(500000, Game.GetMoney());
        Click("QuizNextButton");
        Assert.Equal("Soal 2 / 5", Text("QuizNumber"));
        // Moving to the next question resets the option colours to white.
        Assert.Equal(Color.white, scene.Get<Image>("QuizOption2").color);

        // A wrong pick turns itself red, shows the right option in green, and takes 20000 once.
        Click("QuizOption1");
        Assert.Equal(Color.red, scene.Get<Image>("QuizOption1").color);
        Assert.Equal(Color.green, scene.Get<Image>("QuizOption2").color);
        Assert.StartsWith("<color=red>SALAH! (-Rp20.000)", Text("QuizFeedback"));
        Assert.Equal("Saldo: Rp" + Rupiah(480000), Text("MoneyText"));
        // Further clicks on an answered question change nothing: there is no second fine and
        // option 3 stays white.
        Click("QuizOption3");
        Click("QuizOption1");
        Assert.Equal(480000, Game.GetMoney());
        Assert.Equal(Color.white, scene.Get<Image>("QuizOption3").color);

        // Questions 3 to 5 are answered right with option 2, so the score is 4 of 5, with question
        // 2 as the only miss.
        for (int i = 0; i < 3; i++)
        {
            Click("QuizNextButton");
            Click("QuizOption2");
        }
        Click("QuizNextButton");
        // Next after the last question saves the score before the summary dialogue begins.
        Assert.Equal(4, Saved().quizCorrectAnswers);
        // Within 2 s the score line is fully typed, so one click moves past it. Two more lines and
        // the fade then lead to chapter 4's panel.
        Host.Run(2f);
        Assert.Equal("Bagus! Kamu menjawab 4 dari 5 pertanyaan dengan benar.", Text("DialogueText"));
        Click("DialogueNextButton");
        Talk(2);
        Host.Run(0.6f);
        Assert.Equal(new[] { "PanelStress" }, ShownPanels());
    }

    [Fact]
    public void D5_PillarsLockOnTheirZoneAndUnlockCheck()
    {
        PlayFrom(5);
        GameObject pillar = scene["Pillar_Edukasi"];
        Vector3 start = pillar.transform.localPosition;
        var check = scene.Get<Button>("CheckButton");
        // Check stays disabled until all four pillars are matched.
        Assert.False(check.interactable);

        // Drops on the wrong zone or on empty space send the pillar back to its start. Drag
        // reports true here, and false below once the pillar is locked.
        Assert.True(Host.Drag(pillar, scene["Zone_Nutrisi"]));
        Assert.Equal(start, pillar.transform.localPosition);
        Assert.True(Host.Drag(pillar, new Vector2(250f, 0f)));
        Assert.Equal(start, pillar.transform.localPosition);
        Assert.Equal("Tarik pilar dari kiri ke fungsi yang tepat di kanan!", Text("DragStatus"));

        // A drop on the zone's label counts as the zone: the pillar snaps to the zone's position,
        // the zone turns green and the status reads 1 of 4.
        Assert.True(Host.Drag(pillar, scene["Zone_EdukasiLabel"]));
        Assert.Equal(scene["Zone_Edukasi"].transform.position, pillar.transform.position);
        Assert.Equal(new Color(0.2f, 0.8f, 0.2f, 0.8f), scene.Get<Image>("Zone_Edukasi").color);
        Assert.Equal("Berhasil mencocokkan 1 / 4 pilar!", Text("DragStatus"));
        // A matched pillar can no longer be dragged, and a zone that already holds a pillar
        // rejects another.
        Assert.False(Host.Drag(pillar, scene["Zone_Obat"]));
        Host.Drag(scene["Pillar_Obat"], scene["Zone_Edukasi"]);
        Assert.False(scene.Get<DraggablePillar>("Pillar_Obat").IsMatched());

        // While Check is disabled, a click on it does not leave the drag panel.
        Click("CheckButton");
        Assert.Equal(new[] { "PanelDragGame" }, ShownPanels());
        // Matching the other three pillars completes four of four, which enables Check, and Check
        // then opens the flashcards.
        foreach (string id in new[] { "Nutrisi", "Latihan", "Obat" }) Host.Drag(scene["Pillar_" + id], scene["Zone_" + id]);
        Assert.True(check.interactable);
        Click("CheckButton");
        Assert.Equal(new[] { "PanelFlashcard" }, ShownPanels());
    }

    /// <summary>
    /// Picks the answer button for a card by its title alone. Titles starting with one of the four
    /// prefixes go to Gejala, the three exact titles go to Pengobatan, and every other title goes
    /// to Pencegahan.
    /// </summary>
    private static string CategoryOf(string title) =>
        new[] { "LINGKAR", "MUDAH LELAH", "PERUBAHAN KULIT", "SERING MERASA LAPAR" }.Any(title.StartsWith) ? "Gejala"
        : new[] { "METFORMIN", "TERAPI INSULIN", "TERAPI KOMBINASI" }.Contains(title) ? "Pengobatan"
        : "Pencegahan";

    [Fact]
    public void D6_FlashcardsRejectWrongCategoriesFlipOnTheRightOneAndFinish()
    {
        PlayFrom(6);
        // The deck has 12 cards. It starts on card 1 with the back sprite showing.
        Assert.Equal("Kartu 1 / 12", Text("CardProgress"));
        Assert.Equal("CardBack", scene.Get<Image>("CardImage").sprite.name);
        string right = CategoryOf(Text("CardTitle"));
        // Any category other than the right one will do as the wrong pick.
        string wrong = right == "Gejala" ? "Pencegahan" : "Gejala";

        // A wrong pick shows a red message and shrinks the card. After 0.5 s its scale is back to
        // one, and Next stays hidden.
        Click(wrong + "Button");
        Assert.Equal("SALAH! Coba Kategori Lain.", Text("CardCategory"));
        Assert.Equal(Color.red, scene.Get<TMP_Text>("CardCategory").color);
        Assert.True(scene["CardContainer"].transform.localScale.x < 1f);
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, scene["CardContainer"].transform.localScale);
        Assert.False(scene["NextCardButton"].activeSelf);

        // The right pick starts the flip. At 0.5 s the description is still hidden; after about
        // 1.9 s in all, the front shows the category in green, the concept text and a "Card…"
        // sprite, and Next appears.
        Click(right + "Button");
        Host.Run(0.5f);
        Assert.Equal("???", Text("CardDescription"));
        Host.Run(1.4f);
        Assert.Equal("Kategori: " + right.ToUpperInvariant(), Text("CardCategory"));
        Assert.Equal(Color.green, scene.Get<TMP_Text>("CardCategory").color);
        Assert.StartsWith("<b>Konsep:</b>", Text("CardDescription"));
        Assert.StartsWith("Card", scene.Get<Image>("CardImage").sprite.name);
        Assert.True(scene["NextCardButton"].activeSelf);
        // Each Next saves the flashcard count, so it is 1 after the first card.
        Click("NextCardButton");
        Assert.Equal("Kartu 2 / 12", Text("CardProgress"));
        Assert.Equal(1, Saved().flashcardsCompleted);

        // Each of the other eleven cards gets the right category and 2 s for the flip. After the
        // twelfth, the count is 12, the reflection chapter opens and Next is hidden again.
        for (int card = 2; card <= 12; card++)
        {
            Click(CategoryOf(Text("CardTitle")) + "Button");
            Host.Run(2f);
            Click("NextCardButton");
        }
        Assert.Equal(12, Game.GetFlashcardCount());
        Assert.Equal(new[] { "PanelReflection" }, ShownPanels());
        Assert.False(scene["NextCardButton"].activeSelf);
    }

    [Fact]
    public void D7_ReflectionSubmitsLocksUnlocksAndReopensSubmitted()
    {
        PlayFrom(7);
        // A new reflection offers "Kirim" and hides Next.
        Assert.Equal("Kirim", Text("ReflectionActionButtonLabel"));
        Assert.False(scene["ReflectionNextButton"].activeSelf);

        // Text made only of spaces is not accepted: the label stays unchanged and nothing is
        // stored.
        Host.Type(scene["ReflectionInput"], "   ");
        Click("ReflectionActionButton");
        Assert.Equal("Kirim", Text("ReflectionActionButtonLabel"));
        Assert.Equal("", Game.GetReflection());

        // Submitting stores the text and switches the label to "Ubah". The input then refuses
        // typing, so Type returns false.
        Assert.True(Host.Type(scene["ReflectionInput"], "Saya akan tidur cukup"));
        Click("ReflectionActionButton");
        Assert.Equal("Ubah", Text("ReflectionActionButtonLabel"));
        Assert.False(Host.Type(scene["ReflectionInput"], "lain"));
        Assert.Equal("Saya akan tidur cukup", Saved().reflectionText);
        // "Ubah" unlocks editing and hides Next until the text is sent again.
        Click("ReflectionActionButton");
        Assert.Equal("Kirim", Text("ReflectionActionButtonLabel"));
        Assert.False(scene["ReflectionNextButton"].activeSelf);
        Click("ReflectionActionButton");
        Click("ReflectionNextButton");
        Assert.Equal(new[] { "PanelEnding" }, ShownPanels());

        // After a reset, reopening chapter 7 shows the saved reflection as already sent: label
        // "Ubah", text filled in, Next shown.
        Host.Reset();
        Play();
        Game.StartChapter(7);
        Host.Step(0.02f);
        Assert.Equal("Ubah", Text("ReflectionActionButtonLabel"));
        Assert.Equal("Saya akan tidur cukup", scene.Get<TMP_InputField>("ReflectionInput").text);
        Assert.True(scene["ReflectionNextButton"].activeSelf);
    }

    [Fact]
    public void D7_ReflectionManagerWarnsOnShortAnswersAndSavesLongerOnes()
    {
        Play();
        // The form is built as the editor would: inactive, fields wired, then activated. After one
        // frame the warning starts hidden.
        GameObject form = Node("ReflectionForm", scene["Canvas"].transform, false);
        var manager = form.AddComponent<DiabetesReflectionManager>();
        manager.reflectionInputField = Node("Answer", form.transform).AddComponent<TMP_InputField>();
        manager.submitButton = Button("Submit", form.transform);
        manager.warningText = Text("Warning", form.transform);
        form.SetActive(true);
        Host.Step(0.02f);
        Assert.False(manager.warningText.gameObject.activeSelf);

        // A short answer padded with spaces is rejected with the warning, and the game manager
        // stores nothing.
        Host.Type(manager.reflectionInputField.gameObject, "  ok  ");
        Host.Click(manager.submitButton.gameObject);
        Assert.True(manager.warningText.gameObject.activeSelf);
        Assert.Equal("Mohon berikan refleksi jawaban yang cukup jelas.", manager.warningText.text);
        Assert.Equal("", Game.GetReflection());

        // A longer answer is saved through the game manager and moves the game to the ending
        // panel.
        Host.Type(manager.reflectionInputField.gameObject, "Makan sayur");
        Host.Click(manager.submitButton.gameObject);
        Assert.Equal("Makan sayur", Saved().reflectionText);
        Assert.Equal(new[] { "PanelEnding" }, ShownPanels());
    }

    [Fact]
    public void D8_EndingShowsTheResultsAndRestartStartsAfresh()
    {
        PlayFrom(7);
        Game.SetQuizScore(4);
        Game.SetFlashcardCount(12);
        Game.DeductMoney(20000);
        Game.SetReflection("Jalan kaki");
        Game.StartChapter(8);
        // The ending reads the stored results when chapter 8 starts: 4 of 5 in the quiz, 12
        // flashcards, 480000 and 100% progress.
        Assert.Equal("Quiz Benar : 4 / 5", Text("EndQuiz"));
        Assert.Equal("Flashcard : 12 / 12", Text("EndFlashcard"));
        Assert.Equal("Saldo : Rp " + Rupiah(480000), Text("EndBalance"));
        Assert.Equal("Progress : 100%", Text("EndProgress"));
        Assert.EndsWith("Terima kasih telah belajar dan bermain.", Text("EndMessage"));
        Host.Step(0.02f);

        // Restart resets the save to chapter 1, 500000 money, a score of zero and an empty
        // reflection, and shows the intro again.
        Click("RestartButton");
        Assert.Equal(new[] { "PanelIntro" }, ShownPanels());
        Assert.Equal("Saldo: Rp" + Rupiah(500000), Text("MoneyText"));
        SaveData saved = Saved();
        Assert.Equal(1, saved.currentChapter);
        Assert.Equal(500000, saved.money);
        Assert.Equal(0, saved.quizCorrectAnswers);
        Assert.Equal("", saved.reflectionText);
    }

    [Fact]
    public void D9_DebugMenuTogglesJumpsAndResets()
    {
        Play();
        // While the debug panel is closed, a jump button does not take the click, so Host.Click
        // returns false.
        Assert.False(Host.Click(scene["JumpBtn_Bab6"]));
        Click("ToggleBtn");
        Assert.True(scene["DebugPanel"].activeSelf);
        Click("JumpBtn_Bab6");
        Assert.Equal(new[] { "PanelFlashcard" }, ShownPanels());
        Game.DeductMoney(20000);

        // Reset puts the money back to 500000 both in the save and in the manager, and returns to
        // the intro.
        Click("ResetBtn");
        Assert.Equal(new[] { "PanelIntro" }, ShownPanels());
        Assert.Equal(500000, Saved().money);
        Assert.Equal(500000, Game.GetMoney());
        // A second toggle closes the debug panel.
        Click("ToggleBtn");
        Assert.False(scene["DebugPanel"].activeSelf);
    }

    [Fact]
    public void D10_SoundPlaysClipsOrSynthTonesFromOneSurvivingInstance()
    {
        Play();
        DiabetesAudioManager audio = DiabetesAudioManager.Instance;
        // With no music clip assigned, a warning is logged and background music does not play.
        Assert.Contains(Host.Logs, l => l == "Warning: No BGM Clip provided, playing synth sound or nothing");
        Assert.False(audio.bgmSource.isPlaying);
        audio.PlayClick();
        audio.PlayCorrect();
        audio.PlayIncorrect();
        audio.PlaySuccess();
        // Without effect clips, each call plays a generated "SynthTone" once. Their sample counts
        // grow in call order: click, correct, incorrect, success.
        var tones = Host.OneShots(audio.sfxSource);
        Assert.All(tones, t => Assert.Equal("SynthTone", t.name));
        Assert.Equal(new[] { 2205, 6615, 11025, 13230 }, tones.Select(t => t.samples).ToArray());

        // A second manager and a scene load still leave one instance, the first, which survives
        // the load.
        Node("Second").AddComponent<DiabetesAudioManager>();
        Host.RegisterScene("Next", () => { });
        SceneManager.LoadScene("Next");
        Host.Step(0.02f);
        Assert.Same(audio, DiabetesAudioManager.Instance);
        Assert.Single(Object.FindObjectsOfType<DiabetesAudioManager>(true));

        Host.Reset();
        DiabetesAudioManager fresh = Node("Audio", null, false).AddComponent<DiabetesAudioManager>();
        // The clips are assigned before activation, as the Inspector would do; the music clip is
        // 44100 samples at 44100 Hz, which is one second.
        fresh.bgmClip = AudioClip.Create("Theme", 44100, 1, 44100, false);
        fresh.clickSfx = AudioClip.Create("Click", 441, 1, 44100, false);
        fresh.gameObject.SetActive(true);
        Host.Step(0.02f);
        // The music loops at volume 0.25, and it is still playing after 2 s, well past the clip's
        // one-second length.
        Assert.True(fresh.bgmSource.isPlaying);
        Assert.True(fresh.bgmSource.loop);
        Assert.Equal(0.25f, fresh.bgmSource.volume);
        Host.Run(2f);
        Assert.True(fresh.bgmSource.isPlaying);
        fresh.PlayClick();
        // With a click clip set, PlayClick plays that clip once instead of a tone.
        Assert.Same(fresh.clickSfx, Host.OneShots(fresh.sfxSource).Single());
    }
}
