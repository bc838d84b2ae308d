/*
 * Drives the GI sorting, DM sorting, definition matching and step-ordering controllers through the
 * host's drags, clicks and time steps, then checks the resulting hierarchy, texts, saldo and
 * events. Each test builds its board inactive, assigns every prefab and UI reference, and only
 * then activates it, so the controller starts up with its references in place. A successes list
 * filled from the static mini-game success event and a completion counter fed by each controller's
 * OnGameComplete are shared by all four tests. Items are found by their data rather than by
 * position, because drags move them between containers.
 */
using System.Collections.Generic;
using System.Linq;
using Telrotor.Events;
using Telrotor.MiniGames.DefinitionMatching;
using Telrotor.MiniGames.DMClassification;
using Telrotor.MiniGames.GIClassification;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Jobs W6–W9: the GI and DM sorting games, definition matching and the ordering game, played with
/// the host's drags and clicks.
/// </summary>
public class MiniGameTests : EngineTest
{
    /// <summary>
    /// Ids received from the static mini-game success event, in arrival order, for the current test
    /// instance only.
    /// </summary>
    private readonly List<string> successes = new List<string>();
    /// <summary>
    /// Counts OnGameComplete invocations, so each test can prove that repeated submits or clicks
    /// complete the game only once.
    /// </summary>
    private int completions;

    private void Success(string id) => successes.Add(id);

    /// <summary>
    /// The event is static, so this instance's handler stays registered until Dispose removes it.
    /// </summary>
    public MiniGameTests() => GameEventManager.OnMiniGameSuccess += Success;

    public override void Dispose()
    {
        // Without this removal, a finished test object would keep collecting ids raised by later
        // tests and stay reachable through the static event.
        GameEventManager.OnMiniGameSuccess -= Success;
        base.Dispose();
    }

