/*
 * Exercises the quiz sequence, the saldo manager and wallet, on-screen notices, food and activity
 * cards, and the mission with its evaluation summary, through the host's clicks, time steps and
 * logs. Scenes are built from helper nodes, usually inactive until every reference is set, then
 * activated and stepped once so start-up code runs. Results are read back through labels, logged
 * lines, player data and an event list that records the static mini-game and stabilized events in
 * order. Several tests rely on state kept across rebuilds or host resets, such as saved saldo and
 * saved food picks.
 */
using System.Collections.Generic;
using System.Linq;
using Telrotor.Events;
using Telrotor.Player;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Jobs W11–W13 and W16–W18: the quiz sequence, money, notifications, food picks, student activities,
/// the mission and its evaluation.
/// </summary>
public class PlayerSystemsTests : EngineTest
{
    /// <summary>
    /// Entries read "success id" or "stabilized value", so one list proves both which events fired
    /// and their order.
    /// </summary>
    private readonly List<string> events = new List<string>();

    private void MiniGame(string id) => events.Add("success " + id);

    private void Stabilized(bool value) => events.Add("stabilized " + value);

    /// <summary>
    /// Handlers are added only in the first quiz test; removing a handler that was never added has
    /// no effect on a C# event, so this is harmless elsewhere.
    /// </summary>
    public override void Dispose()
    {
        GameEventManager.OnMiniGameSuccess -= MiniGame;
        GameEventManager.OnVitalsStabilized -= Stabilized;
        base.Dispose();
    }

    /// <summary>
    /// Reads the saldo label from the manager's child named Saldo, so the tests check the shown
    /// text and not only the stored number.
    /// </summary>
    private static string Saldo(MoneyManager money) => money.transform.Find("Saldo").GetComponent<TMP_Text>().text;

    /// <summary>
    /// Every question carries the same rewards and penalties (consistency 5, coin 10, sugar 15,
    /// stamina 8), so the vitals below show which branch ran.
    /// </summary>
    private static QuizData Question(string text, int correct, params string[] options)
    {
        var quiz = ScriptableObject.CreateInstance<QuizData>();
        quiz.question = text;
        quiz.options.AddRange(options);
        quiz.correctIndex = correct;
        quiz.rewardConsistency = 5;
        quiz.rewardCoin = 10;
        quiz.sugarPenalty = 15;
        quiz.staminaPenalty = 8;
        quiz.feedbackMessage = "Catatan " + text;
        return quiz;
    }

    /// <summary>
    /// Builds the quiz UI with four option buttons; questions with three options must hide the
    /// fourth.
    /// </summary>
    private static QuizUIController QuizView(PlayerVitals vitals, bool withNextButton)
    {
        GameObject go = Node("Quiz", null, false);
        go.AddComponent<QuizManager>().vitals = vitals;
        var view = go.AddComponent<QuizUIController>();
        view.quizPanel = Node("QuizPanel", go.transform);
        view.questionText = Text("Question", view.quizPanel.transform);
        view.optionButtons = Enumerable.Range(1, 4).Select(i => Button("Option" + i, view.quizPanel.transform, "")).ToList();
        view.feedbackPanel = Node("Feedback", view.quizPanel.transform);
        view.feedbackText = Text("FeedbackText", view.feedbackPanel.transform);
        // The next button is optional; without it the quiz is expected to move on by itself after
        // a delay.
        if (withNextButton) view.nextButton = Button("Next", view.feedbackPanel.transform, "Lanjut");
        view.endSequencePanel = Node("End", view.quizPanel.transform);
        view.endSequenceText = Text("EndText", view.endSequencePanel.transform);
        view.closeQuizButton = Button("Close", view.endSequencePanel.transform, "Tutup");
        go.SetActive(true);
        return view;
    }

    /// <summary>
    /// Two questions: the right answer is index 1 for the first and index 0 for the second.
    /// </summary>
    private static QuizSequenceData Sequence()
    {
        var sequence = ScriptableObject.CreateInstance<QuizSequenceData>();
        sequence.questions.Add(Question("Apa itu insulin?", 1, "Gula", "Hormon", "Vitamin"));
        sequence.questions.Add(Question("Apa itu HbA1c?", 0, "Tes gula darah", "Obat", "Makanan"));
        return sequence;
    }

