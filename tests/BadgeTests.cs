/*
 * Tests for badge progress, the badge grid, unlock popups and the badge tooltip, run in a host
 * that steps frames and delivers clicks. Each test builds its scene by hand: Node, Text and Button
 * make objects, and Wire sets private serialized fields by name. Badges are fed either through
 * tester buttons whose clicks reach BadgeTester, or through GameEventManager triggers and direct
 * AddProgress calls. Every unlock is recorded in order in the unlocked list through the static
 * BadgeManager.OnBadgeUnlocked event, which Manager subscribes to and Dispose unsubscribes from.
 * Host.Step and Host.Run let frame-driven work such as rebuilds, destroys and timers happen before
 * the asserts check it.
 */
using System.Collections.Generic;
using System.Linq;
using Telrotor.Badges;
using Telrotor.Badges.Testing;
using Telrotor.Badges.UI;
using Telrotor.Events;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Jobs W1–W4: badge progress, the badge grid, unlock popups and the tooltip.
/// </summary>
public class BadgeTests : EngineTest
{
    /// <summary>
    /// IDs of unlocked badges in unlock order; the asserts compare it as a whole sequence, so a
    /// second unlock of the same badge would show up as a duplicate.
    /// </summary>
    private readonly List<string> unlocked = new List<string>();

    private void Unlocked(BadgeDefinition badge) => unlocked.Add(badge.ID);

    /// <summary>
    /// The texts are built from the id ("Badge walk", "About walk", "Meaning of walk") so the UI
    /// tests can find cards and check shown text by id alone.
    /// </summary>
    private static BadgeDefinition Badge(string id, TriggerType trigger, string filter, float target, BadgeTier tier = BadgeTier.Beginner)
    {
        var badge = ScriptableObject.CreateInstance<BadgeDefinition>();
        badge.ID = id;
        badge.BadgeName = "Badge " + id;
        badge.Description = "About " + id;
        badge.EducationalMeaning = "Meaning of " + id;
        badge.TriggerType = trigger;
        badge.ContextFilter = filter;
        badge.TargetValue = target;
        badge.Tier = tier;
        return badge;
    }

    private BadgeManager Manager(params BadgeDefinition[] badges)
    {
        // The object starts inactive so AllBadges is filled before the component wakes up and sets
        // itself up from that list on SetActive(true).
        GameObject go = Node("BadgeManager", null, false);
        var manager = go.AddComponent<BadgeManager>();
        manager.AllBadges.AddRange(badges);
        go.SetActive(true);
        // The handler goes on a static event, so it outlives this test instance until Dispose
        // removes it.
        BadgeManager.OnBadgeUnlocked += Unlocked;
        return manager;
    }

    /// <summary>
    /// Reads through the static Instance, so it only works after Manager has run in the same test.
    /// </summary>
    private float Progress(string id) => BadgeManager.Instance.GetBadgeData(id).ProgressValue;

    private static Button TesterButton(Transform parent, string name, UnityEngine.Events.UnityAction call)
    {
        Button button = Button(name, parent);
        // A persistent listener, as the inspector would add, so a Host.Click runs it through
        // Button.OnPointerClick and the event's persistent list.
        UnityEventTools.AddPersistentListener(button.onClick, call);
        return button;
    }

    public override void Dispose()
    {
        // Without this the static event would keep this instance's handler, and unlocks in later
        // tests would still land in this list.
        BadgeManager.OnBadgeUnlocked -= Unlocked;
        base.Dispose();
    }

