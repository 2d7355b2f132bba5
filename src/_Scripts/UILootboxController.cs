/*
 * Runs the lootbox screen: it keeps the box count in GameSettings, spends one box per tap and asks
 * RewardManager to unlock an item, then shows the revealed reward with rarity tints, sounds and
 * animations. For a duplicate reward, the XP given back is counted up on a progress bar frame by
 * frame in Update, advancing ExperienceManager's visual XP and level. SetDuplicateDisplay must run
 * before DisplayIfDuplicate, because it resets the counters and target total that Update reads
 * once DisplayIfDuplicate sets animateDupBar. ClosePrizeViewWindow ends the count and re-enables
 * the buttons that TappedLootBox disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILootboxController : MonoBehaviour
{
    /// <summary>
    /// Set by Start; until then the getter falls back to searching the scene for the first instance
    /// it finds.
    /// </summary>
    private static UILootboxController instance;
    public static UILootboxController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (UILootboxController)FindObjectOfType(typeof(UILootboxController));
            }
            return instance;
        }
    }

    private ExperienceManager experienceManager;
    private UILevelUpScreenController uILevelUpScreenController;
    /// <summary>
    /// XP-per-second rate of the duplicate count-up; it starts at 2 and grows by timerSpeedRate
    /// each time a whole chunk of XP is shown.
    /// </summary>
    private float timerSpeed = 2;
    private float timerSpeedRate = 1;
    /// <summary>
    /// Fractional XP built up between frames; it is cleared each time a chunk is shown, so any
    /// remainder after rounding is dropped.
    /// </summary>
    private float increasedXP;

    /// <summary>
    /// total is the XP to show for a duplicate, and totalTemp is how much has been shown so far.
    /// </summary>
    private float total;
    private float totalTemp;
    /// <summary>
    /// Makes sure ShowLevelUpScreen is called only once after each finished count-up.
    /// </summary>
    private bool hasShowLevelUp = false;

    public Text lootBoxCountText;
    public Text itemDisplayNameText;
    public Text itemDisplayPlaneText;

    public Text dupilcateText;

    public Image itemDisplayImage;
    public Image planeDisplayShine;
    public RawImage planeDisplayImage;

    public GameObject duplicateObject;
    public Text duplicateTextDisplay;

    public Animator animatorRareity;
    public AudioSource audioSource;

    public GameObject noLootBoxAvailable;

    public Animator openLootBoxAnimator;

    public Animator prizeRevealedAnimator;
    public Animator NoLootboxFadeAnimator;

    public string[] tapLootBoxAnimationName;
    public string finalTapLootBoxAnimationName;

    public Button openBoxButton;
    public Button backButton;
    public GameObject buyPlaneButton;
    public UIPilotUpgradeLevelDisplayIcon uIPilotUpgradeLevelDisplayIconBuyPlane;
    public Button equipeItemButton;

    public Text xPEarnedDuringMissionText;
    public UIPilotUpgradeLevelDisplayIcon uIPilotUpgradeLevelDisplayIcon;
    public UILootboxRenderPlaneReward uILootboxRenderPlaneReward;
    public Text PlayerLevelNext;
    public Text xPTotalEarned;
    public Image PlayerLevelProgressBar;
    private bool animateDupBar = false;

    public Color commonColor;
    public Color rareColor;
    public Color epicColor;
    public Color legendaryColor;

    public AudioSource commonAudio;
    public AudioSource rareAudio;
    public AudioSource epicAudio;
    public AudioSource legendaryAudio;

    public Image[] arrayOfImagesToTint;
    public Text[] arrayOfTextToTint;

    public Sprite commonImage;
    public Sprite rareImage;
    public Sprite epicImage;
    public Sprite legendaryImage;
    public Image imageBackground;
    public Image LootboxBackgroundImage;
    public Sprite[] LootboxBackgroundSprites;
    private RewardManager rewardManager;
    private RewardManager.RewardObject rewardItem;
    public bool isDuplicate = false;

    private UILootboxAvailable[] uILootboxAvailable;

    private bool showingPrize = false;

    // Use this for initialization
    void Start()
    {
        // Overwrites any instance the lazy getter found, so this component becomes the singleton.
        instance = this;
        this.rewardManager = RewardManager.Instance;
        this.experienceManager = ExperienceManager.Instance;
        this.uILevelUpScreenController = UILevelUpScreenController.Instance;
        Refresh();
        DisplayIfLootboxAvailable();
    }

    // Update is called once per frame
    void Update()
    {
        if (animateDupBar)
        {
            // Example: with timerSpeed 2 and frames of 0.1s, increasedXP reaches 1.0 after five
            // frames. One XP is then shown and timerSpeed becomes 2 + timerSpeedRate, so later
            // chunks come faster and can be larger than 1.
            if (totalTemp < total)
            {
                // Cleared on every counting frame, so that when the count finishes the level-up
                // screen is shown once.
                hasShowLevelUp = false;
                increasedXP += Time.unscaledDeltaTime * timerSpeed;
                if (increasedXP >= 1)
                {
                    int temp = Mathf.RoundToInt(increasedXP);
                    increasedXP = 0;
                    experienceManager.IncreaseXPVisual(temp);
                    StartPlayingXPAudio();
                    // The chunk is not clamped, so totalTemp can pass total. For that reason the
                    // end test uses >=.
                    totalTemp += temp;
                    timerSpeed += timerSpeedRate;

                    if (totalTemp >= total)
                    {
                        // Snaps the visual values to the real XP and level, so rounding in the
                        // chunks cannot leave the bar off from the stored values.
                        experienceManager.currentXPVisual = experienceManager.currentXP;
                        experienceManager.currentPlayerLevelVisual = experienceManager.currentPlayerLevel;
                    }
                    UpdateDisplay();
                }
            }
            else
            {
                StopPlayingXPAudio();

                if (!hasShowLevelUp)
                {
                    this.uILevelUpScreenController.ShowLevelUpScreen();
                    hasShowLevelUp = true;
                }
            }
        }
    }

    public void StartPlayingXPAudio()
    {
        // Pitch rises with how full the bar is: 30 of 60 XP gives 0.5 + 0.5 = 1.0, and an empty
        // bar gives 0.5.
        audioSource.pitch = ((float)experienceManager.currentXPVisual / (float)experienceManager.GetNextLevelReqXP(experienceManager.currentPlayerLevelVisual)) + 0.5f;

        if (audioSource.enabled && !audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    public void StopPlayingXPAudio()
    {
        if (audioSource.enabled && audioSource.isPlaying)
        {
            audioSource.Stop();
        }
    }

    public void UpdateDisplay()
    {
        // Always shows the full amount being given back, not the part counted so far.
        this.xPEarnedDuringMissionText.text = "+"+total.ToString()+"xp";

        this.uIPilotUpgradeLevelDisplayIcon.Refresh(this.experienceManager.currentPlayerLevelVisual);

        this.PlayerLevelNext.text = (this.experienceManager.currentPlayerLevelVisual + 1).ToString();
        this.xPTotalEarned.text = this.experienceManager.currentXPVisual.ToString() + "/" + this.experienceManager.GetNextLevelReqXP(this.experienceManager.currentPlayerLevelVisual).ToString();
        // The bar fill and the "current/required" text use the same values. For example, 40 of 100
        // gives "40/100" and a fill of 0.4.
        this.PlayerLevelProgressBar.fillAmount = (float)this.experienceManager.currentXPVisual / (float)this.experienceManager.GetNextLevelReqXP(this.experienceManager.currentPlayerLevelVisual);
    }

    public void Refresh()
    {
        this.lootBoxCountText.text = GetLootBoxCount().ToString();
    }


    public void UpdateNoLootBoxMessage()
    {
        // Index 1 of LootboxBackgroundSprites is the empty-state background and index 0 the normal
        // one, so the array needs at least two entries. Playing at layer 0, time 0 restarts the
        // fade state from its start.
        this.noLootBoxAvailable.SetActive(false);

        if (IsNoLootBoxAvailable())
        {
            this.noLootBoxAvailable.SetActive(true);
            LootboxBackgroundImage.sprite = LootboxBackgroundSprites[1];
            NoLootboxFadeAnimator.Play("NoLootboxAvailable", 0, 0);
        }
        else
        {
            this.noLootBoxAvailable.SetActive(false);
            LootboxBackgroundImage.sprite = LootboxBackgroundSprites[0];
            NoLootboxFadeAnimator.Play("LootboxAvailable", 0, 0);
        }
    }

    public int GetLootBoxCount()
    {
        return GameSettings.Instance.LootboxCount;
    }

    public void AddLootBox(int AmountOfLootBoxes)
    {
        // The result is not clamped, so a negative amount lowers the count.
        GameSettings.Instance.LootboxCount = GetLootBoxCount() + AmountOfLootBoxes;
        DisplayIfLootboxAvailable();
    }

    public void DecreaseLootBox()
    {
        // This does not check the count itself. TappedLootBox checks availability before it gets
        // here through OpenLootBox.
        GameSettings.Instance.LootboxCount = GetLootBoxCount() - 1;
        DisplayIfLootboxAvailable();
    }


    public bool IsNoLootBoxAvailable()
    {
        // Zero or a negative count both count as having no boxes.
        if (GetLootBoxCount() <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads GameSettings directly, so callers can check without a scene instance.
    /// </summary>
    public static bool IsNoLootBoxAvailableStatic()
    {
        if (GameSettings.Instance.LootboxCount <= 0)
        {
            return true;
        }

        return false;
    }

    public void EquipItem()
    {
        // Equips the reward last passed to DisplayOpennedLootBox.
        this.rewardManager.EquipItem(rewardItem);
        ClosePrizeViewWindow();
    }

    public void TappedLootBox()
    {
        if (!IsNoLootBoxAvailable())
        {
            // Locked until ClosePrizeViewWindow, so a box cannot be opened again or the screen
            // left while a reward is shown.
            this.openBoxButton.interactable = false;
            this.backButton.interactable = false;

            this.openLootBoxAnimator.Play(finalTapLootBoxAnimationName);
            OpenLootBox();
        }

        return;
    }

    public void OpenLootBox()
    {
        // The opened count is raised before CheckIfShouldFixRewards reads it. A fixed reward is
        // set before UnlockRandomItem runs.
        DecreaseLootBox();
        GameSettings.Instance.LootboxOpenedCount ++;
        CheckIfShouldFixRewards();
        this.rewardManager.UnlockRandomItem();
        Refresh();
    }

    private void CheckIfShouldFixRewards()
    {
        // Only the first two boxes opened get a fixed skin: count 1 gives SOPWITH_STRUTTER and
        // count 2 gives FOKKER_III. From count 3 on, nothing is fixed here.
        if (GameSettings.Instance.LootboxOpenedCount < 3)
        {
            RewardManager.RewardObject tempReward = new RewardManager.RewardObject();
            tempReward.typeOfReward = RewardManager.TypeOfReward.skins;
            if (GameSettings.Instance.LootboxOpenedCount == 1)// first chest
            {
                tempReward.specificRewardPlaneModelType = PlaneModelType.SOPWITH_STRUTTER;
            }
            else // second chest
            {
                tempReward.specificRewardPlaneModelType = PlaneModelType.FOKKER_III;
            }

            this.rewardManager.FixedTypeOfReward(tempReward);
        }
    }

    public void DisplayPrizeResult()
    {
        prizeRevealedAnimator.Play("LootBox_PrizeRevealed");
        // Remembered so that ReactiviateLootBoxFromStoreMenu can replay the reveal.
        showingPrize = true;
    }

    public void ClosePrizeViewWindow()
    {
        // Stops the XP count-up at once. If it stops part way, the visual XP stays where the count
        // left it, because only Update snaps it to the real values.
        animateDupBar = false;
        StopPlayingXPAudio();

        this.openBoxButton.interactable = true;
        this.backButton.interactable = true;
        openLootBoxAnimator.Play("Lootbox_3d_Close");

        prizeRevealedAnimator.Play("LootBox_OutrofromPrize");

        UpdateNoLootBoxMessage();
        showingPrize = false;
    }


    public void DisplayIfLootboxAvailable()
    {
        // The UILootboxAvailable list is found once and cached, so objects created after the first
        // call are not refreshed.
        if (uILootboxAvailable == null)
        {
            uILootboxAvailable = FindObjectsOfType<UILootboxAvailable>();
        }

        for (int i = 0; i < uILootboxAvailable.Length; i++)
        {
            uILootboxAvailable[i].Refresh(IsNoLootBoxAvailable());
        }
    }

    public void DisplayRareity()
    {
        // The reward comes from the last DisplayOpennedLootBox call. A rarity outside these four
        // plays no effect, and each sound plays only if its source is enabled.
        if (rewardItem.rarityOfReward == RewardManager.RarityOfReward.common)
        {
            animatorRareity.Play("LootboxEffect_Common");
            if (commonAudio.enabled)
            {
                commonAudio.Play();
            }
        }

        if (rewardItem.rarityOfReward == RewardManager.RarityOfReward.rare)
        {
            animatorRareity.Play("LootboxEffect_Rare");
            if (rareAudio.enabled)
            {
                rareAudio.Play();
            }
        }

        if (rewardItem.rarityOfReward == RewardManager.RarityOfReward.epic)
        {
            animatorRareity.Play("LootboxEffect_Epic");
            if (epicAudio.enabled)
            {
                epicAudio.Play();
            }
        }

        if (rewardItem.rarityOfReward == RewardManager.RarityOfReward.legendary)
        {
            animatorRareity.Play("LootboxEffect_Legendary");
            if (legendaryAudio.enabled)
            {
                legendaryAudio.Play();
            }
        }
    }

    public void DisplayIfDuplicate()
    {
        if (isDuplicate)
        {
            prizeRevealedAnimator.Play("LootBox_Duplicate");
            UpdateDisplay();
            animateDupBar = true;
            // Larger rewards speed up faster: a total of 300 gives a rate of 3, so timerSpeed goes
            // 2, 5, 8 and so on.
            timerSpeedRate = 1 + (total / 150);
        }
    }

    public void SetDuplicateDisplay(bool IsDuplicate, float XPEarned)
    {
        //Giving back XP
        this.duplicateObject.SetActive(IsDuplicate);
        this.isDuplicate = IsDuplicate;
        // The count-up stays off until DisplayIfDuplicate turns it on. The counters are reset so
        // each duplicate counts from zero.
        this.animateDupBar = false;
        this.duplicateTextDisplay.text = "+" + XPEarned.ToString() + "xp";
        this.increasedXP = 0;
        this.timerSpeed = 2;
        this.totalTemp = 0;
        this.total = XPEarned;
    }

    public void DisplayOpennedLootBox(RewardManager.RewardObject RewardItem)
    {
        this.rewardItem = RewardItem;
        this.itemDisplayPlaneText.text = LanguageManager.Instance.GetTranslation(this.rewardManager.GetRewardTypeDisplayName(rewardItem));
        this.itemDisplayNameText.text = LanguageManager.Instance.GetTranslation(rewardItem.displayName);

        // Skins are rendered as a 3D plane using the reward's texture. Other rewards show their
        // sprite instead.
        if (RewardItem.typeOfReward == RewardManager.TypeOfReward.skins)
        {
            uILootboxRenderPlaneReward.ClearAllPlanes();
            uILootboxRenderPlaneReward.LoadInRewardPlane(this.rewardItem.specificRewardPlaneModelType, this.rewardItem.rewardObjectToApply as Texture2D);
            this.planeDisplayImage.enabled = true;
            this.planeDisplayShine.enabled = true;
            this.itemDisplayImage.enabled = false;

            // When the plane is fully locked, the buy button is shown and equipping is turned off,
            // since the skin's plane is not owned.
            bool canNotBuyPlane = PlaneUnlockManager.Instance.IsPlaneTotallyLocked(rewardItem.specificRewardPlaneModelType);

            this.buyPlaneButton.SetActive(canNotBuyPlane);
            this.buyPlaneButton.GetComponent<UIBuyPlaneFromLootBox>().SetPlaneModelType(rewardItem.specificRewardPlaneModelType, RewardItem.displayName);

            if (uIPilotUpgradeLevelDisplayIconBuyPlane != null)
            {
                this.uIPilotUpgradeLevelDisplayIconBuyPlane.Refresh(PlaneUnlockManager.Instance.GetLevelRequiredForPlane(rewardItem.specificRewardPlaneModelType));
            }
            this.equipeItemButton.interactable = !canNotBuyPlane;
        }
        else
        {
            this.planeDisplayImage.enabled = false;
            this.planeDisplayShine.enabled = false;
            this.itemDisplayImage.enabled = true;
            this.itemDisplayImage.sprite = rewardItem.lootBoxSprite;
            this.buyPlaneButton.SetActive(false);
            this.equipeItemButton.interactable = true;
        }

        // The rarity sets both the tint of the listed images and texts and the background sprite.
        if (RewardItem.rarityOfReward == RewardManager.RarityOfReward.common)
        {
            TintArrayOfImagesToTint(commonColor);
           this.imageBackground.sprite = commonImage;
        }

        if (RewardItem.rarityOfReward == RewardManager.RarityOfReward.rare)
        {
            TintArrayOfImagesToTint(rareColor);
            this.imageBackground.sprite = rareImage;
        }

        if (RewardItem.rarityOfReward == RewardManager.RarityOfReward.epic)
        {
            TintArrayOfImagesToTint(epicColor);
            this.imageBackground.sprite = epicImage;
        }

        if (RewardItem.rarityOfReward == RewardManager.RarityOfReward.legendary)
        {
            TintArrayOfImagesToTint(legendaryColor);
            this.imageBackground.sprite = legendaryImage;
        }
    }

    private void TintArrayOfImagesToTint(Color _ColorToTint)
    {
        for (int i = 0; i < arrayOfImagesToTint.Length; i++)
        {
            arrayOfImagesToTint[i].color = _ColorToTint;
        }

        for (int i = 0; i < arrayOfTextToTint.Length; i++)
        {
            arrayOfTextToTint[i].color = _ColorToTint;
        }
    }

    public void OpenStoreToBuyALootBoxes()
    {
        // Switches to the store menu first, then scrolls it to the lootbox section.
        UIManager.Instance.ActivateUIMenu("Store");
        UIStoreController.Instance.SnapToLootBox();
    }

    public void ReactiviateLootBoxFromStoreMenu()
    {
        // Plays the reveal again for the stored reward when a prize was on screen before going to
        // the store. It runs the reveal animation, then the rarity effect, then the reward
        // contents.
        if (showingPrize)
        {
            DisplayPrizeResult();
            DisplayRareity();
            DisplayOpennedLootBox(this.rewardItem);
        }
    }
}