    /// <summary>
    /// Checks that an answer locks the question, that right and wrong answers change vitals and
    /// money, and that the sequence end raises success once.
    /// </summary>
    [Fact]
    public void W11_QuizSequenceScoresEachAnswerOnceAndEnds()
    {
        var vitals = Node("Player").AddComponent<PlayerVitals>();
        MoneyManager money = Money();
        GameObject quest = Node("Quest", null, false);
        quest.AddComponent<QuestTrigger>().maintainSugarTarget = 0.01f;
        quest.SetActive(true);
        QuizUIController view = QuizView(vitals, true);
        // Subscribed after the quest object exists, so the recorded events cover only what happens
        // from the quiz onwards.
        GameEventManager.OnMiniGameSuccess += MiniGame;
        GameEventManager.OnVitalsStabilized += Stabilized;
        Host.Step(0.02f);
        Assert.False(view.quizPanel.activeSelf);

        QuizManager.Instance.StartQuizSequence(Sequence());
        Assert.True(view.quizPanel.activeSelf);
        Assert.Equal("Apa itu insulin?", view.questionText.text);
        Assert.Equal("Hormon", view.optionButtons[1].GetComponentInChildren<TMP_Text>().text);
        Assert.False(view.optionButtons[3].gameObject.activeSelf);
        Assert.False(view.feedbackPanel.activeSelf);

        // The second click, on a wrong option, must be ignored: option 0 stays white and
        // consistency rises only once, to 5.
        Host.Click(view.optionButtons[1].gameObject);
        Host.Click(view.optionButtons[0].gameObject);
        Assert.Equal(view.correctColor, view.optionButtons[1].GetComponent<Image>().color);
        Assert.Equal(Color.white, view.optionButtons[0].GetComponent<Image>().color);
        Assert.True(view.feedbackPanel.activeSelf);
        Assert.StartsWith("✔ Benar!", view.feedbackText.text);
        Assert.Contains("+10 Poin", view.feedbackText.text);
        Assert.Equal(5, vitals.consistency);
        Assert.Equal(75000, money.GetSaldo());
        // The right answer raised the saldo from 25000 to 75000 and fired the stabilized event
        // once with true.
        Assert.Equal(new[] { "stabilized True" }, events);

        Host.Click(view.nextButton.gameObject);
        Assert.Equal("Apa itu HbA1c?", view.questionText.text);
        Assert.False(view.feedbackPanel.activeSelf);
        // A wrong answer colours the chosen button wrong and marks the right one, adds 15 blood
        // sugar and removes 8 stamina, from zero to -8, and pays nothing.
        Host.Click(view.optionButtons[2].gameObject);
        Assert.Equal(view.wrongColor, view.optionButtons[2].GetComponent<Image>().color);
        Assert.Equal(view.correctColor, view.optionButtons[0].GetComponent<Image>().color);
        Assert.StartsWith("✖ Salah", view.feedbackText.text);
        Assert.Equal(15, vitals.bloodSugar);
        Assert.Equal(-8, vitals.stamina);
        Assert.Equal(75000, money.GetSaldo());

        // Moving past the last question shows the end panel and raises TermMaster after the
        // stabilized event.
        Host.Click(view.nextButton.gameObject);
        Assert.True(view.endSequencePanel.activeSelf);
        Assert.Equal("Selamat! Kamu telah menyelesaikan semua kuis di sesi ini.", view.endSequenceText.text);
        Assert.Equal(new[] { "stabilized True", "success TermMaster" }, events);
        Host.Click(view.closeQuizButton.gameObject);
        Assert.False(view.quizPanel.activeSelf);
    }