    [Fact]
    public void W6_GISortingReturnsWrongItemsWithFeedbackAndPaysLessPerFirstMistake()
    {
        MoneyManager money = Money();
        TMP_Text notice = Notices();
        // The board is created inactive so that all fields below are assigned before the
        // controller's start-up code runs on activation.
        GameObject board = Node("Board", null, false);
        var game = board.AddComponent<GIMiniGameController>();
        game.allGameItems = new List<GIMiniGameItemData>
        {
            GI("Apel", GICategory.LowGI), GI("Roti Putih", GICategory.HighGI), GI("Oat", GICategory.LowGI)
        };
        // The template sits under the prefabs root and is what the controller copies into the
        // deck, one copy per item in allGameItems.
        GameObject template = Node("FoodItem", Prefabs());
        template.AddComponent<Image>();
        template.AddComponent<DraggableFoodItem>().nameText = Text("Name", template.transform);
        game.draggableItemPrefab = template;
        game.draggableItemContainer = Node("Deck", board.transform).transform;
        GameObject low = Node("LowZone", board.transform);
        low.AddComponent<UIDropZone>().zoneCategory = GICategory.LowGI;
        GameObject high = Node("HighZone", board.transform);
        high.AddComponent<UIDropZone>().zoneCategory = GICategory.HighGI;
        game.submitButton = Button("Submit", board.transform, "Periksa");
        game.feedbackPopup = Node("Feedback", board.transform, false);
        game.feedbackItemNameText = Text("FeedbackName", game.feedbackPopup.transform);
        game.feedbackNoteText = Text("FeedbackNote", game.feedbackPopup.transform);
        // Unlike the plain buttons, this one is wired to the controller's handler, so clicking it
        // advances the feedback sequence.
        game.feedbackNextButton = Wired("FeedbackNext", game.feedbackPopup.transform, game.OnFeedbackNextClicked);
        game.OnGameComplete.AddListener(() => completions++);
        board.SetActive(true);
        // One short step after activation lets the controller fill the deck; the next assertion
        // expects all three items there.
        Host.Step(0.02f);
        Transform deck = game.draggableItemContainer;
        // Searches from the board rather than the deck, because dragged items move into the zones
        // and returned ones come back to the deck.
        GameObject Food(string name) => deck.parent.GetComponentsInChildren<DraggableFoodItem>().First(f => f.ItemData.itemName == name).gameObject;
        Assert.Equal(3, deck.childCount);

        // Only one of three items is placed, so the submit must be refused with the incomplete
        // notice and must leave Apel in its zone.
        Host.Drag(Food("Apel"), low);
        Host.Click(game.submitButton.gameObject);
        Assert.Equal("Belum semuanya dikerjakan!", notice.text);
        Assert.Equal(low.transform, Food("Apel").transform.parent);

        // Both drops are wrong: Roti Putih is HighGI and Oat is LowGI, so the check reports 2
        // wrong answers and sends just these two back to the deck.
        Host.Drag(Food("Roti Putih"), low);
        Host.Drag(Food("Oat"), high);
        Host.Click(game.submitButton.gameObject);
        Assert.Equal("Ada 2 jawaban yang salah!", notice.text);
        Assert.Equal(deck, Food("Roti Putih").transform.parent);
        Assert.Equal(deck, Food("Oat").transform.parent);
        Assert.Equal(low.transform, Food("Apel").transform.parent);
        Assert.True(game.feedbackPopup.activeSelf);
        // The order in which wrong items are shown is not fixed, so the expected category text is
        // picked from whichever item appears first.
        string first = game.feedbackItemNameText.text;
        Assert.Contains("indeks glikemik " + (first == "Oat" ? "Rendah" : "Tinggi"), game.feedbackNoteText.text);
        // With two wrong items the first click moves to the second item and keeps the popup open;
        // the second click closes it.
        Host.Click(game.feedbackNextButton.gameObject);
        Assert.NotEqual(first, game.feedbackItemNameText.text);
        Assert.True(game.feedbackPopup.activeSelf);
        Host.Click(game.feedbackNextButton.gameObject);
        Assert.False(game.feedbackPopup.activeSelf);

        // Fixes the board for the final submit: Roti Putih to the high zone, Oat first to empty
        // space and then to the low zone.
        Host.Drag(Food("Roti Putih"), high);
        // A drop on a point with no zone must leave the item back in the deck.
        Host.Drag(Food("Oat"), new Vector2(40f, 0f));
        Assert.Equal(deck, Food("Oat").transform.parent);
        Host.Drag(Food("Oat"), low);
        Host.Click(game.submitButton.gameObject);
        // The saldo starts at 25000, so the reward is 80000 here; the notice reports the 2
        // mistakes from the first check even though this check is fully correct.
        Assert.Equal(25000 + 80000, money.GetSaldo());
        Assert.Equal($"Selesai! Mendapatkan Rp {80000:N0} (Penalti 2 kesalahan)", notice.text);
        // A second submit after success must neither pay again nor raise OnGameComplete a second
        // time.
        Host.Click(game.submitButton.gameObject);
        Assert.Equal(25000 + 80000, money.GetSaldo());
        Assert.Equal(1, completions);
        // The GI game reports this id on the success event, exactly once.
        Assert.Equal(new[] { "MoleculeMapper" }, successes);
    }

    /// <summary>
    /// Builds item data in memory; the educational note is derived from the name so that each note
    /// differs per item.
    /// </summary>
    private static GIMiniGameItemData GI(string name, GICategory category)
    {
        var data = ScriptableObject.CreateInstance<GIMiniGameItemData>();
        data.itemName = name;
        data.correctCategory = category;
        data.educationalNote = "Tentang " + name;
        return data;
    }

    private static DMMiniGameItemData DM(string name, DMCategory category)
    {
        var data = ScriptableObject.CreateInstance<DMMiniGameItemData>();
        data.itemName = name;
        data.correctCategory = category;
        data.educationalNote = "Tentang " + name;
        return data;
    }

