/*
 * Builds the chapter game's whole scene in code and records every object it makes in a dictionary
 * under its name, so callers can find any object by that name. Build runs Create once, which makes
 * the four manager roots and the canvas, and lets the Build helpers fill each panel and wire its
 * manager's fields. Make registers every object, and Text and Button add their components on top
 * of it. Game is assigned before the flashcard panel is built, because that panel's event is wired
 * to it.
 */
using System.Collections.Generic;
using DiabetesGame;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chapter game's scene, built in code as its scene file would be: every object a player can touch
/// has a unique name, every field is wired as the Inspector wires it, art is blank placeholders. Roots
/// are built inactive, wired, then activated, so each Awake finds its fields.
/// </summary>
public sealed class ChapterScene
{
    /// <summary>
    /// Holds every object made, keyed by name; Dictionary.Add throws on a repeated name, so names
    /// stay unique across the whole scene.
    /// </summary>
    public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();
    public DiabetesGameManager Game;

    /// <summary>
    /// Throws KeyNotFoundException for a name that was never made.
    /// </summary>
    public GameObject this[string name] => Objects[name];

    public T Get<T>(string name) => Objects[name].GetComponent<T>();

    public static ChapterScene Build()
    {
        var scene = new ChapterScene();
        scene.Create();
        return scene;
    }

    private GameObject Make(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // A root object (null parent) always starts inactive, whatever active says; a child can
        // start active but stays inactive in the hierarchy until its root is activated. For
        // example, MoneyText is active under Canvas, but it only wakes when Canvas does.
        go.SetActive(active && parent != null);
        // Passing false to SetParent keeps the new object's local position, rotation and scale as
        // they are.
        if (parent != null) go.transform.SetParent(parent, false);
        // Registering here makes every helper below reachable by name, labels and pages included.
        Objects.Add(name, go);
        return go;
    }

    private TMP_Text Text(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private Button Button(string name, Transform parent, string label)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        // The label is registered as the button's name plus "Label", which BuildReflection depends
        // on to look up ReflectionActionButtonLabel.
        Text(name + "Label", go.transform, label);
        return go.AddComponent<Button>();
    }

    private CanvasGroup Panel(string name, Transform parent)
    {
        // Panels start inactive, so they stay hidden when the canvas is activated until code
        // enables them; the CanvasGroup is also what Host's reachability check reads for
        // blocksRaycasts.
        return Make(name, parent, false).AddComponent<CanvasGroup>();
    }

    /// <summary>
    /// The sprite carries only a name, with no texture.
    /// </summary>
    private static Sprite Art(string name) => new Sprite { name = name };

    private void Create()
    {
        // Each manager gets its own root object, so each stays inactive until the activation loop
        // at the end of Create.
        var saveManager = Make("SaveManager", null).AddComponent<DiabetesSaveManager>();
        var audioManager = Make("AudioManager", null).AddComponent<DiabetesAudioManager>();
        Game = Make("GameManager", null).AddComponent<DiabetesGameManager>();
        var dialogue = Make("DialogueManager", null).AddComponent<DiabetesDialogueManager>();
        GameObject canvasObject = Make("Canvas", null);
        canvasObject.AddComponent<Canvas>();
        Transform canvas = canvasObject.transform;

        Game.schoolFieldBG = Make("SchoolFieldBG", canvas).AddComponent<Image>().gameObject;
        Game.classroomBG = Make("ClassroomBG", canvas).AddComponent<Image>().gameObject;
        Game.moneyText = Text("MoneyText", canvas);
        Game.progressText = Text("ProgressText", canvas);

        Game.panelIntro = Panel("PanelIntro", canvas);
        // The intro and stress panels get only a title and no manager component of their own.
        Text("IntroTitle", Game.panelIntro.transform, "Bab 1: Olahraga dan Gula Darah");
        Game.panelMateriOlahraga = BuildLesson(canvas);
        Game.panelQuiz = BuildQuiz(canvas);
        Game.panelStress = Panel("PanelStress", canvas);
        Text("StressTitle", Game.panelStress.transform, "Bab 4: Stres dan Gula Darah");
        Game.panelDragGame = BuildPillars(canvas);
        Game.panelFlashcard = BuildFlashcards(canvas);
        Game.panelReflection = BuildReflection(canvas);
        Game.panelEnding = BuildEnding(canvas);

        // The dialogue panel is inactive like the other panels, but its children are created
        // active, so they show once the panel is enabled.
        CanvasGroup dialoguePanel = Panel("DialoguePanel", canvas);
        dialogue.dialogueCanvasGroup = dialoguePanel;
        dialogue.characterLeft = Make("CharacterLeft", dialoguePanel.transform).AddComponent<Image>();
        dialogue.characterRight = Make("CharacterRight", dialoguePanel.transform).AddComponent<Image>();
        dialogue.speakerText = Text("SpeakerText", dialoguePanel.transform);
        dialogue.contentText = Text("DialogueText", dialoguePanel.transform);
        dialogue.nextButton = Button("DialogueNextButton", dialoguePanel.transform, "Lanjut");
        dialogue.playerSprite = Art("Player");
        dialogue.guruOlahragaSprite = Art("GuruOlahraga");
        dialogue.guruBiologiSprite = Art("GuruBiologi");
        dialogue.rakaSprite = Art("Raka");
        dialogue.alyaSprite = Art("Alya");

        // The menu object is active under the canvas, while DebugPanel starts inactive. ToggleBtn
        // sits outside DebugPanel, so it can be reached while the panel is hidden. None of these
        // buttons is assigned to a field here.
        GameObject debugMenu = Make("DebugMenu", canvas);
        debugMenu.AddComponent<DiabetesDebugMenu>();
        GameObject debugPanel = Make("DebugPanel", debugMenu.transform, false);
        // Makes JumpBtn_Bab1 through JumpBtn_Bab8, each labelled with its chapter number.
        for (int i = 1; i <= 8; i++) Button($"JumpBtn_Bab{i}", debugPanel.transform, $"Bab {i}");
        Button("ResetBtn", debugPanel.transform, "Reset");
        Button("ToggleBtn", debugMenu.transform, "Debug");

        // Activates the roots in this order: save, audio, game, then dialogue. The canvas follows,
        // so the whole UI tree wakes only after all four managers are active.
        foreach (Component root in new Component[] { saveManager, audioManager, Game, dialogue })
        {
            root.gameObject.SetActive(true);
        }
        canvasObject.SetActive(true);
    }