    /// <summary>
    /// Checks the automatic advance: with neither a next button nor feedback text, the next
    /// question appears after a delay between 3.4 and 3.6 seconds.
    /// </summary>
    [Fact]
    public void W11_WithoutANextButtonOrFeedbackTextTheQuizMovesOnAfterThreeAndAHalfSeconds()
    {
        var vitals = Node("Player").AddComponent<PlayerVitals>();
        QuizUIController view = QuizView(vitals, false);
        // Feedback text is cleared on purpose, so answering must still work without it.
        view.feedbackText = null;
        Host.Step(0.02f);
        QuizManager.Instance.StartQuizSequence(Sequence());
        // Starting an empty sequence while one runs must not replace it; the first question is
        // still shown after the 3.4-second wait.
        QuizManager.Instance.StartQuizSequence(ScriptableObject.CreateInstance<QuizSequenceData>());
        // Option 0 is wrong for the first question, so blood sugar rises by the 15 penalty.
        Host.Click(view.optionButtons[0].gameObject);
        Assert.Equal(15, vitals.bloodSugar);
        Host.Run(3.4f);
        Assert.Equal("Apa itu insulin?", view.questionText.text);
        Host.Run(0.2f);
        Assert.Equal("Apa itu HbA1c?", view.questionText.text);
    }

    /// <summary>
    /// Checks the saldo label format, refusal of spending above the balance, and that the balance
    /// survives a host reset.
    /// </summary>
    [Fact]
    public void W12_SaldoLoadsChangesSavesAndRefusesOverspending()
    {
        MoneyManager money = Money();
        Host.Step(0.02f);
        Assert.Equal("Rp " + 25000.ToString("N0"), Saldo(money));

        money.AddMoney(10000);
        Assert.Equal("Rp " + 35000.ToString("N0"), Saldo(money));
        Assert.False(money.SpendMoney(50000));
        Assert.Equal(35000, money.GetSaldo());
        Assert.True(money.SpendMoney(5000));
        Assert.Equal("Rp " + 30000.ToString("N0"), Saldo(money));

        // After the reset a new manager loads 30000, which proves the last value was saved.
        Host.Reset();
        money = Money();
        Host.Step(0.02f);
        Assert.Equal(30000, money.GetSaldo());
    }

    /// <summary>
    /// The wallet starts at 100000: adding -500 is ignored, adding 500 gives 100500, and
    /// subtracting 600 gives 99900.
    /// </summary>
    [Fact]
    public void W12_TheWalletRefusesNegativesAndOverdraftsAndReportsChanges()
    {
        var wallet = Node("Wallet").AddComponent<PlayerEconomy>();
        var reported = new List<int>();
        wallet.OnCurrencyChanged += reported.Add;
        wallet.AddCurrency(-500);
        wallet.AddCurrency(500);
        Assert.False(wallet.DeductCurrency(-1));
        // 200000 is more than the 100500 held, so it is refused and no change is reported.
        Assert.False(wallet.DeductCurrency(200000));
        Assert.True(wallet.DeductCurrency(600));
        Assert.Equal(99900, wallet.GetCurrency());
        // Only the two successful changes are reported, as the new totals.
        Assert.Equal(new[] { 100500, 99900 }, reported);
    }

    /// <summary>
    /// Checks the notice overlay set-up, the fade in, hold and fade out, and that a new forced
    /// notice restarts the cycle.
    /// </summary>
    [Fact]
    public void W13_NoticesFadeInHoldFadeOutOnAnOverlayAndRestart()
    {
        Transform canvas = Node("Canvas").transform;
        GameObject go = Node("Notice", canvas, false);
        Node("Hud", canvas);
        var notices = go.AddComponent<NotificationManager>();
        var group = go.AddComponent<CanvasGroup>();
        Wire(notices, "canvasGroup", group);
        Wire(notices, "notificationText", Text("Message", go.transform));
        go.SetActive(true);
        // The manager must give its own object an overlay canvas sorted at 32767 with a raycaster,
        // and start fully transparent.
        Canvas overlay = go.GetComponent<Canvas>();
        Assert.Equal(RenderMode.ScreenSpaceOverlay, overlay.renderMode);
        Assert.True(overlay.overrideSorting);
        Assert.Equal(32767, overlay.sortingOrder);
        Assert.NotNull(go.GetComponent<GraphicRaycaster>());
        Assert.Equal(0f, group.alpha);

        notices.ShowNotification("Halo");
        // Showing a notice moves its object after the Hud sibling, so it is last under the canvas.
        Assert.Equal(go.transform, canvas.GetChild(1));
        // At 0.3 seconds the fade-in is part way; 2 seconds later the notice is fully shown.
        Host.Run(0.3f);
        Assert.InRange(group.alpha, 0.4f, 0.7f);
        Host.Run(2f);
        Assert.Equal(1f, group.alpha);
        // The forced notice replaces the text and drops alpha back near zero within one short
        // step.
        notices.ShowNotification("Baru", true);
        Host.Step(0.02f);
        Assert.Equal("Baru", go.transform.Find("Message").GetComponent<TMP_Text>().text);
        Assert.True(group.alpha < 0.1f);
        // After 3.6 more seconds the notice is fading out, and 0.4 seconds later it is gone.
        Host.Run(3.6f);
        Assert.InRange(group.alpha, 0.2f, 0.9f);
        Host.Run(0.4f);
        Assert.Equal(0f, group.alpha);
    }

