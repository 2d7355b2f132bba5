/*
 * Drives the menu scene's store, its purchase flow and its ads through the game's singletons, and
 * checks the resulting UI and saved state. Most tests load the menu with Play.Menu, open the store
 * with OpenStore and read a grid's cards in order with Cards. Purchases go through IAPController:
 * a Listener records each reported outcome, and StandardPurchasingModule.PurchaseRequests records
 * each product ID requested. Ad tests write mission progress to SecurePlayerPrefs before the menu
 * loads, and seed Random so that placement counts land in fixed ranges.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The store, purchases and ads. The billing stand-in answers unpaid unless a test sets it paid,
/// and the receipt check refuses every receipt: no purchase is ever granted here.
/// </summary>
public class StoreTests : GameTest
{
    // ------------------------------------------------------------------ helpers

    class Listener : IPurchaseFinishedListener
    {
        /// <summary>
        /// Each report appends its success flag in call order, so a test can check both how many
        /// reports came and what each one said.
        /// </summary>
        public readonly List<bool> heard = new List<bool>();
        public void OnPurchaseFinished(bool _success) { heard.Add(_success); }
    }

    /// <summary>
    /// Runs one frame after opening the "Store" menu before reading Instance, so the store has set
    /// up its pages before the caller touches them.
    /// </summary>
    static UIStoreController OpenStore()
    {
        MenuActions.OpenMenu("Store");
        EngineHost.RunFrames(1);
        return UIStoreController.Instance;
    }

    /// <summary>
    /// Returns the IAPRequestController of each direct child of the grid in sibling order, so index
    /// 0 is the first card on the page. A child without the component yields null in its slot.
    /// </summary>
    static IAPRequestController[] Cards(GameObject grid) =>
        grid.transform.Cast<Transform>().Select(t => t.GetComponent<IAPRequestController>()).ToArray();

    /// <summary>
    /// The product ID that purchase requests and the card description and price labels are keyed
    /// by.
    /// </summary>
    static string Id(IAPType type) => IAPController.Instance.GetID(type);

    /// <summary>
    /// Gives the translated text for a key, so labels are compared in the current language.
    /// </summary>
    static string Text(string key) => LanguageManager.Instance.GetTranslation(key);

    /// <summary>Missions 1..n of the British side finished, saved before the menu loads.</summary>
    static void FinishedMissions(int n)
    {
        // For example, n = 11 writes Level1B through Level11B as FINISHED.
        for (int i = 1; i <= n; i++)
            SecurePlayerPrefs.SetInt("Level" + i + "B", (int)MissionState.FINISHED);
        // The mission after the last finished one is left unlocked, so progress looks like a
        // normal save.
        SecurePlayerPrefs.SetInt("Level" + (n + 1) + "B", (int)MissionState.UNLOCKED);
        // Written out before Play.Menu, so the menu that loads next reads this progress.
        SecurePlayerPrefs.Save();
    }

    // ------------------------------------------------------------------ store products shown

    [Fact]
    public void CardsShowTheProductsAndNotAvailableForWhatIsOwned()
    {
        Play.Menu();
        UIStoreController store = OpenStore();
        store.GoToBritishPlanes();
        // The first British card is the Pup. Its description and price labels are expected to hold
        // the product ID followed by " description" and " price".
        IAPRequestController pup = Cards(store.britishGrid)[0];
        Assert.Equal(PlaneModelType.SOPWITH_PUP, pup.planeModelType);
        Assert.Equal(PlaneManager.Instance.GetPlaneDisplayName(PlaneModelType.SOPWITH_PUP), pup.nameLabel.text);
        Assert.Equal(PlaneManager.Instance.GetPlaneDisplayNickName(PlaneModelType.SOPWITH_PUP), pup.nickNameLabel.text);
        Assert.Equal(Id(IAPType.PupUnlock) + " description", pup.descriptionLabel.text);
        Assert.Equal(Id(IAPType.PupUnlock) + " price", pup.priceLabel.text);
        Assert.True(pup.purchaseButton.interactable);
        Assert.True(pup.uIPlaneStatsDisplay.Length > 0);

        store.GoToLootBox();
        IAPRequestController[] boxes = Cards(store.lootboxGrid);
        // Loot-box cards are named by box count plus the translated "loot_boxes" word, in the
        // order 2, 7, 15, 50.
        Assert.Equal(new[] { 2, 7, 15, 50 }.Select(n => n + " " + Text("loot_boxes")), boxes.Select(c => c.nameLabel.text));
        Assert.All(boxes, c => Assert.True(c.purchaseButton.interactable));

        // An owned plane can't be bought any more: shown when the page opens again
        SecurePlayerPrefs.SetInt("SOPWITH_PUP", 1);
        // The page is closed and reopened because the card is expected to re-read ownership only
        // when its page opens. Here the flag was written straight into SecurePlayerPrefs.
        store.CloseCurrentMenu();
        store.GoToBritishPlanes();
        Assert.Equal(Text("not_available"), pup.priceLabel.text);
        Assert.False(pup.purchaseButton.interactable);
        // Index 1 is the Nieuport card, which stays buyable because only the Pup is owned.
        Assert.True(Cards(store.britishGrid)[1].purchaseButton.interactable);
        Assert.True(store.comboButton.purchaseButton.interactable);      // other planes still locked
        // Fails the test if any script raised an exception during the steps above.
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ buy a product

    [Fact]
    public void AnUnpaidPurchaseFailsGrantsNothingAndAnotherCanStart()
    {
        Play.Menu();
        UIStoreController store = OpenStore();
        Listener listener = new Listener();
        IAPController.Instance.AddPurchaseFinishedListener(listener);
        // The "Restore" entry under the main scroll root is expected to be inactive.
        Assert.False(store.mainScrollRoot.transform.Cast<Transform>().Single(t => t.name == "Restore").gameObject.activeSelf);

        store.GoToLootBox();
        // Index 1 is the 7-box card (LootBoxTier2). An unpaid answer must produce one request, one
        // false report to the listener, no boxes and no purchase-complete feedback.
        Cards(store.lootboxGrid)[1].purchaseButton.Click();
        Assert.Equal(new[] { Id(IAPType.LootBoxTier2) }, StandardPurchasingModule.PurchaseRequests);
        Assert.Equal(new[] { false }, listener.heard);
        Assert.Equal(0, GameSettings.Instance.LootboxCount);
        Assert.Equal(0, GameSettings.Instance.LootboxBoughtCount);
        Assert.False(store.purchaseCompleteFeedback.activeSelf);

        // After the failed loot-box purchase, a plane purchase on another page must still start,
        // so a failure must not leave a purchase pending.
        store.CloseCurrentMenu();
        store.GoToBritishPlanes();
        Cards(store.britishGrid)[3].purchaseButton.Click();               // the Bristol
        Assert.Equal(Id(IAPType.BristolUnlock), StandardPurchasingModule.PurchaseRequests.Last());
        // The listener keeps earlier reports, so two unpaid purchases give two false entries.
        Assert.Equal(new[] { false, false }, listener.heard);
        Assert.True(PlaneUnlockManager.Instance.IsPlaneTotallyLocked(PlaneModelType.BRISTOL));
        // The Bristol card stays buyable after the failed attempt.
        Assert.True(Cards(store.britishGrid)[3].purchaseButton.interactable);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void APaidAnswerIsStillRefusedByTheReceiptCheckAndGrantsNothing()
    {
        Play.Menu();
        UIStoreController store = OpenStore();
        Listener listener = new Listener();
        IAPController.Instance.AddPurchaseFinishedListener(listener);
        // From here on the purchasing module answers paid, so only the receipt check stands
        // between a request and a grant.
        StandardPurchasingModule.SetAnswerPaidForTests(true);

        // Three purchases are started back to back: the combo, remove-ads, and the fourth loot-box
        // card (50 boxes, LootBoxTier4). All three IDs must appear in order.
        store.comboButton.purchaseButton.Click();
        store.removeAdsButton.purchaseButton.Click();                     // the refusal ended the first purchase
        store.GoToLootBox();
        Cards(store.lootboxGrid)[3].purchaseButton.Click();
        Assert.Equal(new[] { Id(IAPType.Combo), Id(IAPType.RemoveAds), Id(IAPType.LootBoxTier4) }, StandardPurchasingModule.PurchaseRequests);

        // Nothing is granted: no boxes, ads not removed, and both checked planes still fully
        // locked.
        Assert.Equal(0, GameSettings.Instance.LootboxCount);
        Assert.False(AdsManager.Instance.HaveNoAdsBeenPurchased());
        Assert.True(PlaneUnlockManager.Instance.IsPlaneTotallyLocked(PlaneModelType.BRISTOL));
        Assert.True(PlaneUnlockManager.Instance.IsPlaneTotallyLocked(PlaneModelType.ALBATROS_III));
        Assert.False(store.purchaseCompleteFeedback.activeSelf);
        Assert.Empty(listener.heard);                                     // a refused receipt is not reported
        Assert.True(store.removeAdsButton.purchaseButton.interactable);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ store menu pages

    [Fact]
    public void PagesSpawnTheirCardsAndSwitchGridsWithTheirAnimations()
    {
        Play.Menu();
        UIStoreController store = OpenStore();
        // British cards carry their IAP types, and German cards carry their plane models, each in
        // a fixed order. These orders give the scroll indices SnapToPlane is expected to set
        // below.
        Assert.Equal(new[] { IAPType.PupUnlock, IAPType.NieuportUnlock, IAPType.TriplaneUnlock, IAPType.BristolUnlock }, Cards(store.britishGrid).Select(c => c.iapType));
        Assert.Equal(new[] { PlaneModelType.HALBERSTADT_D_II, PlaneModelType.ALBATROS_I, PlaneModelType.ALBATROS_II, PlaneModelType.ALBATROS_III }, Cards(store.germanGrid).Select(c => c.planeModelType));
        Assert.Equal(4, Cards(store.lootboxGrid).Length);
        // The sprite on each German card must match the displayImage of the germanPlanesButtons
        // entry at the same index.
        Assert.Equal(store.germanPlanesButtons.Select(b => b.displayImage), Cards(store.germanGrid).Select(c => c.displayImage.sprite));
        Assert.True(store.mainScrollRoot.activeSelf);
        // When the store opens, only the main scroll root is active.
        Assert.False(store.britishRoot.activeSelf || store.germanRoot.activeSelf || store.lootboxRoot.activeSelf);

        // Opening a page shows only its root and plays its intro state on animator layer 0.
        store.GoToGermanPlanes();
        Assert.True(store.germanRoot.activeSelf);
        Assert.False(store.mainScrollRoot.activeSelf || store.britishRoot.activeSelf || store.lootboxRoot.activeSelf);
        Assert.Equal("Store_GridGermanPlanesIntro", store.menuAnimator.GetPlayingState(0));
        store.GoToBritishPlanes();                                        // straight to another page
        // Switching pages without closing first still leaves only the British root active.
        Assert.True(store.britishRoot.activeSelf);
        Assert.False(store.germanRoot.activeSelf);
        // Closing plays the outro of the page that was open and brings back the main scroll root.
        store.CloseCurrentMenu();
        Assert.Equal("Store_GridBritishPlanesOutro", store.menuAnimator.GetPlayingState(0));
        Assert.True(store.mainScrollRoot.activeSelf);

        // SnapToPlane picks the grid by the plane's side and scrolls to its place in the list.
        // Albatros II is third in the German list, giving index 2; the Bristol is fourth in the
        // British list, giving index 3.
        store.SnapToPlane(PlaneModelType.ALBATROS_II);
        Assert.True(store.germanRoot.activeSelf);
        Assert.Equal(2, store.uIButtonScrollThoughListGerman.index);
        // Each snap starts from the main page, after CloseCurrentMenu.
        store.CloseCurrentMenu();
        store.SnapToPlane(PlaneModelType.BRISTOL);
        Assert.True(store.britishRoot.activeSelf);
        Assert.Equal(3, store.uIButtonScrollThoughListBritish.index);
        store.CloseCurrentMenu();
        store.SnapToLootBox();
        Assert.True(store.lootboxRoot.activeSelf);
        Assert.Equal("Store_GridLootBoxesIntro", store.menuAnimator.GetPlayingState(0));

        // Called directly, because the purchase tests never grant a purchase and so never reach
        // this feedback.
        store.ShowPurchaseComplete();
        Assert.True(store.purchaseCompleteFeedback.activeSelf);
        Assert.True(store.purchaseCompleteAudio.isPlaying);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ open the store elsewhere

    [Fact]
    public void LockedPlaneNoAdsAndLootBoxButtonsOpenTheStoreAtTheirPage()
    {
        Play.Menu();
        MenuObjects menu = MenuScene.Last;
        // Picks German mission 1, then browses the hangar to a locked plane.
        MenuActions.PickMission("G", 1);
        MenuActions.BrowsePlanes(3);                                      // Albatros D.II, locked
        // The hangar's not-unlocked button is expected to open the store straight at the German
        // grid, scrolled to Albatros II's index 2.
        menu.hangar.planeNotUnlockedButton.GetComponent<Button>().Click();
        UIStoreController store = UIStoreController.Instance;
        Assert.Equal("Store", UIManager.Instance.currentState);
        Assert.True(store.germanRoot.activeSelf);
        Assert.Equal(2, store.uIButtonScrollThoughListGerman.index);

        // Inactive buttons are included, so Back and ClosePage are found whichever page is
        // showing.
        Button[] buttons = store.GetComponentsInChildren<Button>(true);
        Button back = buttons.First(b => b.name == "Back");
        // Click returns whether the click took effect.
        Assert.False(back.Click());                                       // a grid page is left with its ClosePage first
        buttons.First(b => b.name == "ClosePage").Click();
        // Back returns to "PlaneSelect", the screen the store was opened from.
        Assert.True(back.Click());
        Assert.Equal("PlaneSelect", UIManager.Instance.currentState);
        // The hangar's remove-ads button opens the store at the main page (index 0), where
        // removeAdsButton sits.
        menu.hangar.GetComponentInChildren<UIRemoveAdsButton>().GetComponent<Button>().Click();
        Assert.Equal("Store", UIManager.Instance.currentState);
        Assert.Equal(0, store.uIButtonScrollThoughListMainMenu.index);
        Assert.True(store.removeAdsButton.gameObject.activeInHierarchy);

        MenuActions.OpenMenu("Menu");
        // The main menu's remove-ads button is expected to open the store at the same main-page
        // index.
        Object.FindObjectOfType<UIRemoveAdsButton>().GetComponent<Button>().Click();
        Assert.Equal("Store", UIManager.Instance.currentState);
        Assert.Equal(0, store.uIButtonScrollThoughListMainMenu.index);

        // The loot-box menu's offer (a won skin's offer: below)
        MenuActions.OpenMenu("LootBox");
        // Calls the loot-box menu's method directly, as its store offer would.
        menu.lootbox.OpenStoreToBuyALootBoxes();
        Assert.Equal("Store", UIManager.Instance.currentState);
        Assert.True(store.lootboxRoot.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void AWonSkinOfALockedPlaneOffersThePlaneInsteadOfEquip()
    {
        Play.Menu();
        UILootboxController box = MenuScene.Last.lootbox;
        // Random is seeded with 3, so the prize sequence repeats from run to run. Forty boxes are
        // added, so the loop below never runs out of boxes to open.
        GameSettings.Instance.LootboxOpenedCount = 5; // past the fixed boxes
        Random.InitState(3);
        box.AddLootBox(40);
        bool sawLockedPlane = false, sawCrosshairOrIcon = false;
        // Stops once both prize kinds have been seen, or after 40 boxes. The final assert fails if
        // the seeded sequence never produced both.
        for (int i = 0; i < 40 && !(sawLockedPlane && sawCrosshairOrIcon); i++)
        {
            MenuActions.OpenLootBox();
            // An enabled plane image means the prize is a skin; otherwise it is a crosshair or an
            // icon shown in itemDisplayImage.
            bool skin = box.planeDisplayImage.enabled;
            // Only the first skin of a locked plane is followed into the store; later ones are not
            // checked again.
            if (skin && box.buyPlaneButton.activeSelf && !sawLockedPlane)
            {
                sawLockedPlane = true;
                Assert.False(box.equipeItemButton.interactable);
                Assert.Equal(box.itemDisplayNameText.text, Text(PlayerPrefs.GetString("skin_prompt")));
                PlaneModelType plane = box.buyPlaneButton.GetComponent<UIBuyPlaneFromLootBox>().planeModelType;
                Assert.True(PlaneUnlockManager.Instance.IsPlaneTotallyLocked(plane));
                box.buyPlaneButton.GetComponent<Button>().Click();       // the store at that plane
                Assert.Equal("Store", UIManager.Instance.currentState);
                // The plane's side decides which grid opens: the British root for a British plane,
                // the German root otherwise.
                bool british = PlaneManager.Instance.IsThisPlaneBritish(plane);
                Assert.Equal(british, UIStoreController.Instance.britishRoot.activeSelf);
                Assert.Equal(!british, UIStoreController.Instance.germanRoot.activeSelf);
                UIStoreController.Instance.CloseCurrentMenu();
            }
            if (!skin)
            {
                sawCrosshairOrIcon = true;
                Assert.True(box.itemDisplayImage.enabled);
                Assert.True(box.equipeItemButton.interactable);
                Assert.False(box.buyPlaneButton.activeSelf);
            }
            // The prize view is closed before the next box is opened.
            box.ClosePrizeViewWindow();
        }
        Assert.True(sawLockedPlane && sawCrosshairOrIcon);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ ads set up, ad-free state

    [Fact]
    public void AdsStartAndNoAdsPurchasedIsSavedAndHidesTheButtons()
    {
        Play.Menu();
        Assert.True(Advertisement.isInitialized);
        // Ads are expected to be initialized with the Android game ID once the menu has loaded.
        Assert.Equal(AdsManager.Instance.androidID, Advertisement.gameId);
        GameObject removeAds = Object.FindObjectOfType<UIRemoveAdsButton>().gameObject;
        Assert.True(removeAds.activeSelf);
        Assert.False(AdsManager.Instance.HaveNoAdsBeenPurchased());

        // One call is expected to hide both the menu's and the hangar's remove-ads buttons. The
        // hangar's button is looked up with inactive children included.
        AdsManager.Instance.NoAdsPurchased();
        Assert.False(removeAds.activeSelf);
        Assert.False(MenuScene.Last.hangar.GetComponentInChildren<UIRemoveAdsButton>(true).gameObject.activeSelf);
        Assert.True(AdsManager.Instance.HaveNoAdsBeenPurchased());
        // After Reload, ads_removed must still read 1.
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.Equal(1, SecurePlayerPrefs.GetInt("ads_removed"));
        UIStoreController store = OpenStore();
        // With ads removed, the store's remove-ads card reads "not available" and can't be
        // pressed, while the combo card still can.
        Assert.False(store.removeAdsButton.purchaseButton.interactable);
        Assert.Equal(Text("not_available"), store.removeAdsButton.priceLabel.text);
        Assert.True(store.comboButton.purchaseButton.interactable);       // the planes are still for sale

        // Next time the menu loads the button stays hidden
        Play.Menu();
        // FindObjectOfType skips inactive objects, so null means no active remove-ads button
        // exists after the reload.
        Assert.Null(Object.FindObjectOfType<UIRemoveAdsButton>());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ ads shown

    [Fact]
    public void BetweenLevelsAnAdIsShownOnceEnoughMissionsAreDone()
    {
        FinishedMissions(11);                                            // past alwaysPlayAdsAfterLevelNum (10)
        Play.Menu();
        AdsManager ads = AdsManager.Instance;
        // Eleven finished missions are counted as completed levels.
        Assert.Equal(11, LevelManager.Instance.HowManyLevelsPlayerCompleted());
        // Seed 29 makes the 100 draws repeatable.
        Random.InitState(29);
        for (int i = 0; i < 100; i++)
            ads.ShowBetweenLevelsAd();
        // With 11 missions done, every call shows an ad, so 100 calls give exactly 100 placements,
        // split between "video" and "rewardedVideo".
        IReadOnlyList<string> shown = Advertisement.ShownPlacements;
        Assert.Equal(100, shown.Count);
        int skippable = shown.Count(p => p == "video");
        Assert.Equal(100 - skippable, shown.Count(p => p == "rewardedVideo"));
        // 70 % of 100 is 70 expected skippable ads; the range allows 15 either way.
        Assert.InRange(skippable, 55, 85);                               // 70 % skippable

        // Never with ads disabled or removed
        ads.disableAds = true;
        ads.ShowBetweenLevelsAd();
        ads.disableAds = false;
        ads.NoAdsPurchased();
        ads.ShowBetweenLevelsAd();
        Assert.Equal(100, Advertisement.ShownPlacements.Count);

        // The rewarded ad (its callback only logs)
        Assert.True(ads.AreRewardAdsReady());
        // The rewarded ad uses the "rewardedVideo" placement.
        ads.ShowRewardAdForExtraAttempts();
        Assert.Equal("rewardedVideo", Advertisement.ShownPlacements.Last());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void NoAdBeforeEnoughMissionsThenAChanceRisingWithTheMissionCount()
    {
        FinishedMissions(3);                                             // dontPlayAdsBeforeLevelNum
        Play.Menu();
        Random.InitState(8);
        // With exactly 3 missions done, none of 50 calls shows an ad.
        for (int i = 0; i < 50; i++)
            AdsManager.Instance.ShowBetweenLevelsAd();
        Assert.Empty(Advertisement.ShownPlacements);

        FinishedMissions(5);                                             // (5 - 3) / (10 - 3) of the time
        Play.Menu();
        Assert.Equal(5, LevelManager.Instance.HowManyLevelsPlayerCompleted());
        // The chance is 2 / 7 ≈ 0.286, so 350 calls expect about 100 ads. The range allows 30
        // either way.
        for (int i = 0; i < 350; i++)
            AdsManager.Instance.ShowBetweenLevelsAd();
        Assert.InRange(Advertisement.ShownPlacements.Count, 70, 130);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void StartingAMissionAsksForTheBetweenLevelsAd()
    {
        // Eleven finished missions make the ad certain, so starting British mission 1 must show
        // exactly one placement.
        FinishedMissions(11);
        Play.Mission("B", 1);
        Assert.Single(Advertisement.ShownPlacements);
    }
}