    [Fact]
    public void W1_TesterButtonsAdvanceMatchingBadgesAndUnlockEachOnce()
    {
        Manager(
            Badge("molecule", TriggerType.MiniGameSuccess, "MoleculeMapper", 1),
            Badge("anyGame", TriggerType.MiniGameSuccess, "", 2),
            Badge("steps", TriggerType.ActivityMetrics, "", 3),
            Badge("plate", TriggerType.FoodChoice, "BalancedMeal", 2),
            Badge("water", TriggerType.FoodChoice, "DrinkWater", 2),
            Badge("hypo", TriggerType.EmergencyScenario, "Hypoglycemia", 1));
        GameObject panel = Node("TesterPanel");
        var tester = panel.AddComponent<BadgeTester>();
        // term and hyper have no badge of their own here; they show which other badges a button
        // does or does not advance.
        var buttons = new Dictionary<string, Button>
        {
            ["molecule"] = TesterButton(panel.transform, "MoleculeBtn", tester.TestMoleculeMapper),
            ["term"] = TesterButton(panel.transform, "TermBtn", tester.TestTermMaster),
            ["steps"] = TesterButton(panel.transform, "StepsBtn", tester.Test10KClub),
            ["plate"] = TesterButton(panel.transform, "PlateBtn", tester.TestPlateArchitect),
            ["water"] = TesterButton(panel.transform, "WaterBtn", tester.TestHydrationKnight),
            ["hyper"] = TesterButton(panel.transform, "HyperBtn", tester.TestHyperHalter),
            ["hypo"] = TesterButton(panel.transform, "HypoBtn", tester.TestHypoRescuer)
        };
        void Press(string name, int times = 1)
        {
            for (int i = 0; i < times; i++) Host.Click(buttons[name].gameObject);
        }

        // molecule (target 1) unlocks on the first press, and the same success also moves anyGame,
        // whose filter is empty, to 1 of 2.
        Press("molecule");
        Assert.Equal(new[] { "molecule" }, unlocked);
        Assert.Equal(1, Progress("anyGame"));
        Press("term");
        Press("molecule");
        Assert.Equal(new[] { "molecule", "anyGame" }, unlocked);
        // By now anyGame has reached its target of 2 and unlocked; molecule stays at 1, its
        // target, even though it was pressed again.
        Assert.Equal(1, Progress("molecule"));

        // Two presses give 2 of 3 with no unlock yet; the third press reaches 3 and unlocks steps.
        Press("steps", 2);
        Assert.Equal(2, Progress("steps"));
        Press("steps");
        Assert.Equal(new[] { "molecule", "anyGame", "steps" }, unlocked);
        // Three plate presses stop at the target of 2 and unlock plate once; the single water
        // press gives 1 of 2, so water stays locked.
        Press("plate", 3);
        Press("water");
        Assert.Equal(2, Progress("plate"));
        Assert.Equal(1, Progress("water"));
        // The hyper button uses a different scenario filter, so hypo stays at 0 until its own
        // button is pressed.
        Press("hyper");
        Assert.Equal(0, Progress("hypo"));
        Press("hypo");
        Assert.Equal(new[] { "molecule", "anyGame", "steps", "plate", "hypo" }, unlocked);
    }

    [Fact]
    public void W1_SnapshotsCanLowerALockedBadgeButProgressStaysWithinZeroAndTarget()
    {
        BadgeManager manager = Manager(Badge("myth", TriggerType.QuizStreak, "", 3), Badge("stable", TriggerType.VitalsStabilization, "General", 2));
        // A quiz streak sets progress to the reported value rather than adding to it: 2 then 1
        // leaves myth at 1.
        GameEventManager.TriggerQuizStreakChanged(2);
        GameEventManager.TriggerQuizStreakChanged(1);
        Assert.Equal(1, Progress("myth"));
        // 7 is over the target of 3, so progress is capped at 3 and myth unlocks.
        GameEventManager.TriggerQuizStreakChanged(7);
        Assert.Equal(3, Progress("myth"));
        // Once unlocked, a streak of 0 no longer lowers progress.
        GameEventManager.TriggerQuizStreakChanged(0);
        Assert.Equal(3, Progress("myth"));
        Assert.True(manager.GetBadgeData("myth").IsUnlocked);

        // Adding -4 to 0 would give -4; progress is floored at 0.
        manager.AddProgress(TriggerType.VitalsStabilization, -4f, "General");
        Assert.Equal(0, Progress("stable"));
        // Neither the unstable vitals event nor progress with the filter Other moves the stable
        // badge, whose filter is General.
        GameEventManager.TriggerVitalsStabilized(false);
        manager.AddProgress(TriggerType.VitalsStabilization, 1f, "Other");
        Assert.Equal(0, Progress("stable"));
        Assert.Equal(new[] { "myth" }, unlocked);
    }