    /// <summary>
    /// With no canvas group or text assigned, a notice only logs this warning.
    /// </summary>
    [Fact]
    public void W13_NoticesWithoutTheirUIOnlyWarn()
    {
        var notices = Node("Notice").AddComponent<NotificationManager>();
        notices.ShowNotification("Halo");
        Assert.Contains("Warning: [NotificationManager] UI Components not assigned!", Host.Logs);
    }

    /// <summary>
    /// Every food shares 45 g carbohydrate, 4 g protein and 1 g fat, so the card labels can be
    /// checked against fixed values.
    /// </summary>
    private static FoodData Food(string id, string name, float calories, float glycemicImpact = 0f)
    {
        var food = ScriptableObject.CreateInstance<FoodData>();
        food.foodId = id;
        food.foodName = name;
        food.calories = calories;
        food.carbohydrates = 45;
        food.protein = 4;
        food.fat = 1;
        food.glycemicImpact = glycemicImpact;
        return food;
    }

    /// <summary>
    /// The player is built inactive so name, calories and time are set before its start-up code
    /// runs.
    /// </summary>
    private static PlayerManager Player(float calories = 0f, float minutes = 0f)
    {
        var player = Node("Player", null, false).AddComponent<PlayerManager>();
        player.playerData.playerName = "Sari";
        player.playerData.totalCalories = calories;
        player.playerData.remainingTime = minutes;
        player.gameObject.SetActive(true);
        return player;
    }

    /// <summary>
    /// Builds the card template the list copies for each food; the Select label comes from the
    /// button helper's child named SelectLabel.
    /// </summary>
    private static FoodCardUI FoodCardTemplate()
    {
        GameObject card = Node("FoodCard", Prefabs());
        var ui = card.AddComponent<FoodCardUI>();
        ui.foodImage = card.AddComponent<Image>();
        ui.foodNameText = Text("Name", card.transform);
        ui.caloriesText = Text("Calories", card.transform);
        ui.carbText = Text("Carbs", card.transform);
        ui.proteinText = Text("Protein", card.transform);
        ui.fatText = Text("Fat", card.transform);
        ui.selectButton = Button("Select", card.transform, "Pilih");
        ui.buttonText = ui.selectButton.transform.Find("SelectLabel").GetComponent<TMP_Text>();
        ui.iconImage = Node("Icon", card.transform).AddComponent<Image>();
        ui.enabledSprite = new Sprite { name = "Whole" };
        ui.disabledSprite = new Sprite { name = "Quarter" };
        // A persistent listener is kept when the template is copied, so each card's button calls
        // its own OnToggleFood.
        UnityEventTools.AddPersistentListener(ui.selectButton.onClick, ui.OnToggleFood);
        return ui;
    }

    /// <summary>
    /// Builds and activates a list, steps once so its cards are created, and returns the parent
    /// holding them.
    /// </summary>
    private static Transform FoodList(FoodCardUI template, params FoodData[] foods)
    {
        GameObject go = Node("FoodList", null, false);
        var list = go.AddComponent<FoodListUI>();
        list.foodList = foods;
        list.foodCardPrefab = template;
        list.contentParent = Node("Content", go.transform).transform;
        go.SetActive(true);
        Host.Step(0.02f);
        return list.contentParent;
    }

