/*
 * Tests for the food shop and exploration spots, built from engine objects made in code and driven
 * through clicks, frame steps and physics moves on the test host. The food tests build a shop
 * holding a purchase-screen prefab and trace a purchase from card to confirmation, checking money,
 * vitals, events, notices and the shop's timed close. The spot tests place spots with trigger
 * boxes, move a tagged player into them or trigger them directly, and check discovery rewards,
 * list rows, progress text, compass visits and revisit rules. Static game events are recorded into
 * one list that each test reads.
 */
using System.Collections.Generic;
using System.Linq;
using CompassNavigatorPro;
using Telrotor.Events;
using Telrotor.Food;
using Telrotor.Food.UI;
using Telrotor.Spots;
using Telrotor.Testing;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Jobs W5 and W10: the food shop with its purchase screen, and exploration spots.
/// </summary>
public class ShopAndSpotTests : EngineTest
{
    /// <summary>
    /// Collects each food-choice and mini-game-success event as a short string, so a test can
    /// compare the whole sequence, for example "food True" then "success BalancedPlate".
    /// </summary>
    private readonly List<string> events = new List<string>();

    private void Food(bool healthy) => events.Add("food " + healthy);

    private void MiniGame(string id) => events.Add("success " + id);

    /// <summary>
    /// xUnit builds a new instance for every test, so each test subscribes its own handlers to the
    /// static events here.
    /// </summary>
    public ShopAndSpotTests()
    {
        GameEventManager.OnFoodChoiceMade += Food;
        GameEventManager.OnMiniGameSuccess += MiniGame;
    }

    /// <summary>
    /// Unsubscribes before the base cleanup so that handlers of finished tests stay off the static
    /// events and don't write into another test's list.
    /// </summary>
    public override void Dispose()
    {
        GameEventManager.OnFoodChoiceMade -= Food;
        GameEventManager.OnMiniGameSuccess -= MiniGame;
        base.Dispose();
    }

    /// <summary>
    /// Every package shares the same 350 kcal, nutrition labels, health rating 8, impacts of
    /// 300/5/10/2 and a single badge context, so only the name and price differ between the cards.
    /// </summary>
    private static FoodPackageDefinition Package(string name, int price)
    {
        var food = ScriptableObject.CreateInstance<FoodPackageDefinition>();
        food.PackageName = name;
        food.PriceAmount = price;
        food.Calories = 350;
        food.CarbohydrateSource = "Lontong";
        food.GlycemicIndex = "Rendah";
        food.HealthRating = 8;
        (food.ImpactCalories, food.ImpactBloodSugar, food.ImpactStamina, food.ImpactConsistency) = (300, 5, 10, 2);
        food.EducationalFeedback = name + " kaya serat.";
        // The purchase test expects this context to come back as a mini-game-success event right
        // after the food event.
        food.BadgeTriggerContexts.Add("BalancedPlate");
        return food;
    }

    /// <summary>
    /// Builds the purchase popup prefab: a preview panel, a nutrition panel, a confirmation panel
    /// and a lesson panel, each with buttons that call the matching FoodPurchaseUI method when
    /// clicked.
    /// </summary>
    private static GameObject PurchaseScreen(Transform prefabs)
    {
        GameObject popup = Node("Purchase", prefabs);
        var ui = popup.AddComponent<FoodPurchaseUI>();
        ui.mainPreviewPanel = Node("Preview", popup.transform);
        ui.nameText = Text("Name", ui.mainPreviewPanel.transform);
        ui.priceText = Text("Price", ui.mainPreviewPanel.transform);
        Wired("NutritionBtn", ui.mainPreviewPanel.transform, ui.OpenNutritionalPopup);
        Wired("BuyBtn", ui.mainPreviewPanel.transform, ui.OpenPurchaseConfirmation);
        ui.nutritionalPopupPanel = Node("NutritionPanel", popup.transform);
        ui.carbText = Text("Carbs", ui.nutritionalPopupPanel.transform);
        ui.giText = Text("GI", ui.nutritionalPopupPanel.transform);
        ui.healthRatingText = Text("Health", ui.nutritionalPopupPanel.transform);
        Wired("NutritionCloseBtn", ui.nutritionalPopupPanel.transform, ui.CloseNutritionalPopup);
        ui.confirmationPanel = Node("ConfirmPanel", popup.transform);
        ui.confirmationPromptText = Text("Prompt", ui.confirmationPanel.transform);
        Wired("YesBtn", ui.confirmationPanel.transform, ui.ConfirmPurchase);
        Wired("NoBtn", ui.confirmationPanel.transform, ui.ClosePurchaseConfirmation);
        ui.educationalPanel = Node("LessonPanel", popup.transform);
        ui.educationalFeedbackText = Text("Lesson", ui.educationalPanel.transform);
        Wired("DoneBtn", ui.educationalPanel.transform, ui.CloseEducationalFeedback);
        return popup;
    }