    private static GameObject BadgeCard(Transform parent)
    {
        // A badge card with each display field BadgeUIElement needs. W2 uses it as the grid's
        // prefab, and W4 places two cards directly.
        GameObject card = Node("BadgeCard", parent);
        var element = card.AddComponent<BadgeUIElement>();
        Wire(element, "badgeIcon", Node("Icon", card.transform).AddComponent<Image>());
        Wire(element, "badgeNameText", Text("Name", card.transform));
        Wire(element, "progressText", Text("Progress", card.transform));
        Wire(element, "progressSlider", Node("Slider", card.transform).AddComponent<Slider>());
        Wire(element, "lockedOverlay", Node("Overlay", card.transform));
        return card;
    }

    /// <summary>
    /// Finds a card by its shown name. Single throws when no card or more than one card matches, so
    /// it also proves no stale copy is left.
    /// </summary>
    private static BadgeUIElement Card(Transform grid, string id) =>
        grid.Cast<Transform>().Select(t => t.GetComponent<BadgeUIElement>()).Single(e => e.transform.Find("Name").GetComponent<TMP_Text>().text == "Badge " + id);

    private static string Shown(BadgeUIElement card, string child) => card.transform.Find(child).GetComponent<TMP_Text>().text;

    [Fact]
    public void W2_TheGridShowsEachTierAndIsRebuiltOnUnlock()
    {
        BadgeManager manager = Manager(
            Badge("walk", TriggerType.MiniGameSuccess, "Walk", 3),
            Badge("first", TriggerType.MiniGameSuccess, "First", 1),
            Badge("expert", TriggerType.MiniGameSuccess, "Expert", 2, BadgeTier.Intermediate));
        // Before the grid opens, walk has 1 of 3 and first has 1 of 1, so first is unlocked. The
        // intermediate expert badge stays at 0 of 2.
        manager.AddProgress(TriggerType.MiniGameSuccess, 1f, "Walk");
        manager.AddProgress(TriggerType.MiniGameSuccess, 1f, "First");

        GameObject panel = Node("BadgePanel", null, false);
        var grid = panel.AddComponent<BadgeUIController>();
        var tabs = new[] { "Beginner", "Intermediate", "Advanced" }.Select(n => Node(n + "Tab", panel.transform)).ToArray();
        Transform beginner = Node("BeginnerGrid", tabs[0].transform).transform;
        Transform intermediate = Node("IntermediateGrid", tabs[1].transform).transform;
        Wire(grid, "beginnerTab", tabs[0]);
        Wire(grid, "intermediateTab", tabs[1]);
        Wire(grid, "advancedTab", tabs[2]);
        Wire(grid, "beginnerGridContainer", beginner);
        Wire(grid, "intermediateGridContainer", intermediate);
        Wire(grid, "advancedGridContainer", Node("AdvancedGrid", tabs[2].transform).transform);
        Wire(grid, "badgePrefab", BadgeCard(Prefabs()));
        Button intermediateButton = Button("IntermediateTabBtn", panel.transform);
        UnityEventTools.AddPersistentListener(intermediateButton.onClick, grid.ShowIntermediateTab);
        // Activation builds the grid from the manager's current progress: 2 cards in the beginner
        // grid and 1 in the intermediate grid.
        panel.SetActive(true);

        Assert.Equal(2, beginner.childCount);
        Assert.Equal(1, intermediate.childCount);
        BadgeUIElement walk = Card(beginner, "walk");
        Assert.Equal("1 / 3", Shown(walk, "Progress"));
        // 1 of 3 puts the slider at 1/3, compared to 3 decimal places (0.333).
        Assert.Equal(1f / 3f, walk.transform.Find("Slider").GetComponent<Slider>().value, 3);
        // The overlay shows while a badge is locked and is hidden once it completes.
        Assert.True(walk.transform.Find("Overlay").gameObject.activeSelf);
        BadgeUIElement first = Card(beginner, "first");
        Assert.Equal("Completed!", Shown(first, "Progress"));
        Assert.False(first.transform.Find("Overlay").gameObject.activeSelf);
        Assert.True(tabs[0].activeSelf);
        Assert.False(tabs[1].activeSelf);

        Host.Click(intermediateButton.gameObject);
        Assert.True(tabs[1].activeSelf);
        Assert.False(tabs[0].activeSelf);

        // Adding 5 to walk's 1 passes its target of 3, so walk unlocks and the grid is rebuilt.
        manager.AddProgress(TriggerType.MiniGameSuccess, 5f, "Walk");
        // One frame lets the old cards go. Still 2 cards, not 4, shows they were replaced rather
        // than added to. The rebuild also brings back the beginner tab, even though the
        // intermediate tab was open.
        Host.Step(0.02f);
        Assert.Equal(2, beginner.childCount);
        Assert.Equal("Completed!", Shown(Card(beginner, "walk"), "Progress"));
        Assert.True(tabs[0].activeSelf);
    }