    private CanvasGroup BuildLesson(Transform canvas)
    {
        CanvasGroup panel = Panel("PanelMateri", canvas);
        var lesson = panel.gameObject.AddComponent<DiabetesMateriManager>();
        string[] pages =
        {
            "Otot dan glukosa: saat kita bergerak, otot bekerja dan menyerap glukosa dari darah sebagai sumber energi.",
            "Sensitivitas insulin: aktivitas fisik yang teratur membuat sel tubuh lebih peka terhadap insulin, sehingga gula darah lebih mudah dikendalikan.",
            "Isi Piringku: 1/2 piring sayur dan buah, 1/4 protein, dan 1/4 karbohidrat kompleks menjaga gula darah tetap stabil."
        };
        // The array is sized from the text list, which gives three pages named MateriPage1 to
        // MateriPage3.
        lesson.pages = new GameObject[pages.Length];
        for (int i = 0; i < pages.Length; i++)
        {
            GameObject page = Make($"MateriPage{i + 1}", panel.transform);
            page.AddComponent<CanvasGroup>();
            Text($"MateriPage{i + 1}Text", page.transform, pages[i]);
            lesson.pages[i] = page;
        }
        lesson.prevButton = Button("MateriPrevButton", panel.transform, "Kembali");
        lesson.nextButton = Button("MateriNextButton", panel.transform, "Lanjut");
        lesson.pageNumText = Text("MateriPageNum", panel.transform);
        return panel;
    }

    private CanvasGroup BuildQuiz(Transform canvas)
    {
        CanvasGroup panel = Panel("PanelQuiz", canvas);
        var quiz = panel.gameObject.AddComponent<DiabetesQuizManager>();
        quiz.questionNumText = Text("QuizNumber", panel.transform);
        quiz.questionText = Text("QuizQuestion", panel.transform);
        // All four option buttons start with empty labels.
        quiz.optionButtons = new Button[4];
        for (int i = 0; i < 4; i++) quiz.optionButtons[i] = Button($"QuizOption{i + 1}", panel.transform, "");
        // The feedback panel is a plain active child of the quiz panel, with no CanvasGroup.
        quiz.feedbackPanel = Make("QuizFeedbackPanel", panel.transform);
        quiz.feedbackText = Text("QuizFeedback", quiz.feedbackPanel.transform);
        quiz.nextQuestionButton = Button("QuizNextButton", panel.transform, "Soal Berikutnya");
        return panel;
    }