    /// <summary>
    /// Checks card labels, that one click picks a food and the next cancels it, and that a rebuilt
    /// list shows saved picks without adding them twice.
    /// </summary>
    [Fact]
    public void W16_FoodCardsPickCancelAndKeepSavedPicksWhenRebuilt()
    {
        PlayerManager player = Player();
        FoodData rice = Food("nasi", "Nasi Merah", 200);
        FoodData soup = Food("sop", "Sop Sayur", 90);
        FoodCardUI template = FoodCardTemplate();
        Transform content = FoodList(template, rice, soup);
        Assert.Equal(2, content.childCount);
        Transform card = content.GetChild(0);
        Assert.Equal("Nasi Merah", Label(card, "Name"));
        Assert.Equal("200 kcal", Label(card, "Calories"));
        Assert.Equal("🍞 45 g", Label(card, "Carbs"));
        Assert.Equal("💪 4 g", Label(card, "Protein"));
        Assert.Equal("🧈 1 g", Label(card, "Fat"));
        Assert.Equal("Pilih", Label(card.Find("Select"), "SelectLabel"));

        // Picking changes the label to Batal, marks the food as saved and adds it to the player's
        // chosen foods.
        Host.Click(card.Find("Select").gameObject);
        Assert.Equal("Batal", Label(card.Find("Select"), "SelectLabel"));
        Assert.Equal("Whole", card.Find("Icon").GetComponent<Image>().sprite.name);
        Assert.True(FoodPrefHelper.IsSelected("nasi"));
        Assert.Equal(new[] { rice }, player.playerData.chosenFoods);

        // The list is destroyed and rebuilt; the first card must come back already picked and the
        // second not.
        Object.Destroy(content.parent.gameObject);
        content = FoodList(template, rice, soup);
        card = content.GetChild(0);
        Assert.Equal("Batal", Label(card.Find("Select"), "SelectLabel"));
        Assert.Equal("Pilih", Label(content.GetChild(1).Find("Select"), "SelectLabel"));
        // The rebuild must not add rice to the chosen foods a second time.
        Assert.Equal(new[] { rice }, player.playerData.chosenFoods);

        // Clicking again cancels: the label returns to Pilih, the saved pick is cleared and chosen
        // foods is empty.
        Host.Click(card.Find("Select").gameObject);
        Assert.Equal("Pilih", Label(card.Find("Select"), "SelectLabel"));
        Assert.Equal("Quarter", card.Find("Icon").GetComponent<Image>().sprite.name);
        Assert.False(FoodPrefHelper.IsSelected("nasi"));
        Assert.Empty(player.playerData.chosenFoods);
    }