    /// <summary>
    /// The shop object is created inactive and switched on only after every field is set, because
    /// Unity runs Awake and OnEnable only once an object becomes active, so the shop reads its full
    /// setup when it starts.
    /// </summary>
    private FoodShopController Shop(out MoneyManager money, out PlayerVitals vitals, out TMP_Text notice)
    {
        // Set before the money manager is created; the tests expect a starting balance of 100000.
        PlayerPrefs.SetInt("PlayerMoney", 100000);
        money = Money();
        notice = Notices();
        vitals = Node("Vitals").AddComponent<PlayerVitals>();
        Node("FoodManager").AddComponent<FoodManager>();
        Transform canvas = Node("Canvas").transform;
        Transform prefabs = Prefabs();
        GameObject card = Node("ShopCard", prefabs);
        var item = card.AddComponent<FoodShopItemUI>();
        item.nameText = Text("Name", card.transform);
        item.priceText = Text("Price", card.transform);
        item.caloriesText = Text("Calories", card.transform);
        UnityEventTools.AddPersistentListener(card.AddComponent<Button>().onClick, item.OnClickOpenPreview);
        GameObject go = Node("Shop", canvas, false);
        var shop = go.AddComponent<FoodShopController>();
        // The null entry sits between the two packages, and the tests expect only two cards in the
        // grid. Burger costs 200000, more than the 100000 balance, so it is the short-of-money
        // case.
        shop.availableFoods = new List<FoodPackageDefinition> { Package("Gado-gado", 15000), null, Package("Burger", 200000) };
        shop.gridParent = Node("Grid", go.transform).transform;
        shop.foodShopItemPrefab = card;
        shop.foodPurchaseUIPrefab = PurchaseScreen(prefabs);
        shop.popupContainer = Node("Popups", canvas).transform;
        // The success test expects the shop to stay active at 0.9 s and to be inactive at 1.1 s,
        // which brackets this 1 s delay.
        Wire(shop, "closeDelay", 1f);
        go.SetActive(true);
        // One frame lets the shop fill the grid before the tests read its children.
        Host.Step(0.02f);
        return shop;
    }

    /// <summary>
    /// Clicks the first child of the screen with that name and returns the screen, so two clicks
    /// can be chained as Click(Click(s, a), b).
    /// </summary>
    private static Transform Click(Transform screen, string button)
    {
        Host.Click(screen.GetComponentsInChildren<Transform>().First(t => t.name == button).gameObject);
        return screen;
    }