    private CanvasGroup BuildPillars(Transform canvas)
    {
        CanvasGroup panel = Panel("PanelDragGame", canvas);
        var game = panel.gameObject.AddComponent<DiabetesDragGameManager>();
        string[,] pillars =
        {
            { "Edukasi", "Memahami diabetes dan cara merawat diri" },
            { "Nutrisi", "Mengatur pola makan seimbang" },
            { "Latihan", "Aktivitas fisik yang teratur" },
            { "Obat", "Minum obat sesuai resep dokter" }
        };
        // The number of rows, which is 4 here; it sets both the pillar spacing and the zone
        // shuffle.
        int count = pillars.GetLength(0);
        for (int i = 0; i < count; i++)
        {
            string id = pillars[i, 0];
            GameObject pillarObject = Make($"Pillar_{id}", panel.transform);
            pillarObject.AddComponent<Image>();
            pillarObject.AddComponent<CanvasGroup>();
            // Pillars form a column at x = -300 with y = 150, 50, -50, -150 for i = 0..3.
            pillarObject.transform.localPosition = new Vector3(-300f, 150f - 100f * i, 0f);
            Text($"Pillar_{id}Label", pillarObject.transform, id);
            var pillar = pillarObject.AddComponent<DraggablePillar>();
            pillar.pillarId = id;
            game.pillars.Add(pillar);

            // Zones are listed in another order than the pillars, so a straight drag across misses.
            GameObject zoneObject = Make($"Zone_{id}", panel.transform);
            // Worked example with count 4: (i+2)%4 gives 2, 3, 0, 1, so zone y values are -50,
            // -150, 150, 50. Edukasi's zone is at y = -50, while its pillar is at 150.
            zoneObject.transform.localPosition = new Vector3(300f, 150f - 100f * ((i + 2) % count), 0f);
            var zone = zoneObject.AddComponent<PillarDropZone>();
            zone.matchingPillarId = id;
            // The zone receives the pillar's description as labelText, while its TMP label is
            // created empty.
            zone.labelText = pillars[i, 1];
            zone.bgImage = zoneObject.AddComponent<Image>();
            zone.label = Text($"Zone_{id}Label", zoneObject.transform);
            game.dropZones.Add(zone);
        }
        game.checkButton = Button("CheckButton", panel.transform, "Periksa");
        game.statusText = Text("DragStatus", panel.transform);
        return panel;
    }

    private CanvasGroup BuildFlashcards(Transform canvas)
    {
        CanvasGroup panel = Panel("PanelFlashcard", canvas);
        var cards = panel.gameObject.AddComponent<DiabetesFlashcardManager>();
        GameObject container = Make("CardContainer", panel.transform);
        cards.cardContainer = container.AddComponent<RectTransform>();
        cards.cardImage = Make("CardImage", container.transform).AddComponent<Image>();
        cards.cardTitleText = Text("CardTitle", container.transform);
        cards.cardCategoryText = Text("CardCategory", container.transform);
        cards.cardDescriptionText = Text("CardDescription", container.transform);
        cards.gejalaButton = Button("GejalaButton", panel.transform, "Gejala");
        cards.pengobatanButton = Button("PengobatanButton", panel.transform, "Pengobatan");
        cards.pencegahanButton = Button("PencegahanButton", panel.transform, "Pencegahan");
        cards.nextCardButton = Button("NextCardButton", panel.transform, "Kartu Berikutnya");
        cards.progressText = Text("CardProgress", panel.transform);
        cards.cardBackSprite = Art("CardBack");
        // Appends twelve sprites, Card1 to Card12, to the manager's existing list.
        for (int i = 1; i <= 12; i++) cards.cardSprites.Add(Art($"Card{i}"));
        // Stores StartChapter(7) as a persistent listener on onAllCardsDone. This needs Game to be
        // set already, which Create does before calling BuildFlashcards.
        UnityEventTools.AddIntPersistentListener(cards.onAllCardsDone, Game.StartChapter, 7);
        return panel;
    }

    private CanvasGroup BuildReflection(Transform canvas)
    {
        CanvasGroup panel = Panel("PanelReflection", canvas);
        var reflection = panel.gameObject.AddComponent<DiabetesReflectionHandler>();
        Text("ReflectionPrompt", panel.transform, "Apa yang akan kamu lakukan untuk menjaga gula darahmu?");
        reflection.inputField = Make("ReflectionInput", panel.transform).AddComponent<TMP_InputField>();
        reflection.actionButton = Button("ReflectionActionButton", panel.transform, "Kirim");
        // Must come after the Button call above, because that call is what registers the label
        // object.
        reflection.buttonText = Objects["ReflectionActionButtonLabel"].GetComponent<TextMeshProUGUI>();
        reflection.nextButton = Button("ReflectionNextButton", panel.transform, "Lanjut");
        return panel;
    }

    private CanvasGroup BuildEnding(Transform canvas)
    {
        CanvasGroup panel = Panel("PanelEnding", canvas);
        var ending = panel.gameObject.AddComponent<DiabetesEndingManager>();
        // These texts start empty and are filled by the ending manager.
        ending.quizCorrectText = Text("EndQuiz", panel.transform);
        ending.flashcardCountText = Text("EndFlashcard", panel.transform);
        ending.finalBalanceText = Text("EndBalance", panel.transform);
        ending.progressText = Text("EndProgress", panel.transform);
        ending.closingMessageText = Text("EndMessage", panel.transform);
        ending.restartButton = Button("RestartButton", panel.transform, "Main Lagi");
        return panel;
    }
}