    /// <summary>
    /// Checks the activity card texts, that starting an activity applies its cost and records it,
    /// and the error logged when no player exists.
    /// </summary>
    [Fact]
    public void W17_ActivityCardsApplyTheirCostAndRecordIt()
    {
        PlayerManager player = Player(500f, 480f);
        // Each tuple sets id, name, calorie burn and time cost in that order through one
        // deconstructing assignment.
        var activities = new[] { ("lari", "Lari pagi", 150f, 30f), ("baca", "Membaca", 20f, 60f) }.Select(a =>
        {
            var data = ScriptableObject.CreateInstance<StudentActivityData>();
            (data.activityId, data.activityName, data.calorieBurn, data.timeCost) = a;
            data.description = "Tentang " + a.Item2;
            return data;
        }).ToArray();
        GameObject template = Node("ActivityCard", Prefabs());
        var cardUI = template.AddComponent<StudentActivityCardUI>();
        cardUI.activityNameText = Text("Name", template.transform);
        cardUI.effectText = Text("Effect", template.transform);
        cardUI.descriptionText = Text("Description", template.transform);
        cardUI.startButton = Button("Start", template.transform, "Mulai");
        // Persistent wiring keeps the click handler on every copied card.
        UnityEventTools.AddPersistentListener(cardUI.startButton.onClick, cardUI.OnStartActivity);
        GameObject go = Node("Activities", null, false);
        var list = go.AddComponent<StudentActivityListUI>();
        list.activities = activities;
        list.activityPrefab = cardUI;
        list.contentParent = go.transform;
        go.SetActive(true);
        Host.Step(0.02f);

        Transform card = go.transform.GetChild(0);
        Assert.Equal("Lari pagi", Label(card, "Name"));
        Assert.Equal("-150 kcal | -30 menit", Label(card, "Effect"));
        Assert.Equal("Tentang Lari pagi", Label(card, "Description"));
        // Lari pagi burns 150 of 500 calories, leaving 350, and uses 30 of 480 minutes, leaving
        // 450; the record stores the id and a time stamp in hh:mm:ss form.
        Host.Click(card.Find("Start").gameObject);
        Assert.Equal(350f, player.playerData.totalCalories);
        Assert.Equal(450f, player.playerData.remainingTime);
        ActivityHistory record = player.playerData.activityHistory.Single();
        Assert.Equal("lari", record.activityId);
        Assert.Matches(@"^\d\d:\d\d:\d\d$", record.timeStamp);

        // After the player is destroyed and a step has passed, starting the second activity logs
        // the missing-player error.
        Object.Destroy(player.gameObject);
        Host.Step(0.02f);
        Host.Click(go.transform.GetChild(1).Find("Start").gameObject);
        Assert.Contains("Error: PlayerManager belum ada di scene!", Host.Logs);
    }

    /// <summary>
    /// Checks counting of unhealthy picks, the end of chances, the calorie total and both verdicts
    /// of the evaluation summary.
    /// </summary>
    [Fact]
    public void W18_MissionCountsCaloriesAndMistakesAndTheSummaryGivesTheVerdict()
    {
        PlayerManager player = Player(0f, 300f);
        GameObject go = Node("Mission");
        var mission = go.AddComponent<MissionManager>();
        var evaluation = go.AddComponent<EvaluationManager>();
        FoodData uduk = Food("uduk", "Nasi Uduk", 700, 80), sayur = Food("sayur", "Sayur Bening", 150, 20);
        FoodData soda = Food("soda", "Soda", 200, 90), buah = Food("buah", "Apel", 50, 30);

        // Two of the first three picks log the unhealthy warning; chances run out only with the
        // fourth pick, a second soda.
        mission.ChooseFood(uduk);
        mission.ChooseFood(sayur);
        mission.ChooseFood(soda);
        Assert.Equal(2, Host.Logs.Count(l => l == "Log: Pilihan kurang sehat!"));
        Assert.DoesNotContain("Log: Kesempatan habis!", Host.Logs);
        mission.ChooseFood(soda);
        Assert.Contains("Log: Kesempatan habis!", Host.Logs);
        mission.ChooseFood(uduk);
        mission.ChooseFood(buah);
        // Every pick still adds calories: 700 + 150 + 200 + 200 + 700 + 50 = 2000, and the mission
        // counts as a success at this total.
        Assert.Equal(2000f, player.playerData.totalCalories);
        Assert.True(mission.IsMissionSuccess());
        string summary = evaluation.GetEvaluationSummary();
        Assert.Contains("Nama: Sari", summary);
        Assert.Contains("Total Kalori: 2000", summary);
        Assert.Contains("Sisa Waktu: 300 menit", summary);
        // The summary must contain these four lines back to back, although soda and uduk were each
        // picked twice.
        Assert.Contains("- Nasi Uduk (700 kal)\n- Sayur Bening (150 kal)\n- Soda (200 kal)\n- Apel (50 kal)".Replace("\n", System.Environment.NewLine), summary);
        Assert.EndsWith("✅ Pola makan cukup sehat" + System.Environment.NewLine, summary);

        // Two more picks add 250 calories, to 2250; the mission now fails and the summary ends
        // with the risk verdict.
        mission.ChooseFood(soda);
        mission.ChooseFood(buah);
        Assert.False(mission.IsMissionSuccess());
        Assert.EndsWith("⚠ Risiko metabolik meningkat" + System.Environment.NewLine, evaluation.GetEvaluationSummary());
    }
}