    /// <summary>
    /// Checks that an incomplete board is refused, that the DM result is scored and paid once, and
    /// that the review then steps through every item before completion.
    /// </summary>
    [Fact]
    public void W7_DMSortingScoresOnceThenReviewsEveryItem()
    {
        MoneyManager money = Money();
        TMP_Text notice = Notices();
        GameObject board = Node("Board", null, false);
        var game = board.AddComponent<DMMiniGameController>();
        game.allGameItems = new List<DMMiniGameItemData>
        {
            DM("Sering haus", DMCategory.Gejala), DM("Obesitas", DMCategory.FaktorRisiko), DM("Mudah lapar", DMCategory.Gejala)
        };
        GameObject template = Node("Statement", Prefabs());
        template.AddComponent<Image>();
        template.AddComponent<DraggableDMItem>().nameText = Text("Name", template.transform);
        game.draggableItemPrefab = template;
        game.draggableItemContainer = Node("Deck", board.transform).transform;
        GameObject symptoms = Node("GejalaZone", board.transform);
        symptoms.AddComponent<UIDMDropZone>().zoneCategory = DMCategory.Gejala;
        GameObject risks = Node("RisikoZone", board.transform);
        risks.AddComponent<UIDMDropZone>().zoneCategory = DMCategory.FaktorRisiko;
        game.submitButton = Button("Submit", board.transform, "Periksa");
        game.resultPanel = Node("Result", board.transform);
        game.correctAnswersText = Text("Correct", game.resultPanel.transform);
        game.rewardText = Text("Reward", game.resultPanel.transform);
        game.reviewButton = Button("Review", game.resultPanel.transform, "Lihat Jawaban");
        game.reviewPopup = Node("ReviewPopup", board.transform);
        game.reviewItemNameText = Text("ReviewName", game.reviewPopup.transform);
        game.reviewStatusText = Text("ReviewStatus", game.reviewPopup.transform);
        game.reviewAnswerText = Text("ReviewAnswer", game.reviewPopup.transform);
        game.reviewNoteText = Text("ReviewNote", game.reviewPopup.transform);
        game.reviewCounterText = Text("ReviewCounter", game.reviewPopup.transform);
        game.reviewNextButton = Button("ReviewNext", game.reviewPopup.transform, "Lanjut");
        game.OnGameComplete.AddListener(() => completions++);
        board.SetActive(true);
        Host.Step(0.02f);
        Assert.False(game.resultPanel.activeSelf);
        Assert.False(game.reviewPopup.activeSelf);
        // Searches the whole board, because statements leave the deck when dropped on a zone.
        GameObject Statement(string name) => board.GetComponentsInChildren<DraggableDMItem>().First(f => f.ItemData.itemName == name).gameObject;

        // Obesitas is a risk factor dropped on the symptom zone, so it stays a wrong answer in the
        // final score.
        Host.Drag(Statement("Sering haus"), symptoms);
        Host.Drag(Statement("Obesitas"), symptoms);
        Host.Click(game.submitButton.gameObject);
        Assert.Equal("Belum semuanya dikerjakan!", notice.text);
        Assert.False(game.resultPanel.activeSelf);

        // All three are now placed; the second click must not score or pay again, so the saldo
        // rises only once, by 20000 for 2 of 3 correct, to 45000.
        Host.Drag(Statement("Mudah lapar"), symptoms);
        Host.Click(game.submitButton.gameObject);
        Host.Click(game.submitButton.gameObject);
        Assert.Equal("Jawaban Benar: 2 / 3", game.correctAnswersText.text);
        Assert.Equal($"Koin: +{20000:N0}", game.rewardText.text);
        Assert.Equal(45000, money.GetSaldo());

        // Opening the review hides the result panel; the loop then checks one item per Next click
        // with a counter running from 1 / 3 to 3 / 3.
        Host.Click(game.reviewButton.gameObject);
        Assert.False(game.resultPanel.activeSelf);
        var seen = new List<string>();
        // Review order is not fixed, so names are collected and compared sorted after the loop.
        for (int i = 1; i <= 3; i++)
        {
            Assert.True(game.reviewPopup.activeSelf);
            Assert.Equal($"{i} / 3", game.reviewCounterText.text);
            string name = game.reviewItemNameText.text;
            seen.Add(name);
            if (name == "Obesitas")
            {
                Assert.Equal("❌ Salah", game.reviewStatusText.text);
                Assert.Equal("Jawaban Anda: Gejala\nJawaban Benar: Faktor Risiko", game.reviewAnswerText.text);
            }
            else
            {
                Assert.Equal("✅ Benar!", game.reviewStatusText.text);
                Assert.Equal("Kategori: Gejala", game.reviewAnswerText.text);
            }
            // Completion must wait until the review is finished, so the counter stays 0 on every
            // page, including the last before its Next click.
            Assert.Equal(0, completions);
            Host.Click(game.reviewNextButton.gameObject);
        }
        // Every item is shown once, and after the last Next the popup closes, completion fires
        // once and DMClassification is reported.
        Assert.Equal(new[] { "Mudah lapar", "Obesitas", "Sering haus" }, seen.OrderBy(n => n));
        Assert.False(game.reviewPopup.activeSelf);
        Assert.Equal(1, completions);
        Assert.Equal(new[] { "DMClassification" }, successes);
    }

