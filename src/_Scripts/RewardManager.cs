using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Catalogue of the cosmetic rewards (skins per plane, crosshairs, pilot icons) with each item's unlock status and
/// the equipped item per type (per plane for skins; crosshairs and icons use PlaneModelType.NONE).
/// The first common item of each list (of each plane's skins) is free: unlocked and equipped by default.
/// Loot boxes draw from it by rarity.
/// Saved in SecurePlayerPrefs: "reward_[type]_[plane]_[displayName]" = UnlockStatus and
/// "reward_equipped_[type]_[plane]" = displayName of the equipped item.
/// </summary>
public class RewardManager : MonoBehaviour
{
    private static RewardManager instance;
    public static RewardManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<RewardManager>();
            }
            return instance;
        }
    }

    public enum TypeOfReward
    {
        skins,
        crosshairs,
        icons
    }

    public enum RarityOfReward
    {
        common,
        rare,
        epic,
        legendary
    }

    public enum UnlockStatus
    {
        locked = 0,
        notNew = 1,
        isNew = 2
    }

    [System.Serializable]
    public class RewardObject
    {
        public string displayName;                          // translation key, unique within its list (and plane)
        public TypeOfReward typeOfReward;                   // set from the list the item is in
        public PlaneModelType specificRewardPlaneModelType; // the plane of a skin
        public RarityOfReward rarityOfReward;
        public UnityEngine.Object rewardObjectToApply;      // Texture2D: skin texture, crosshair or pilot portrait
        public Sprite thumbnailSprite;                      // customize button
        public Sprite lootBoxSprite;                        // loot-box prize (crosshairs and icons)
    }

    // Category keys and translation keys of the reward types, indexed by TypeOfReward.
    // Skins of one plane: typeOfRewardStrings[skins] + the plane's PlaneModelType name.
    public static string[] typeOfRewardStrings = { "skins", "crosshairs", "icons" };

    [Header("Catalogue")]
    public RewardObject[] skins;
    public RewardObject[] crosshairs;
    public RewardObject[] icons;

    [Header("Loot boxes (indexed by RarityOfReward)")]
    public float[] rarityWeights = { 60.0f, 25.0f, 12.0f, 3.0f };
    public int[] duplicateXPPerRarity = { 20, 50, 100, 250 };

    private UIPilotUpgradeIconRefresh uIPilotUpgradeIconRefresh;
    private RewardObject fixedRewardTemplate;
    private Dictionary<string, RewardObject> emptyRewards = new Dictionary<string, RewardObject>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The equipped item of the type (of the plane for skins). Never null: without any item in the list,
    /// an empty item stands in.
    /// </summary>
    public RewardObject CurrentlySelectedReward(TypeOfReward _type, PlaneModelType _plane)
    {
        if (_type != TypeOfReward.skins)
        {
            _plane = PlaneModelType.NONE;
        }

        RewardObject[] rewards = GetRewards(_type, _plane);
        string equippedName = SecurePlayerPrefs.GetString(GetEquippedKey(_type, _plane));
        if (equippedName != null)
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i].displayName == equippedName && GetItemUnlockStatus(rewards[i]) != (int)UnlockStatus.locked)
                {
                    return rewards[i];
                }
            }
        }

        RewardObject defaultReward = GetDefaultReward(rewards);
        if (defaultReward != null)
        {
            return defaultReward;
        }

        return GetEmptyReward(_type, _plane);
    }

    public RewardObject CurrentlySelectedCrosshair()
    {
        return CurrentlySelectedReward(TypeOfReward.crosshairs, PlaneModelType.NONE);
    }

    /// <summary>
    /// The item's UnlockStatus as an int: 0 locked, 1 unlocked and seen, 2 unlocked and not seen yet.
    /// </summary>
    public int GetItemUnlockStatus(RewardObject _reward)
    {
        if (_reward == null)
        {
            return (int)UnlockStatus.locked;
        }

        int status = SecurePlayerPrefs.GetInt(GetStatusKey(_reward));
        if (status == (int)UnlockStatus.locked && IsFreeReward(_reward))
        {
            status = (int)UnlockStatus.notNew;
        }
        return status;
    }

    /// <summary>
    /// True if an item of the category (see typeOfRewardStrings) was won and not looked at yet.
    /// </summary>
    public bool AreAnyItemNeedToBeViewed(string _categoryKey)
    {
        RewardObject[] rewards = GetTypeOfReward(_categoryKey);
        if (rewards == null)
        {
            return false;
        }

        for (int i = 0; i < rewards.Length; i++)
        {
            if (GetItemUnlockStatus(rewards[i]) == (int)UnlockStatus.isNew)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The items of a category: "crosshairs", "icons", or "skins" + a PlaneModelType name. Null for an unknown key.
    /// </summary>
    public RewardObject[] GetTypeOfReward(string _categoryKey)
    {
        if (_categoryKey == null)
        {
            return null;
        }

        if (_categoryKey == typeOfRewardStrings[(int)TypeOfReward.crosshairs])
        {
            return GetRewards(TypeOfReward.crosshairs, PlaneModelType.NONE);
        }
        if (_categoryKey == typeOfRewardStrings[(int)TypeOfReward.icons])
        {
            return GetRewards(TypeOfReward.icons, PlaneModelType.NONE);
        }

        string skinsKey = typeOfRewardStrings[(int)TypeOfReward.skins];
        if (_categoryKey.StartsWith(skinsKey, System.StringComparison.Ordinal))
        {
            string planeName = _categoryKey.Substring(skinsKey.Length);
            for (int i = (int)PlaneModelType.NONE + 1; i < (int)PlaneModelType.COUNT; i++)
            {
                if (((PlaneModelType)i).ToString() == planeName)
                {
                    return GetRewards(TypeOfReward.skins, (PlaneModelType)i);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Equips an unlocked item (saved, and marked seen) and shows it in the menus. A locked item is only previewed.
    /// </summary>
    public void EquipItem(RewardObject _reward)
    {
        if (_reward == null)
        {
            return;
        }

        int status = GetItemUnlockStatus(_reward);
        if (status != (int)UnlockStatus.locked)
        {
            PlaneModelType plane = _reward.typeOfReward == TypeOfReward.skins ? _reward.specificRewardPlaneModelType : PlaneModelType.NONE;
            SecurePlayerPrefs.SetString(GetEquippedKey(_reward.typeOfReward, plane), _reward.displayName == null ? string.Empty : _reward.displayName);
            if (status == (int)UnlockStatus.isNew)
            {
                SecurePlayerPrefs.SetInt(GetStatusKey(_reward), (int)UnlockStatus.notNew);
            }
            SecurePlayerPrefs.Save();
        }

        UIPlaneDisplayController planeDisplayController = UIPlaneDisplayController.Instance;
        if (planeDisplayController != null && IsHangarShowingReward(planeDisplayController, _reward))
        {
            planeDisplayController.SetCustomizeUpgradeOnVisualPlane(_reward.typeOfReward, _reward.rewardObjectToApply, true, _reward);
            planeDisplayController.DisplayNameOfReward(_reward);
        }

        if (_reward.typeOfReward == TypeOfReward.icons && uIPilotUpgradeIconRefresh != null)
        {
            uIPilotUpgradeIconRefresh.RefreshAllIconsMenu();
        }
    }

    /// <summary>
    /// Opens a loot box: draws an item by rarity (from the pending FixedTypeOfReward template's type and plane, if any),
    /// unlocks it as new, or gives XP for a duplicate, and shows it in the loot-box window.
    /// </summary>
    public void UnlockRandomItem()
    {
        List<RewardObject> candidates = new List<RewardObject>();

        if (fixedRewardTemplate != null)
        {
            RewardObject[] rewards = GetRewards(fixedRewardTemplate.typeOfReward, fixedRewardTemplate.specificRewardPlaneModelType);
            candidates.AddRange(rewards);
            fixedRewardTemplate = null;
        }

        if (candidates.Count == 0)
        {
            for (int t = 0; t < typeOfRewardStrings.Length; t++)
            {
                RewardObject[] list = GetList((TypeOfReward)t);
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] != null)
                    {
                        candidates.Add(list[i]);
                    }
                }
            }
        }

        if (candidates.Count == 0)
        {
            Debug.LogWarning("RewardManager: the reward catalogue is empty");
            return;
        }

        RewardObject reward = DrawByRarity(candidates);

        bool isDuplicate = GetItemUnlockStatus(reward) != (int)UnlockStatus.locked;
        int xp = 0;
        if (isDuplicate)
        {
            // The loot-box window only animates the bar; the XP itself is given here
            int rarity = (int)reward.rarityOfReward;
            xp = rarity < duplicateXPPerRarity.Length ? duplicateXPPerRarity[rarity] : 0;

            ExperienceManager experienceManager = ExperienceManager.Instance;
            if (experienceManager != null && xp > 0)
            {
                experienceManager.IncreaseXP(xp);
                experienceManager.SaveXPAndLevel();
            }
        }
        else
        {
            SecurePlayerPrefs.SetInt(GetStatusKey(reward), (int)UnlockStatus.isNew);
            SecurePlayerPrefs.Save();
        }

        UILootboxController.Instance.DisplayOpennedLootBox(reward);
        UILootboxController.Instance.SetDuplicateDisplay(isDuplicate, xp);
    }

    /// <summary>
    /// The next UnlockRandomItem draws from the template's type (and plane, for skins).
    /// </summary>
    public void FixedTypeOfReward(RewardObject _template)
    {
        fixedRewardTemplate = _template;
    }

    /// <summary>
    /// Translation key of the item's type.
    /// </summary>
    public string GetRewardTypeDisplayName(RewardObject _reward)
    {
        return typeOfRewardStrings[(int)_reward.typeOfReward];
    }

    /// <summary>
    /// Texture of a random skin of the plane with the rarity (an AI plane's look); the plane's free skin if it has none
    /// of that rarity, null if it has no skins.
    /// </summary>
    public Texture2D GetRandomCommonSkin(PlaneModelType _plane, RarityOfReward _rarity)
    {
        RewardObject[] planeSkins = GetRewards(TypeOfReward.skins, _plane);

        List<RewardObject> ofRarity = new List<RewardObject>();
        for (int i = 0; i < planeSkins.Length; i++)
        {
            if (planeSkins[i].rarityOfReward == _rarity)
            {
                ofRarity.Add(planeSkins[i]);
            }
        }

        RewardObject skin = ofRarity.Count > 0 ? ofRarity[Random.Range(0, ofRarity.Count)] : GetDefaultReward(planeSkins);
        return skin != null ? skin.rewardObjectToApply as Texture2D : null;
    }

    public void SetUIPilotUpgradeIconRefresh(UIPilotUpgradeIconRefresh _uIPilotUpgradeIconRefresh)
    {
        uIPilotUpgradeIconRefresh = _uIPilotUpgradeIconRefresh;
    }

    /// <summary>
    /// The list of a type. The list decides its items' type; crosshairs and icons belong to no plane.
    /// </summary>
    private RewardObject[] GetList(TypeOfReward _type)
    {
        RewardObject[] list = _type == TypeOfReward.skins ? skins : (_type == TypeOfReward.crosshairs ? crosshairs : icons);
        if (list == null)
        {
            return new RewardObject[0];
        }

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i] != null)
            {
                list[i].typeOfReward = _type;
                if (_type != TypeOfReward.skins)
                {
                    list[i].specificRewardPlaneModelType = PlaneModelType.NONE;
                }
            }
        }
        return list;
    }

    /// <summary>
    /// The items of a type; for skins only those of the plane.
    /// </summary>
    private RewardObject[] GetRewards(TypeOfReward _type, PlaneModelType _plane)
    {
        RewardObject[] list = GetList(_type);
        List<RewardObject> rewards = new List<RewardObject>();
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i] != null && (_type != TypeOfReward.skins || list[i].specificRewardPlaneModelType == _plane))
            {
                rewards.Add(list[i]);
            }
        }
        return rewards.ToArray();
    }

    /// <summary>
    /// The free item of a list: its first common item, else its first item.
    /// </summary>
    private RewardObject GetDefaultReward(RewardObject[] _rewards)
    {
        for (int i = 0; i < _rewards.Length; i++)
        {
            if (_rewards[i].rarityOfReward == RarityOfReward.common)
            {
                return _rewards[i];
            }
        }
        return _rewards.Length > 0 ? _rewards[0] : null;
    }

    private bool IsFreeReward(RewardObject _reward)
    {
        PlaneModelType plane = _reward.typeOfReward == TypeOfReward.skins ? _reward.specificRewardPlaneModelType : PlaneModelType.NONE;
        return GetDefaultReward(GetRewards(_reward.typeOfReward, plane)) == _reward;
    }

    /// <summary>
    /// The stand-in for an empty list, the same object on every call.
    /// </summary>
    private RewardObject GetEmptyReward(TypeOfReward _type, PlaneModelType _plane)
    {
        string key = GetEquippedKey(_type, _plane);
        RewardObject emptyReward;
        if (!emptyRewards.TryGetValue(key, out emptyReward))
        {
            emptyReward = new RewardObject();
            emptyReward.displayName = string.Empty;
            emptyReward.typeOfReward = _type;
            emptyReward.specificRewardPlaneModelType = _plane;
            emptyRewards.Add(key, emptyReward);
        }
        return emptyReward;
    }

    /// <summary>
    /// Picks a rarity by rarityWeights among the rarities present, then one item of that rarity.
    /// </summary>
    private RewardObject DrawByRarity(List<RewardObject> _candidates)
    {
        int rarityCount = System.Enum.GetValues(typeof(RarityOfReward)).Length;
        int[] countPerRarity = new int[rarityCount];
        for (int i = 0; i < _candidates.Count; i++)
        {
            countPerRarity[(int)_candidates[i].rarityOfReward]++;
        }

        float totalWeight = 0.0f;
        for (int r = 0; r < rarityCount; r++)
        {
            if (countPerRarity[r] > 0)
            {
                totalWeight += GetRarityWeight(r);
            }
        }

        if (totalWeight <= 0.0f)
        {
            return _candidates[Random.Range(0, _candidates.Count)];
        }

        float roll = Random.Range(0.0f, totalWeight);
        int chosenRarity = -1;
        for (int r = 0; r < rarityCount; r++)
        {
            if (countPerRarity[r] == 0 || GetRarityWeight(r) <= 0.0f)
            {
                continue;
            }
            chosenRarity = r;
            roll -= GetRarityWeight(r);
            if (roll <= 0.0f)
            {
                break;
            }
        }

        int pick = Random.Range(0, countPerRarity[chosenRarity]);
        for (int i = 0; i < _candidates.Count; i++)
        {
            if ((int)_candidates[i].rarityOfReward == chosenRarity)
            {
                if (pick == 0)
                {
                    return _candidates[i];
                }
                pick--;
            }
        }
        return _candidates[0];
    }

    private float GetRarityWeight(int _rarity)
    {
        return _rarity < rarityWeights.Length ? rarityWeights[_rarity] : 0.0f;
    }

    /// <summary>
    /// The hangar shows a plane once it has refreshed its model (its cached reward is then one of ours);
    /// a skin is only put on its own plane.
    /// </summary>
    private bool IsHangarShowingReward(UIPlaneDisplayController _planeDisplayController, RewardObject _reward)
    {
        RewardObject shownReward = _planeDisplayController.ApplyiedRewardToCache;
        if (shownReward == null || !IsCatalogueReward(shownReward))
        {
            return false;
        }

        return _reward.typeOfReward != TypeOfReward.skins || _reward.specificRewardPlaneModelType == _planeDisplayController.GetCurrentPlane();
    }

    private bool IsCatalogueReward(RewardObject _reward)
    {
        if (emptyRewards.ContainsValue(_reward))
        {
            return true;
        }

        for (int t = 0; t < typeOfRewardStrings.Length; t++)
        {
            RewardObject[] list = GetList((TypeOfReward)t);
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] == _reward)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private string GetStatusKey(RewardObject _reward)
    {
        PlaneModelType plane = _reward.typeOfReward == TypeOfReward.skins ? _reward.specificRewardPlaneModelType : PlaneModelType.NONE;
        return "reward_" + typeOfRewardStrings[(int)_reward.typeOfReward] + "_" + plane + "_" + _reward.displayName;
    }

    private string GetEquippedKey(TypeOfReward _type, PlaneModelType _plane)
    {
        return "reward_equipped_" + typeOfRewardStrings[(int)_type] + "_" + _plane;
    }
}