    [Fact]
    public void W5_BuyingFromTheShopSpendsChangesVitalsFiresEventsAndCloses()
    {
        FoodShopController shop = Shop(out MoneyManager money, out PlayerVitals vitals, out TMP_Text notice);
        int purchases = 0;
        shop.OnPurchaseSuccess.AddListener(() => purchases++);
        Assert.Equal(2, shop.gridParent.childCount);
        Transform card = shop.gridParent.GetChild(0);
        // The price and calories labels carry their units: 15000 becomes "15000 IDR" and 350
        // becomes "350 kcal".
        Assert.Equal(new[] { "Gado-gado", "15000 IDR", "350 kcal" }, new[] { "Name", "Price", "Calories" }.Select(n => Label(card, n)));

        // Clicking a card opens one purchase screen under the popup container, and the rest of the
        // test works inside that screen.
        Host.Click(card.gameObject);
        Transform screen = shop.popupContainer.GetChild(0);
        Assert.Equal("Gado-gado", Label(screen.Find("Preview"), "Name"));
        Assert.False(screen.Find("NutritionPanel").gameObject.activeSelf);
        Click(screen, "NutritionBtn");
        Assert.Equal("Karbohidrat: Lontong", Label(screen.Find("NutritionPanel"), "Carbs"));
        Assert.Equal("Indeks Glikemik: Rendah", Label(screen.Find("NutritionPanel"), "GI"));
        // A health rating of 8 is shown out of ten.
        Assert.Equal("Peringkat Kesehatan: 8/10", Label(screen.Find("NutritionPanel"), "Health"));
        Click(screen, "NutritionCloseBtn");
        Assert.False(screen.Find("NutritionPanel").gameObject.activeSelf);
        Click(screen, "BuyBtn");
        Assert.Equal("Apakah Anda yakin ingin membeli Gado-gado seharga 15000 IDR?", Label(screen.Find("ConfirmPanel"), "Prompt"));
        // Cancelling at the confirmation prompt must leave the balance at 100000.
        Click(screen, "NoBtn");
        Assert.Equal(100000, money.GetSaldo());

        Click(Click(screen, "BuyBtn"), "YesBtn");
        // 100000 − 15000 = 85000, and the package's four impacts are added to vitals that all
        // started at zero.
        Assert.Equal(85000, money.GetSaldo());
        Assert.Equal((300f, 5f, 10f, 2f), (vitals.calories, vitals.bloodSugar, vitals.stamina, vitals.consistency));
        // The food event comes first with true for this healthy package, then one success event
        // for the badge context.
        Assert.Equal(new[] { "food True", "success BalancedPlate" }, events);
        Assert.Equal("Berhasil membeli Gado-gado!", notice.text);
        Assert.Equal("Gado-gado kaya serat.", Label(screen.Find("LessonPanel"), "Lesson"));
        Assert.False(screen.Find("ConfirmPanel").gameObject.activeSelf);
        Assert.Equal(1, purchases);
        // The shop closes on its timer while the lesson screen stays open; the screen is removed
        // only once Done is clicked and a frame has passed.
        Host.Run(0.9f);
        Assert.True(shop.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.False(shop.gameObject.activeSelf);
        Click(screen, "DoneBtn");
        Host.Step(0.02f);
        Assert.Equal(0, shop.popupContainer.childCount);
    }

    [Fact]
    public void W5_ShortOfMoneyNothingChangesAndTheShopSaysSo()
    {
        FoodShopController shop = Shop(out MoneyManager money, out PlayerVitals vitals, out TMP_Text notice);
        // The second card is the 200000 Burger, since the null package gets no card.
        Host.Click(shop.gridParent.GetChild(1).gameObject);
        Transform screen = shop.popupContainer.GetChild(0);
        Click(Click(screen, "BuyBtn"), "YesBtn");
        Assert.Equal("Saldo tidak cukup!", notice.text);
        Assert.Equal(100000, money.GetSaldo());
        Assert.Equal(0f, vitals.calories);
        // A failed purchase must change nothing: the balance stays at 100000, calories stay at 0,
        // no events fire and neither the confirmation nor the lesson panel stays open.
        Assert.Empty(events);
        Assert.False(screen.Find("ConfirmPanel").gameObject.activeSelf);
        Assert.False(screen.Find("LessonPanel").gameObject.activeSelf);

        // The tester buys the same Burger outside the UI and must log a warning instead of
        // consuming it.
        var tester = Node("Tester").AddComponent<FoodTester>();
        tester.testPackage = shop.availableFoods[2];
        tester.TestPurchaseAndConsume();
        Assert.Contains("Warning: [FoodTester] Purchase failed (likely not enough currency). Cannot consume.", Host.Logs);
        // Without a successful purchase no close is scheduled, so the shop is still open after 1.2
        // s.
        Host.Run(1.2f);
        Assert.True(shop.gameObject.activeSelf);
    }

    /// <summary>
    /// Every spot gives 5 stamina and 2 consistency. Only spots marked replayable run their event
    /// again on a revisit.
    /// </summary>
    private static SpotData Spot(string id, string name, SpotEventType type, bool replayable = false)
    {
        var spot = ScriptableObject.CreateInstance<SpotData>();
        (spot.id, spot.spotName, spot.description, spot.eventType, spot.isReplayable) = (id, name, "Tentang " + name, type, replayable);
        (spot.rewardStamina, spot.rewardConsistency) = (5f, 2f);
        return spot;
    }

    /// <summary>
    /// These are instance fields, so each test gets fresh spot assets.
    /// </summary>
    private readonly SpotData park = Spot("park", "Taman", SpotEventType.SpawnObject);
    private readonly SpotData canteen = Spot("kantin", "Kantin", SpotEventType.CustomEvent, true);
    private readonly SpotData lab = Spot("lab", "Lab", SpotEventType.StartMiniGame);

    /// <summary>
    /// The manager and UI objects start inactive and are turned on after their fields are filled,
    /// so their startup code sees the spot list and the UI references.
    /// </summary>
    private SpotUIController Spots(out MoneyManager money, out PlayerVitals vitals, out TMP_Text notice)
    {
        money = Money();
        notice = Notices();
        vitals = Node("Vitals").AddComponent<PlayerVitals>();
        // The park's spawn prefab is what the tests later count as "Balloon(Clone)".
        park.prefabToSpawn = Node("Balloon", Prefabs());
        GameObject managerObject = Node("SpotManager", null, false);
        managerObject.AddComponent<SpotManager>().allSpots = new List<SpotData> { park, canteen, lab };
        managerObject.SetActive(true);
        GameObject go = Node("SpotUI", null, false);
        var ui = go.AddComponent<SpotUIController>();
        ui.explorationMenuPanel = Node("Menu", go.transform);
        ui.listItemContainer = Node("List", ui.explorationMenuPanel.transform).transform;
        GameObject row = Node("Row", Prefabs());
        var rowUI = row.AddComponent<SpotListItemUI>();
        rowUI.spotNameText = Text("Name", row.transform);
        rowUI.statusText = Text("Status", row.transform);
        rowUI.clickButton = Button("Open", row.transform);
        ui.spotListItemPrefab = row;
        ui.explorationProgressText = Text("Progress", ui.explorationMenuPanel.transform);
        ui.explorationProgressSlider = Node("Bar", ui.explorationMenuPanel.transform).AddComponent<Slider>();
        ui.discoveryPopupPanel = Node("Discovery", go.transform);
        ui.popupSpotNameText = Text("DiscoveryName", ui.discoveryPopupPanel.transform);
        ui.popupDescriptionText = Text("DiscoveryText", ui.discoveryPopupPanel.transform);
        go.SetActive(true);
        Host.Run(1.1f);
        return ui;
    }

    /// <summary>
    /// Places a spot whose 2×2×2 trigger box spans x from 1 below to 1 above the given position.
    /// </summary>
    private static SpotTrigger SpotAt(SpotData data, float x)
    {
        GameObject go = Node(data.spotName + "Spot", null, false);
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        var trigger = go.AddComponent<SpotTrigger>();
        trigger.spotData = data;
        go.SetActive(true);
        return trigger;
    }

    /// <summary>
    /// Counts only active objects with that name, because FindObjectsOfType is called with false.
    /// </summary>
    private static int Count(string name) => Object.FindObjectsOfType<Transform>(false).Count(t => t.name == name);

    [Fact]
    public void W10_WalkingIntoASpotDiscoversItOnceAndACompassVisitTriggersItsSpot()
    {
        SpotUIController ui = Spots(out MoneyManager money, out PlayerVitals vitals, out TMP_Text notice);
        SpotTrigger parkTrigger = SpotAt(park, 10f);
        int triggered = 0;
        parkTrigger.onSpotTriggered.AddListener(() => triggered++);
        SpotTrigger labTrigger = SpotAt(lab, -50f);
        labTrigger.gameObject.AddComponent<CompassProPOI>();
        labTrigger.gameObject.AddComponent<SpotCompassLink>();
        Node("Compass").AddComponent<CompassPro>();
        GameObject player = Node("Player");
        player.tag = "Player";
        player.AddComponent<BoxCollider>();

        // The park box spans x 9 to 11 and the player's default unit box spans x−0.5 to x+0.5, so
        // at x = 8 the player reaches only 8.5 and nothing fires.
        for (int x = 1; x <= 8; x++)
        {
            player.transform.position = new Vector3(x, 0f, 0f);
            Host.Step(0.02f);
        }
        Assert.Equal(0, triggered);
        // At x = 9 the player spans 8.5 to 9.5 and overlaps the park box, so the spot is triggered
        // once.
        player.transform.position = new Vector3(9f, 0f, 0f);
        Host.Step(0.02f);
        Assert.Equal(1, triggered);
        Assert.True(SpotSaveSystem.HasVisited("park"));
        // The asserts expect a balance of 50000 together with a notice of a 25.000 reward, with
        // stamina and consistency taken from the spot.
        Assert.Equal(50000, money.GetSaldo());
        Assert.Equal((5f, 2f), (vitals.stamina, vitals.consistency));
        Assert.Equal("Menemukan Taman! +Rp 25.000", notice.text);
        Assert.True(ui.discoveryPopupPanel.activeSelf);
        Assert.Equal("Taman", ui.popupSpotNameText.text);
        Assert.Equal(1, Count("Balloon(Clone)"));
        Transform[] rows = ui.listItemContainer.Cast<Transform>().ToArray();
        // Rows follow the manager's list order: park, then canteen, then lab. With one of three
        // spots visited, progress shows 33%.
        Assert.Equal(new[] { "Telah Dikunjungi", "Belum Ditemukan", "Belum Ditemukan" }, rows.Select(r => Label(r, "Status")));
        Assert.Equal("Eksplorasi: 33%", ui.explorationProgressText.text);

        // By 3.6 s the popup has closed. Moving further inside the same box must not fire the spot
        // again.
        Host.Run(3.6f);
        Assert.False(ui.discoveryPopupPanel.activeSelf);
        player.transform.position = new Vector3(10f, 0f, 0f);
        Host.Step(0.02f);
        Assert.Equal(1, triggered);

        // A compass visit to an unrelated point must not mark the lab. A visit to the lab's own
        // point does, which takes progress to 2 of 3, or 67%.
        CompassPro.instance.OnPOIVisited.Invoke(Node("Elsewhere").AddComponent<CompassProPOI>());
        Assert.False(SpotSaveSystem.HasVisited("lab"));
        CompassPro.instance.OnPOIVisited.Invoke(labTrigger.GetComponent<CompassProPOI>());
        Assert.True(SpotSaveSystem.HasVisited("lab"));
        Assert.Equal("Eksplorasi: 67%", ui.explorationProgressText.text);
        // An explore button wired to OpenExplorationMenu must open the menu panel.
        Host.Click(Wired("ExploreBtn", null, ui.OpenExplorationMenu).gameObject);
        Assert.True(ui.explorationMenuPanel.activeSelf);
    }

    [Fact]
    public void W10_RevisitsPayNothingReplayOnlyReplayableSpotsAndTriggersWithinASecondCountOnce()
    {
        SpotUIController ui = Spots(out MoneyManager money, out _, out _);
        var revisits = new List<string>();
        SpotManager.Instance.OnSpotRevisited.AddListener(s => revisits.Add(s.id));
        SpotTrigger canteenTrigger = SpotAt(canteen, 100f);
        SpotTrigger parkTrigger = SpotAt(park, 200f);
        string replay = "Log: [SpotManager] Executing Custom Event for: Kantin";

        // Two triggers in the same instant count once: the second is neither a revisit nor a
        // second payment, so the balance stays at 50000 after one discovery.
        canteenTrigger.TriggerSpotManually();
        canteenTrigger.TriggerSpotManually();
        Assert.Empty(revisits);
        Assert.Equal(50000, money.GetSaldo());
        // After more than a second a third trigger counts as a revisit. Because the canteen is
        // replayable its custom event runs again, giving two replay log lines, one from discovery
        // and one from the revisit.
        Host.Run(1.1f);
        canteenTrigger.TriggerSpotManually();
        Assert.Equal(new[] { "kantin" }, revisits);
        Assert.Equal(2, Host.Logs.Count(l => l == replay));

        Host.Run(1.1f);
        // The park's first trigger here is its discovery, worth 25000 more, which brings the
        // balance to 75000.
        parkTrigger.TriggerSpotManually();
        Host.Run(1.1f);
        // A trigger fired while the trigger is inactive is ignored, so only the next trigger
        // counts as the park revisit.
        parkTrigger.SetTriggerActive(false);
        parkTrigger.TriggerSpotManually();
        parkTrigger.SetTriggerActive(true);
        parkTrigger.TriggerSpotManually();
        Host.Step(0.02f);
        Assert.Equal(new[] { "kantin", "park" }, revisits);
        // The park isn't replayable, so its revisit spawns no second balloon and pays nothing.
        // Progress stays at 67% with two of three spots found.
        Assert.Equal(1, Count("Balloon(Clone)"));
        Assert.Equal(75000, money.GetSaldo());
        Assert.Equal("Eksplorasi: 67%", ui.explorationProgressText.text);
    }
}