    /// <summary>
    /// Creates a term–definition pair whose id groups them; the tuple assignment sets all three
    /// fields in one statement.
    /// </summary>
    private static MatchItemData Pair(string id, string term, string definition)
    {
        var pair = ScriptableObject.CreateInstance<MatchItemData>();
        (pair.id, pair.term, pair.definition) = (id, term, definition);
        return pair;
    }

    /// <summary>
    /// Checks that a wrong match leaves no line and shakes the term, that a right match draws one
    /// green line, and that payment comes once all pairs match.
    /// </summary>
    [Fact]
    public void W8_MatchingKeepsGreenLinesForRightPairsOnlyAndPaysWhenAllMatch()
    {
        MoneyManager money = Money();
        TMP_Text notice = Notices();
        GameObject board = Node("Board", null, false);
        var game = board.AddComponent<MatchingGameController>();
        game.matchingPairs = new List<MatchItemData>
        {
            Pair("insulin", "Insulin", "Hormon pembuka sel"), Pair("glukosa", "Glukosa", "Gula sumber energi")
        };
        // The containers sit 400 units apart on the x axis, which the line-length assertion below
        // relies on.
        game.termContainerLeft = Node("Terms", board.transform).transform;
        game.termContainerLeft.localPosition = new Vector3(-200f, 0f, 0f);
        game.definitionContainerRight = Node("Definitions", board.transform).transform;
        game.definitionContainerRight.localPosition = new Vector3(200f, 0f, 0f);
        // Lines are drawn under this container; only active children count as drawn lines.
        game.lineDrawingContainer = Node("Lines", board.transform).AddComponent<RectTransform>();
        Transform prefabs = Prefabs();
        GameObject term = Node("Term", prefabs);
        var termUI = term.AddComponent<UITermNode>();
        termUI.itemText = Text("Text", term.transform);
        termUI.connectionAnchor = Node("Anchor", term.transform).AddComponent<RectTransform>();
        GameObject definition = Node("Definition", prefabs);
        var definitionUI = definition.AddComponent<UIDefinitionNode>();
        definitionUI.itemText = Text("Text", definition.transform);
        definitionUI.connectionAnchor = Node("Anchor", definition.transform).AddComponent<RectTransform>();
        GameObject line = Node("Line", prefabs);
        line.AddComponent<UILineConnection>();
        (game.termNodePrefab, game.definitionNodePrefab, game.lineConnectionPrefab) = (term, definition, line);
        game.OnGameComplete.AddListener(() => completions++);
        board.SetActive(true);
        Host.Step(0.02f);
        // Finds a node by its text, since the controller may place terms and definitions in any
        // order.
        GameObject At(Transform container, string text) =>
            container.Cast<Transform>().First(t => t.Find("Text").GetComponent<TMP_Text>().text == text).gameObject;
        Transform[] Lines() => game.lineDrawingContainer.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
        GameObject insulin = At(game.termContainerLeft, "Insulin");

        // Insulin dropped on the glucose definition is wrong: no line appears, and the rotation
        // checks show the term tilted at 0.05 s and level again after another 0.4 s.
        Host.Drag(insulin, At(game.definitionContainerRight, "Gula sumber energi"));
        Assert.Empty(Lines());
        Host.Step(0.05f);
        Assert.NotEqual(0f, insulin.transform.localEulerAngles.z);
        Host.Run(0.4f);
        Assert.Equal(0f, insulin.transform.localEulerAngles.z);
        // A drop on empty space also draws no line.
        Host.Drag(insulin, new Vector2(120f, 0f));
        Assert.Empty(Lines());

        // Dropping on the definition's child text object must still count as dropping on that
        // definition.
        Host.Drag(insulin, At(game.definitionContainerRight, "Hormon pembuka sel").transform.Find("Text").gameObject);
        Transform drawn = Lines().Single();
        Assert.Equal(Color.green, drawn.GetComponent<Image>().color);
        // Width 400 equals the distance from the term anchor at x = -200 to the definition anchor
        // at x = 200.
        Assert.Equal(400f, drawn.GetComponent<RectTransform>().sizeDelta.x, 3);
        // A definition already matched must refuse a second term: the line count stays at one and
        // no money is paid.
        Host.Drag(At(game.termContainerLeft, "Glukosa"), At(game.definitionContainerRight, "Hormon pembuka sel"));
        Assert.Single(Lines());
        Assert.Equal(25000, money.GetSaldo());

        // The last right pair brings the saldo from 25000 to 125000, raises completion once and
        // reports MythSlyer.
        Host.Drag(At(game.termContainerLeft, "Glukosa"), At(game.definitionContainerRight, "Gula sumber energi"));
        Assert.Equal(2, Lines().Length);
        Assert.Equal(125000, money.GetSaldo());
        Assert.Equal("Matching Game Selesai! Mendapatkan Rp 100.000", notice.text);
        Assert.Equal(1, completions);
        Assert.Equal(new[] { "MythSlyer" }, successes);
    }

