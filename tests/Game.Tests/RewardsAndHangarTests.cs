/*
 * Checks loot boxes, cosmetic rewards and the hangar by driving the menu and reading the UI and
 * the secure save. Item ownership is seeded under keys of the form "reward_" + type + "_" + plane
 * + "_" + name, and equipped choices are kept under "reward_equipped_" + type + "_" + plane. The
 * helpers open a side's hangar, list the shown buttons of a customise grid, turn their visual
 * state into a short string such as "US N L", and read the texture on a plane model. This lets one
 * assert cover a whole grid or skin. The tests follow prizes from box opening through duplicate XP
 * and equipping, then into the hangar grids, the camera orbit, and the skins and crosshair worn in
 * a mission.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Loot boxes, cosmetics, the hangar and customisation.</summary>
public class RewardsAndHangarTests : GameTest
{
    // ------------------------------------------------------------------ helpers

    static bool IsNew(UIButtonSetVisualStatus status) => status.newItemImage.gameObject.activeSelf;

    /// <summary>Status of each shown button of a grid: L locked, N new, U unlocked, plus S if selected.</summary>
    static string Statuses(UIPlaneCustomizeGrid grid)
    {
        List<string> result = new List<string>();
        // Reads each shown button's images. The lock image is checked before the new badge, so a
        // locked item shows as L even if it is marked new.
        foreach (UIButtonSetVisualStatus status in Buttons(grid).Select(b => b.GetComponent<UIButtonSetVisualStatus>()))
            result.Add((status.isLockedImage.gameObject.activeSelf ? "L" : IsNew(status) ? "N" : "U") + (status.isSelectedImage.gameObject.activeSelf ? "S" : ""));
        // Joined with spaces, e.g. "US N L": the first item is owned and selected, the second is
        // new, the third is locked.
        return string.Join(" ", result);
    }

    static List<Button> Buttons(UIPlaneCustomizeGrid grid)
    {
        List<Button> buttons = new List<Button>();
        // Only active children count, in hierarchy order, so the indexes match the grid as it is
        // shown.
        foreach (Transform child in grid.CustomizationGrid.transform)
            if (child.gameObject.activeSelf)
                buttons.Add(child.GetComponent<Button>());
        return buttons;
    }

    static string SkinOn(GameObject model)
    {
        // Returns the name of the main texture on the first material of the first target renderer,
        // or null when none is set.
        Texture texture = model.GetComponent<PlaneSkinController>().targetRenderers[0].materials[0].GetTexture("_MainTex");
        return texture == null ? null : texture.name;
    }

    static string Text(string key) => LanguageManager.Instance.GetTranslation(key);

    /// <summary>Saves an item's status: Own("crosshairs", "NONE", "crosshair_2", ...); skins by plane.</summary>
    static void Own(string type, string plane, string name, RewardManager.UnlockStatus status)
    {
        // The UnlockStatus is stored as an int; non-skin items use "NONE" as the plane.
        SecurePlayerPrefs.SetInt("reward_" + type + "_" + plane + "_" + name, (int)status);
    }

    static UIPlaneDisplayController Hangar(string side)
    {
        MenuActions.PickMission(side, 1);
        // Two frames let the hangar set up its planes and its camera.
        EngineHost.RunFrames(2);
        return MenuScene.Last.hangar;
    }

    // ------------------------------------------------------------------ loot box count and badges

    [Fact]
    public void LootBoxCountIsSavedAndTheBadgeIsNewWhileBoxesAreLeft()
    {
        Play.Menu();
        MenuObjects menu = MenuScene.Last;
        // The menu's loot box button, whose new badge shows while boxes are left.
        UIButtonSetVisualStatus badge = Object.FindObjectOfType<UILootboxAvailable>().uIButtonSetVisualStatus;
        Assert.Equal(0, GameSettings.Instance.LootboxCount);
        Assert.False(IsNew(badge));

        menu.lootbox.AddLootBox(2);
        Assert.Equal(2, GameSettings.Instance.LootboxCount);
        Assert.True(IsNew(badge));
        badge.GetComponent<Button>().Click();                        // the box screen shows them
        Assert.Equal("2", menu.lootbox.lootBoxCountText.text);
        Assert.False(menu.lootbox.noLootBoxAvailable.activeSelf);
        // 2 to 1: the badge stays on.
        menu.lootbox.DecreaseLootBox();
        Assert.True(IsNew(badge));
        // 1 to 0: the badge goes off.
        menu.lootbox.DecreaseLootBox();
        Assert.False(IsNew(badge));

        menu.lootbox.AddLootBox(3);
        // 0 + 3, read back after the store is reloaded.
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.Equal(3, GameSettings.Instance.LootboxCount);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ open a loot box

    [Fact]
    public void BoxesOneAndTwoGiveTheStartingPlanesSkinsThenARandomItem()
    {
        Play.Menu();
        UILootboxController box = MenuScene.Last.lootbox;
        UILootboxRenderPlaneReward prizeRig = box.uILootboxRenderPlaneReward;
        MenuActions.OpenMenu("LootBox");
        // With 0 boxes the tap neither plays the final open animation nor counts an opening.
        box.TappedLootBox();                                          // no box: the tap does nothing
        Assert.NotEqual(box.finalTapLootBoxAnimationName, box.openLootBoxAnimator.GetPlayingState(0));
        Assert.Equal(0, GameSettings.Instance.LootboxOpenedCount);
        box.AddLootBox(3);

        MenuActions.OpenLootBox();
        // 3 − 1 boxes left, one opened.
        Assert.Equal((2, 1), (GameSettings.Instance.LootboxCount, GameSettings.Instance.LootboxOpenedCount));
        // Only the first word of the translated name is compared; the texture check below accepts
        // any Strutter skin.
        Assert.StartsWith(Text("skin_sopwith_strutter_1").Split(' ')[0], box.itemDisplayNameText.text);
        Assert.Equal(Text("skins"), box.itemDisplayPlaneText.text);
        Assert.True(box.planeDisplayImage.enabled);
        GameObject strutter = prizeRig.planeStoreData[(int)PlaneModelType.SOPWITH_STRUTTER - 1].modelToDisplayInStore;
        Assert.True(strutter.activeSelf);
        Assert.StartsWith("skin_sopwith_strutter_", SkinOn(strutter));
        // Which reveal plays depends on whether the prize was already owned.
        Assert.Equal(box.isDuplicate ? "LootBox_Duplicate" : "LootBox_PrizeRevealed", box.prizeRevealedAnimator.GetPlayingState(0));
        string rarity = box.animatorRareity.GetPlayingState(0);
        // Common prizes get commonColor, and every other rarity gets rareColor.
        Assert.Equal(rarity == "LootboxEffect_Common" ? box.commonColor : box.rareColor, box.imageBackground.color);
        Assert.False(box.openBoxButton.interactable); // until the prize window is closed
        box.ClosePrizeViewWindow();

        MenuActions.OpenLootBox();
        GameObject fokker = prizeRig.planeStoreData[(int)PlaneModelType.FOKKER_III - 1].modelToDisplayInStore;
        Assert.True(fokker.activeSelf && !strutter.activeSelf);
        Assert.StartsWith("skin_fokker_iii_", SkinOn(fokker));
        box.ClosePrizeViewWindow();

        // The third box draws from the whole catalogue (duplicates give XP: a level-up adds a box)
        MenuActions.OpenLootBox();
        // All three boxes are opened, and each level-up from duplicate XP adds one box, so the
        // boxes left equal the levels gained since level 1.
        int boxesLeft = ExperienceManager.Instance.currentPlayerLevel - 1;
        Assert.Equal(boxesLeft, GameSettings.Instance.LootboxCount);
        Assert.Equal(3, GameSettings.Instance.LootboxOpenedCount);
        Assert.NotEqual("", box.itemDisplayNameText.text);
        box.ClosePrizeViewWindow();
        Assert.Equal(boxesLeft == 0, box.noLootBoxAvailable.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ prize window

    [Fact]
    public void ADuplicateGivesItsXPWithTheBarAndTheLevelUpPopup()
    {
        Play.Menu();
        UILootboxController box = MenuScene.Last.lootbox;
        ExperienceManager xp = ExperienceManager.Instance;
        // Together with the free first skin, both Strutter skins are owned, so the first box is a
        // duplicate.
        Own("skins", "SOPWITH_STRUTTER", "skin_sopwith_strutter_2", RewardManager.UnlockStatus.notNew); // both owned
        // 5 XP short of level 2; the shown value is set too, so the bar counts up from there.
        xp.currentXP = xp.currentXPVisual = xp.GetNextLevelReqXP(1) - 5;
        box.AddLootBox(1);

        MenuActions.OpenLootBox();
        Assert.True(box.isDuplicate && box.duplicateObject.activeSelf);
        Assert.Equal("LootBox_Duplicate", box.prizeRevealedAnimator.GetPlayingState(0));
        // The text reads "+Nxp"; trimming those marks from both ends leaves N.
        int gained = int.Parse(box.duplicateTextDisplay.text.Trim('+', 'x', 'p'));
        Assert.True(gained == 20 || gained == 50, box.duplicateTextDisplay.text);
        Assert.Equal(2, xp.currentPlayerLevel);                      // given at once
        // For example, 20 gained leaves 15 after the 5 that were needed.
        Assert.Equal(gained - 5, xp.currentXP);

        // The bar counts up, the pitch rising, then the level-up popup opens
        float firstPitch = -1f;
        // Runs up to 300 frames while the shown level catches up, keeping the pitch of the first
        // sound heard.
        for (int i = 0; i < 300 && xp.currentPlayerLevelVisual < 2; i++)
        {
            EngineHost.RunFrame();
            if (firstPitch < 0f && box.audioSource.isPlaying)
                firstPitch = box.audioSource.pitch;
        }
        Assert.Equal(2, xp.currentPlayerLevelVisual);
        // Then waits for the level-up popup's intro.
        for (int i = 0; i < 300 && UILevelUpScreenController.Instance.animator.GetPlayingState(0) != "LevelUp_Intro"; i++)
            EngineHost.RunFrame();
        Assert.Equal("+" + gained + "xp", box.xPEarnedDuringMissionText.text);
        Assert.Equal(xp.currentXP + "/" + xp.GetNextLevelReqXP(2), box.xPTotalEarned.text);
        Assert.Equal("3", box.PlayerLevelNext.text);
        // The count-up sound starts at a pitch from 0.5 up to 1.5.
        Assert.True(firstPitch >= 0.5f && firstPitch < 1.5f);
        Assert.Equal("LevelUp_Intro", UILevelUpScreenController.Instance.animator.GetPlayingState(0));
        Assert.False(box.audioSource.isPlaying);

        // Close: the boxes are back, with the box the level-up gave
        box.ClosePrizeViewWindow();
        Assert.True(box.openBoxButton.interactable && box.backButton.interactable);
        Assert.Equal("Lootbox_3d_Close", box.openLootBoxAnimator.GetPlayingState(0));
        Assert.Equal("LootBox_OutrofromPrize", box.prizeRevealedAnimator.GetPlayingState(0));
        // This is the box from the level-up; the opened box is gone.
        Assert.Equal(1, GameSettings.Instance.LootboxCount);
        // The box background goes back to its first sprite.
        Assert.Same(box.LootboxBackgroundSprites[0], box.LootboxBackgroundImage.sprite);
        Assert.False(box.noLootBoxAvailable.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void EquipEquipsThePrizeAndReturnsToTheBoxes()
    {
        Play.Menu();
        UILootboxController box = MenuScene.Last.lootbox;
        RewardManager rewards = RewardManager.Instance;
        // The first box gives a Strutter skin, and closing its window lets the second box open.
        box.AddLootBox(3);
        MenuActions.OpenLootBox();
        box.ClosePrizeViewWindow();
        MenuActions.OpenLootBox();                                    // a Fokker E.III skin
        string won = box.itemDisplayNameText.text;

        // Equipping saves the item's display name under the plane's equipped key and marks the
        // item viewed.
        box.EquipItem();
        RewardManager.RewardObject equipped = rewards.CurrentlySelectedReward(RewardManager.TypeOfReward.skins, PlaneModelType.FOKKER_III);
        // The name shown is the translation of the equipped item's display name.
        Assert.Equal(won, Text(equipped.displayName));
        Assert.Equal(equipped.displayName, SecurePlayerPrefs.GetString("reward_equipped_skins_FOKKER_III"));
        Assert.Equal((int)RewardManager.UnlockStatus.notNew, rewards.GetItemUnlockStatus(equipped));
        Assert.True(box.openBoxButton.interactable);
        Assert.Equal("LootBox_OutrofromPrize", box.prizeRevealedAnimator.GetPlayingState(0));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ reward lists and equip

    [Fact]
    public void GridsShowEachItemsStatusAndAClickOnAnOwnedItemEquipsIt()
    {
        Play.Menu();
        // crosshair_2 is owned but not yet viewed; crosshair_3 stays locked.
        Own("crosshairs", "NONE", "crosshair_2", RewardManager.UnlockStatus.isNew);
        UIPlaneDisplayController hangar = Hangar("B");
        hangar.GoToCustomizeView();
        hangar.uIPlaneCategoryController.SetCrosshairState();
        EngineHost.RunFrames(1);
        UIPlaneCustomizeGrid crosshairs = hangar.uIPlaneCustomizeGrid[1];
        // crosshair_1 is owned and selected, crosshair_2 is new, crosshair_3 is locked.
        Assert.Equal("US N L", Statuses(crosshairs));
        // The new-content flags of the three category buttons.
        Assert.Equal(new[] { true, false, true }, hangar.uIPlaneNewContentAvailable.Select(b => IsNew(b.uIButtonSetVisualStatus)));
        List<Button> buttons = Buttons(crosshairs);
        Assert.Equal(1f, buttons[0].transform.localScale.x);           // the previewed one
        Assert.Equal(0.8f, buttons[1].transform.localScale.x);

        // Clicking an owned item equips it and clears its new badge, and all three category flags
        // go off.
        buttons[1].Click();
        Assert.Equal("crosshair_2", RewardManager.Instance.CurrentlySelectedCrosshair().displayName);
        Assert.Equal("U US L", Statuses(crosshairs));
        Assert.Equal(new[] { false, false, false }, hangar.uIPlaneNewContentAvailable.Select(b => IsNew(b.uIButtonSetVisualStatus)));

        // A locked item is only previewed, not equipped
        buttons[2].Click();
        Assert.Equal("crosshair_2", RewardManager.Instance.CurrentlySelectedCrosshair().displayName);
        Assert.Equal("U US L", Statuses(crosshairs));
        // After a reload, the equipped choice is still there, so it was saved.
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.Equal("crosshair_2", SecurePlayerPrefs.GetString("reward_equipped_crosshairs_NONE"));

        // The skins grid follows the plane shown
        hangar.uIPlaneCategoryController.SetPaintState();
        Assert.Equal("US L", Statuses(hangar.uIPlaneCustomizeGrid[0]));
        Own("skins", "SOPWITH_PUP", "skin_sopwith_pup_2", RewardManager.UnlockStatus.isNew);
        // Moving to the Pup rebuilds the skin grid, which shows the skin just owned as new.
        hangar.RightArrow();
        Assert.Equal("US N", Statuses(hangar.uIPlaneCustomizeGrid[0]));
        Assert.True(IsNew(hangar.uIPlaneNewContentAvailable[1].uIButtonSetVisualStatus));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ equipped cosmetics shown

    [Fact]
    public void TheEquippedPilotIconIsOnThePortraits()
    {
        Play.Menu();
        UIPilotUpgradeIconApply[] portraits = Object.FindObjectsOfType<UIPilotUpgradeIconApply>();
        Assert.NotEmpty(portraits);
        // Every portrait shows the default icon.
        Assert.All(portraits, p => Assert.Equal("icon_1", p.pilotPhotoImage.sprite.texture.name));

        Own("icons", "NONE", "icon_3", RewardManager.UnlockStatus.isNew);
        MenuActions.OpenMenu("Pilot");
        EngineHost.RunFrames(1);
        UIPlaneCustomizeGrid icons = Object.FindObjectOfType<UIPilotUpgradeIconRefresh>().uIPlaneCustomizeGrid;
        // The third button is icon_3, owned but new; clicking it equips it on every portrait.
        Buttons(icons)[2].Click();
        Assert.All(Object.FindObjectsOfType<UIPilotUpgradeIconApply>(), p => Assert.Equal("icon_3", p.pilotPhotoImage.sprite.texture.name));
        Assert.Equal("U L US", Statuses(icons));

        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void InAMissionThePlayerWearsTheEquippedSkinAndCrosshairAndAIPlanesACommonSkin()
    {
        // Saved before the mission loads, so the player's plane and crosshair are set up from
        // them.
        Own("skins", "SOPWITH_STRUTTER", "skin_sopwith_strutter_2", RewardManager.UnlockStatus.notNew);
        SecurePlayerPrefs.SetString("reward_equipped_skins_SOPWITH_STRUTTER", "skin_sopwith_strutter_2");
        Own("crosshairs", "NONE", "crosshair_3", RewardManager.UnlockStatus.notNew);
        SecurePlayerPrefs.SetString("reward_equipped_crosshairs_NONE", "crosshair_3");
        SecurePlayerPrefs.Save();

        Play.Mission("B", 1);
        PlaneSkinController playerSkin = CoreScene.Last.playerPlane.GetComponentInChildren<PlaneSkinController>();
        Assert.Equal(PlaneModelType.SOPWITH_STRUTTER, playerSkin.planeType);
        Assert.Equal("skin_sopwith_strutter_2", SkinOn(playerSkin.gameObject));
        Assert.Equal("crosshair_3", Object.FindObjectOfType<CrosshairSetGraphics>().GetComponent<Image>().sprite.texture.name);

        // Waits up to 200 frames for the first enemy to appear.
        for (int i = 0; i < 200 && PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY).Count == 0; i++)
            EngineHost.RunFrame();
        AIPlaneEntity enemy = PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY)[0];
        PlaneSkinController enemySkin = enemy.GetComponentInChildren<PlaneSkinController>();
        // AI planes wear their type's first skin, e.g. skin_sopwith_pup_1.
        Assert.Equal("skin_" + enemySkin.planeType.ToString().ToLowerInvariant() + "_1", SkinOn(enemySkin.gameObject));
    }

    // ------------------------------------------------------------------ hangar shows a side's planes

    [Fact]
    public void ChoosingASideShowsItsPlanesAtTheLastOneUsed()
    {
        Play.Menu();
        UIPlaneDisplayController hangar = MenuScene.Last.hangar;
        // Saved before the German hangar opens, so the hangar starts at this plane.
        PlayerPrefs.SetString("LastGPlaneUsed", "ALBATROS_I");
        ExperienceManager.Instance.PlayerLevelUp();                  // level 2 unlocks no plane the hangars lack

        Hangar("G");
        Assert.Equal("PlaneSelect", UIManager.Instance.currentState);
        Assert.False(hangar.IsInBritishVeiw());
        Assert.Equal(2, hangar.index);
        Assert.Equal(PlaneModelType.ALBATROS_I, hangar.GetCurrentPlane());
        Assert.All(hangar.germanPlanes, p => Assert.True(p.modelToDisplayInStore.activeSelf));
        Assert.All(hangar.britishPlanes, p => Assert.False(p.modelToDisplayInStore.activeSelf));
        // The camera parent sits at the anchor of the plane shown, and the camera has reached its
        // follow point.
        Assert.Equal(hangar.planeAnchors[2].localPosition, hangar.cameraParent.localPosition);
        Assert.Equal(hangar.cameraFollow.position, hangar.cameraTransform.position);

        // Back to mission select before picking the British side.
        MenuActions.OpenMenu("LevelSelect");
        Hangar("B");
        Assert.Equal(PlaneModelType.SOPWITH_STRUTTER, hangar.GetCurrentPlane());
        Assert.True(hangar.startButton.activeSelf);
        Assert.True(hangar.britishPlanes[0].modelToDisplayInStore.activeSelf && !hangar.germanPlanes[0].modelToDisplayInStore.activeSelf);
        Assert.Equal(hangar.planeAnchors[0].localPosition, hangar.cameraParent.localPosition);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ browse planes

    [Fact]
    public void ArrowsWrapSaveThePlaneAndShowWhetherItCanBeFlown()
    {
        Play.Menu();
        UIPlaneDisplayController hangar = Hangar("B");

        // From index 0 to index 1.
        MenuActions.BrowsePlanes(1);
        Assert.Equal(PlaneModelType.SOPWITH_PUP, hangar.GetCurrentPlane());
        Assert.Equal("SOPWITH_PUP", PlayerPrefs.GetString("LastBPlaneUsed"));
        Assert.Equal(PlaneManager.Instance.GetPlaneDisplayName(PlaneModelType.SOPWITH_PUP), hangar.planeNameTexts[0].text);
        Assert.Equal("skin_sopwith_pup_1", SkinOn(hangar.britishPlanes[1].modelToDisplayInStore));
        Assert.False(hangar.startButton.activeSelf);                  // not owned: the locked button
        Assert.True(hangar.planeNotUnlockedButton.activeSelf);
        MenuActions.StartMission();                                   // the hidden Start refuses the tap
        Assert.False(MenuScene.Last.loadingScreen.gameObject.activeSelf);
        Assert.Equal(hangar.planeAnchors[1].localPosition, hangar.cameraParent.localPosition);
        // Thirty frames for the stat bars to fill from the plane's stats.
        EngineHost.RunFrames(30);
        Assert.True(hangar.uIPlaneStatsDisplay.All(s => s.imageBar.fillAmount > 0f));

        // Going back two from index 1 wraps to 4, the last of the five British planes.
        MenuActions.BrowsePlanes(-2);                                 // wraps to the last plane
        Assert.Equal(4, hangar.index);
        Assert.Equal("BRISTOL", PlayerPrefs.GetString("LastBPlaneUsed"));
        MenuActions.BrowsePlanes(1);                                  // and back to the first
        Assert.Equal(PlaneModelType.SOPWITH_STRUTTER, hangar.GetCurrentPlane());
        Assert.True(hangar.startButton.activeSelf);
        Assert.False(hangar.planeNotUnlockedButton.activeSelf);

        // A just-unlocked plane plays its unlock once, then is owned
        SecurePlayerPrefs.SetInt("SOPWITH_PUP", 2);
        MenuActions.BrowsePlanes(1);
        Assert.Equal("UnlockNewPlane", hangar.uIAnimator.GetPlayingState(1));
        Assert.True(hangar.planeUnlockedParticles.activeSelf);
        Assert.True(hangar.startButton.activeSelf);
        Assert.True(PlaneUnlockManager.Instance.IsPlaneUnlocked(PlaneModelType.SOPWITH_PUP));
        // Leaving and coming back shows the plane as plainly owned, with no particles.
        MenuActions.BrowsePlanes(-1);
        MenuActions.BrowsePlanes(1);
        Assert.False(hangar.planeUnlockedParticles.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ orbit the hangar camera

    [Fact]
    public void DraggingOrbitsTheCameraRoundThePlaneAndReleasingStopsIt()
    {
        Play.Menu();
        UIPlaneDisplayController hangar = Hangar("B");
        UIPlaneRotatePlane area = Object.FindObjectOfType<UIPlaneRotatePlane>();
        Transform camera = hangar.cameraTransform;
        // The camera looks at this point, and the orbit keeps its distance from it.
        Vector3 pivot = Object.FindObjectOfType<CameraFollow>().gameObjectToLookat.transform.position;
        // Sixty frames let the camera settle first.
        EngineHost.RunFrames(60);
        Vector3 before = camera.position;

        // A 300-pixel horizontal drag.
        area.OnDrag(new PointerEventData(new Vector2(500f, 300f)));
        area.OnDrag(new PointerEventData(new Vector2(800f, 300f)));
        EngineHost.RunFrames(60);
        Vector3 turned = camera.position;
        Assert.True(Vector3.Distance(before, turned) > 3f);
        // The same distance, to 0 decimals: the camera turns around the pivot rather than moving
        // toward it.
        Assert.Equal(Vector3.Distance(before, pivot), Vector3.Distance(turned, pivot), 0);  // round the plane

        area.OnPointerUp(new PointerEventData(new Vector2(800f, 300f)));
        // After the release, a new drag starts from its own touch point, so the jump from 800 to
        // 100 is not read as a drag.
        area.OnDrag(new PointerEventData(new Vector2(100f, 300f)));     // a new drag starts where it touches
        EngineHost.RunFrames(30);
        Assert.True(Vector3.Distance(turned, camera.position) < 0.5f);   // stays where it was turned to
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ customise view

    [Fact]
    public void PaintAndCrosshairViewsPreviewTheChosenItemAndLeavingRestoresTheDefault()
    {
        Play.Menu();
        UIPlaneDisplayController hangar = Hangar("B");
        UIPlaneCategoryController categories = hangar.uIPlaneCategoryController;
        CameraFollow camera = Object.FindObjectOfType<CameraFollow>();

        // The paint category opens first: its list is shown, its button is disabled, and the
        // camera moves to its target.
        hangar.GoToCustomizeView();
        Assert.Equal("Customize_Intro", hangar.uIAnimator.GetPlayingState(0));
        Assert.True(categories.paintState.scrollToSetActive.activeSelf && !categories.paintState.categoryButton.interactable);
        Assert.Same(categories.paintState.cameraTargetPos, camera.gameObjectToFollow);
        Assert.Equal(Text("skin_sopwith_strutter_1"), hangar.rewardNameText.text);
        Assert.False(hangar.displayUnlockThroughtLootBoxes.activeSelf);

        // The second skin is locked, so clicking only previews it on the model and shows the
        // loot-box hint, the lock warning and a gray title.
        Buttons(hangar.uIPlaneCustomizeGrid[0])[1].Click();          // a locked skin: preview and hint
        Assert.Equal("skin_sopwith_strutter_2", SkinOn(hangar.britishPlanes[0].modelToDisplayInStore));
        Assert.Equal(Text("skin_sopwith_strutter_2"), hangar.rewardNameText.text);
        Assert.True(hangar.displayUnlockThroughtLootBoxes.activeSelf && hangar.lockWarning.activeSelf);
        Assert.Equal(Color.gray, hangar.tintOfTitleBackground.color);

        // Switching category swaps which list and button are active, and undoes the skin preview.
        categories.SetCrosshairState();
        Assert.True(categories.crosshairState.scrollToSetActive.activeSelf && !categories.paintState.scrollToSetActive.activeSelf);
        Assert.True(categories.paintState.categoryButton.interactable && !categories.crosshairState.categoryButton.interactable);
        Assert.Same(categories.crosshairState.cameraTargetLookat, camera.gameObjectToLookat);
        Assert.True(hangar.crosshairStoreDisplay.enabled);
        Assert.Equal(Text("crosshair_1"), hangar.rewardNameText.text);
        Assert.Equal("skin_sopwith_strutter_1", SkinOn(hangar.britishPlanes[0].modelToDisplayInStore)); // preview undone
        // One frame lets the crosshair grid fill.
        EngineHost.RunFrames(1);
        Buttons(hangar.uIPlaneCustomizeGrid[1])[2].Click();
        Assert.Equal("crosshair_3", hangar.crosshairStoreDisplay.sprite.texture.name);
        Assert.True(hangar.displayUnlockThroughtLootBoxes.activeSelf);

        // Leaving hides both lists, returns the camera to the default target and hides the
        // crosshair preview.
        hangar.ExitCustomizeView();
        Assert.Equal("Customize_Outro", hangar.uIAnimator.GetPlayingState(0));
        Assert.False(categories.paintState.scrollToSetActive.activeSelf || categories.crosshairState.scrollToSetActive.activeSelf);
        Assert.Same(categories.defaultState.cameraTargetPos, camera.gameObjectToFollow);
        Assert.False(hangar.crosshairStoreDisplay.enabled);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ rules the rewards rest on

    [Fact]
    public void TheFreeItemIsEquippedUntilAnOwnedOneIsAndALockedOneNeverIs()
    {
        Play.Menu();
        RewardManager rewards = RewardManager.Instance;
        // Lists are found by type name; for skins the plane name is appended, and an unknown name
        // gives null.
        RewardManager.RewardObject[] crosshairs = rewards.GetTypeOfReward("crosshairs");
        Assert.Null(rewards.GetTypeOfReward("skinsNO_SUCH_PLANE"));
        // The first crosshair is free: it is owned and already viewed.
        Assert.Equal((int)RewardManager.UnlockStatus.notNew, rewards.GetItemUnlockStatus(crosshairs[0]));
        Assert.False(rewards.AreAnyItemNeedToBeViewed("crosshairs"));
        SecurePlayerPrefs.SetString("reward_equipped_crosshairs_NONE", "crosshair_2");
        Assert.Same(crosshairs[0], rewards.CurrentlySelectedCrosshair()); // a saved choice not owned is ignored

        Own("crosshairs", "NONE", "crosshair_2", RewardManager.UnlockStatus.isNew);
        Assert.True(rewards.AreAnyItemNeedToBeViewed("crosshairs"));
        // Now that crosshair_2 is owned, the saved choice of it takes effect.
        Assert.Same(crosshairs[1], rewards.CurrentlySelectedCrosshair());
        // Equipping marks the item viewed.
        rewards.EquipItem(crosshairs[1]);
        Assert.False(rewards.AreAnyItemNeedToBeViewed("crosshairs"));

        // Skins are per plane: equipping one plane's skin leaves the others alone
        Own("skins", "BRISTOL", "skin_bristol_2", RewardManager.UnlockStatus.notNew);
        rewards.EquipItem(rewards.GetTypeOfReward("skinsBRISTOL")[1]);
        Assert.Equal("skin_bristol_2", rewards.CurrentlySelectedReward(RewardManager.TypeOfReward.skins, PlaneModelType.BRISTOL).displayName);
        Assert.Equal("skin_sopwith_pup_1", rewards.CurrentlySelectedReward(RewardManager.TypeOfReward.skins, PlaneModelType.SOPWITH_PUP).displayName);
        // Crosshairs are shared by all planes: asking with any plane returns the same choice.
        Assert.Same(crosshairs[1], rewards.CurrentlySelectedReward(RewardManager.TypeOfReward.crosshairs, PlaneModelType.BRISTOL));
        Assert.Empty(EngineHost.ScriptExceptions);
    }
}