    [Fact]
    public void W3_UnlocksQueuePopupsThatTimeOutOrClose()
    {
        // a and b share a trigger with an empty filter, so one decision outcome unlocks both and
        // queues two popups; c and d each need their own scenario.
        BadgeManager manager = Manager(Badge("a", TriggerType.DecisionOutcomes, "", 1), Badge("b", TriggerType.DecisionOutcomes, "", 1),
            Badge("c", TriggerType.EmergencyScenario, "Hypoglycemia", 1), Badge("d", TriggerType.EmergencyScenario, "Hyperglycemia", 1));
        GameObject template = Node("Popup", Prefabs());
        var popupUI = template.AddComponent<BadgePopupUI>();
        Wire(popupUI, "badgeNameText", Text("Name", template.transform));
        Wire(popupUI, "badgeDescText", Text("Description", template.transform));
        UnityEventTools.AddPersistentListener(Button("Close", template.transform).onClick, popupUI.ClosePopup);
        GameObject host = Node("Popups", null, false);
        var controller = host.AddComponent<BadgePopupController>();
        Wire(controller, "popupPrefab", template);
        Wire(controller, "popupParentContainer", host.transform);
        // Each popup shows for 1 second, the figure the timings below are measured against.
        Wire(controller, "displayDuration", 1f);
        host.SetActive(true);
        Host.Step(0.02f);

        GameEventManager.TriggerDecisionOutcome("choice", true);
        Assert.Equal(1, host.transform.childCount);
        Assert.Equal("Badge a", host.transform.GetChild(0).Find("Name").GetComponent<TMP_Text>().text);
        Assert.Equal("About a", host.transform.GetChild(0).Find("Description").GetComponent<TMP_Text>().text);
        // At 1.2 s the first popup is still there, past its 1 s duration, and by 1.6 s it is gone.
        Host.Run(1.2f);
        Assert.Equal(1, host.transform.childCount);
        Host.Run(0.4f);
        Assert.Equal(0, host.transform.childCount);
        // 0.3 s later the queued popup for b is showing.
        Host.Run(0.3f);
        Transform second = host.transform.GetChild(0);
        Assert.Equal("Badge b", second.Find("Name").GetComponent<TMP_Text>().text);

        // After Close the popup still exists 0.4 s later and is gone by 0.6 s, so closing is not
        // instant either.
        Host.Click(second.Find("Close").gameObject);
        Host.Run(0.4f);
        Assert.Equal(1, host.transform.childCount);
        Host.Run(0.2f);
        Assert.Equal(0, host.transform.childCount);

        // Turned off while a popup shows: an unlock meanwhile waits, and shows once it is back on.
        Host.Run(0.2f);
        GameEventManager.TriggerEmergencyScenario("Hypoglycemia", true);
        Assert.Equal("Badge c", host.transform.GetChild(0).Find("Name").GetComponent<TMP_Text>().text);
        // The controller is turned off while c shows, and d unlocks while it is off.
        host.SetActive(false);
        GameEventManager.TriggerEmergencyScenario("Hyperglycemia", true);
        host.SetActive(true);
        Host.Step(0.02f);
        // Once the controller is back on and a frame has run, d shows as a second child next to c,
        // which is still there.
        Assert.Equal("Badge d", host.transform.GetChild(1).Find("Name").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void W4_OneTooltipAtATimeClosedByHideItsButtonOrAnyClick()
    {
        BadgeDefinition walk = Badge("walk", TriggerType.MiniGameSuccess, "", 3);
        BadgeDefinition run = Badge("run", TriggerType.MiniGameSuccess, "", 3);
        GameObject template = Node("Tooltip", Prefabs());
        var tooltipUI = template.AddComponent<BadgeTooltipUI>();
        Wire(tooltipUI, "badgeNameText", Text("Name", template.transform));
        Wire(tooltipUI, "badgeDescText", Text("Description", template.transform));
        Wire(tooltipUI, "educationalMeaningText", Text("Meaning", template.transform));
        UnityEventTools.AddPersistentListener(Button("Close", template.transform).onClick, tooltipUI.CloseTooltip);
        GameObject layer = Node("Tooltips", null, false);
        var controller = layer.AddComponent<BadgeTooltipController>();
        Wire(controller, "tooltipPrefab", template);
        Wire(controller, "tooltipParentContainer", layer.transform);
        Wire(controller, "closeOnAnyClick", true);
        layer.SetActive(true);
        Transform cards = Node("Cards").transform;
        BadgeUIElement walkCard = BadgeCard(cards).GetComponent<BadgeUIElement>();
        // These cards are set up directly, outside any grid, each with new save data for its
        // badge.
        walkCard.Setup(walk, new BadgeSaveData("walk"));
        BadgeUIElement runCard = BadgeCard(cards).GetComponent<BadgeUIElement>();
        runCard.Setup(run, new BadgeSaveData("run"));

        walkCard.ShowTooltip();
        // Opening run's tooltip while walk's is open leaves only run's tooltip after the frame.
        runCard.ShowTooltip();
        Host.Step(0.02f);
        Transform shown = layer.transform.GetChild(0);
        Assert.Equal(1, layer.transform.childCount);
        Assert.Equal("Badge run", shown.Find("Name").GetComponent<TMP_Text>().text);
        Assert.Equal("About run", shown.Find("Description").GetComponent<TMP_Text>().text);
        Assert.Equal("Meaning of run", shown.Find("Meaning").GetComponent<TMP_Text>().text);
        // Hiding through walk's card still closes the one open tooltip, even though it belongs to
        // run.
        walkCard.HideTooltip();
        Host.Step(0.02f);
        Assert.Equal(0, layer.transform.childCount);

        walkCard.ShowTooltip();
        Host.Click(layer.transform.GetChild(0).Find("Close").gameObject);
        Host.Step(0.02f);
        Assert.Equal(0, layer.transform.childCount);

        walkCard.ShowTooltip();
        Host.Step(0.02f);
        Assert.Equal(1, layer.transform.childCount);
        // A click that hits no object closes the tooltip, because closeOnAnyClick is set.
        Host.Click(null);
        Host.Step(0.02f);
        Assert.Equal(0, layer.transform.childCount);
    }
}