    private static ProcessStepData Step(string name)
    {
        var step = ScriptableObject.CreateInstance<ProcessStepData>();
        step.stepName = name;
        step.description = "Langkah " + name;
        return step;
    }

    /// <summary>
    /// Checks that cards cannot be placed before the intro ends, that a card dropped on a full slot
    /// swaps the old card back to the pool, and the review and single payment.
    /// </summary>
    [Fact]
    public void W9_OrderingUnlocksAfterTheIntroFillsSlotsReviewsAndPaysOnce()
    {
        MoneyManager money = Money();
        TMP_Text notice = Notices();
        // The board sits under a canvas so that the review popup, created when a wrong order is
        // submitted, can be found on that canvas.
        Transform canvas = Node("Canvas").transform;
        GameObject board = Node("Ordering", canvas, false);
        var game = board.AddComponent<OrderingGameController>();
        game.processSteps = new List<ProcessStepData> { Step("Makan"), Step("Glukosa naik"), Step("Insulin keluar") };
        game.cardPoolContainer = Node("Pool", board.transform).transform;
        game.slotContainer = Node("Slots", board.transform).transform;
        game.dragContainer = Node("Dragging", board.transform).transform;
        Transform prefabs = Prefabs();
        GameObject card = Node("Card", prefabs);
        card.AddComponent<Image>();
        var cardUI = card.AddComponent<OrderingCardUI>();
        cardUI.titleText = Text("Title", card.transform);
        cardUI.canvasGroup = card.AddComponent<CanvasGroup>();
        GameObject slot = Node("Slot", prefabs);
        var slotUI = slot.AddComponent<OrderingSlotUI>();
        slotUI.cardContainer = Node("Holder", slot.transform).transform;
        slotUI.nextStepArrow = Node("Arrow", slot.transform);
        slotUI.orderNumberText = Text("Number", slot.transform);
        GameObject review = Node("Review", prefabs);
        var reviewUI = review.AddComponent<OrderingReviewPopup>();
        reviewUI.reviewContainer = Node("Rows", review.transform).transform;
        reviewUI.closeButton = Button("Close", review.transform, "Tutup");
        GameObject row = Node("Row", prefabs);
        var rowUI = row.AddComponent<OrderingReviewItem>();
        rowUI.stepNameText = Text("Name", row.transform);
        rowUI.descriptionText = Text("Description", row.transform);
        rowUI.statusIcon = Node("Status", row.transform).AddComponent<Image>();
        rowUI.correctSprite = new Sprite { name = "Check" };
        rowUI.incorrectSprite = new Sprite { name = "Cross" };
        reviewUI.reviewItemPrefab = row;
        (game.cardPrefab, game.slotPrefab, game.reviewPopupPrefab) = (card, slot, review);
        // The submit button is outside the board and wired straight to SubmitOrder.
        Button submit = Wired("Submit", canvas, game.SubmitOrder);
        game.OnGameComplete.AddListener(() => completions++);
        board.SetActive(true);
        Host.Step(0.02f);
        // Cards are looked up by step name because they move between the pool, slot holders and
        // the drag container.
        GameObject Card(string name) => board.GetComponentsInChildren<OrderingCardUI>().First(c => c.GetData().stepName == name).gameObject;
        GameObject Slot(int i) => game.slotContainer.GetChild(i).gameObject;

        // All three cards start in the pool, and Drag returns false while the intro is still
        // running.
        Assert.Equal(3, game.cardPoolContainer.childCount);
        Assert.False(Host.Drag(Card("Makan"), Slot(0)));
        // Slots are numbered from 1; the arrow after a slot is shown on the middle slot and hidden
        // on the last one.
        Assert.Equal(new[] { "1", "2", "3" }, game.slotContainer.Cast<Transform>().Select(t => Label(t, "Number")));
        Assert.True(Slot(1).transform.Find("Arrow").gameObject.activeSelf);
        Assert.False(Slot(2).transform.Find("Arrow").gameObject.activeSelf);
        // After 3 seconds the intro is over, and the card's scale is back to one.
        Host.Run(3f);
        Assert.Equal(Vector3.one, Card("Makan").transform.localScale);

        // Once unlocked, a dropped card is placed under the slot's Holder.
        Assert.True(Host.Drag(Card("Makan"), Slot(0)));
        Assert.Equal(Slot(0).transform.Find("Holder"), Card("Makan").transform.parent);
        // Dropping a second card on the filled slot sends Makan back to the pool, leaving only one
        // slot filled, so submit is refused.
        Host.Drag(Card("Glukosa naik"), Slot(0));
        Assert.Equal(game.cardPoolContainer, Card("Makan").transform.parent);
        Host.Click(submit.gameObject);
        Assert.Equal("Harap isi semua urutan terlebih dahulu!", notice.text);

        // The slots now hold Glukosa naik, Makan and Insulin keluar; only the third is in place,
        // which gives the Cross, Cross, Check pattern below.
        Host.Drag(Card("Makan"), Slot(1));
        Host.Drag(Card("Insulin keluar"), Slot(2));
        Host.Click(submit.gameObject);
        Assert.Equal("Urutan masih salah, perhatikan ulasan berikut!", notice.text);
        // Rows list the steps in the correct order, numbered, whatever the player placed, and a
        // wrong row's icon is tinted red.
        OrderingReviewPopup popup = canvas.GetComponentsInChildren<OrderingReviewPopup>().Single();
        Transform[] rows = popup.reviewContainer.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "1. Makan", "2. Glukosa naik", "3. Insulin keluar" }, rows.Select(r => Label(r, "Name")));
        Assert.Equal(new[] { "Cross", "Cross", "Check" }, rows.Select(r => r.Find("Status").GetComponent<Image>().sprite.name));
        Assert.Equal(Color.red, rows[0].Find("Status").GetComponent<Image>().color);
        Host.Click(popup.closeButton.gameObject);
        Assert.False(popup.gameObject.activeSelf);

        // Makan moves to slot 0 and Glukosa naik to slot 1, which makes the order right; the extra
        // submit must not pay again.
        Host.Drag(Card("Makan"), Slot(0));
        Host.Drag(Card("Glukosa naik"), Slot(1));
        Host.Click(submit.gameObject);
        Host.Click(submit.gameObject);
        Assert.Equal(125000, money.GetSaldo());
        Assert.Equal("Permainan Urutan Selesai! Mendapatkan Rp 100.000", notice.text);
        Assert.Equal(1, completions);
    }
}

/// <summary>
/// Extension helpers that collect components by an explicit recursive walk of the transform tree.
/// </summary>
internal static class SearchExtensions
{
    /// <summary>
    /// Forwards to the GameObject overload for the transform's own object.
    /// </summary>
    public static T[] GetComponentsInChildren<T>(this Transform root) => root.gameObject.GetComponentsInChildren<T>();

    /// <summary>
    /// Every T at or below the object, active or not, in hierarchy order.
    /// </summary>
    public static T[] GetComponentsInChildren<T>(this GameObject root)
    {
        // Pre-order depth-first walk: an object is added before its children, and children in
        // sibling order, so results follow the hierarchy top to bottom.
        var found = new List<T>();
        void Walk(Transform t)
        {
            // The walk never checks active state, so components on inactive objects are collected
            // as well; only the first T on each object is taken.
            T own = t.gameObject.GetComponent<T>();
            if (own != null) found.Add(own);
            foreach (Transform child in t) Walk(child);
        }
        Walk(root.transform);
        return found.ToArray();
    }
}
