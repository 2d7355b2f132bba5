/*
 * Builds the inspector arrays that the scene builders hand to the game's managers: plane type
 * infos, hangar unlock lists, XP awards, difficulty mods, translation keys, the reward catalogue
 * and the tutorial list. Plane display names and unlock levels come from PlaneStats.xml, which the
 * Stats property parses on first use and caches in a static field for later calls. PlaneTypes and
 * PlaneUnlocks read that data by position, matching index i to enum value i + 1. XPTranslationKeys
 * builds fresh award and mod arrays, so its keys match their displayName values. Each public
 * method returns new objects on every call.
 */
using System;
using UnityEngine;

/// <summary>
/// Inspector data of the game's managers that the scenes share: plane type infos, plane unlock levels, XP awards,
/// difficulty mods, the reward catalogue and the tutorial list. Names follow the translation keys of
/// Translations.xml; plane names and unlock levels come from PlaneStats.xml.
/// </summary>
public static class GameData
{
    /// <summary>
    /// Null until Stats is first read; after that it holds one loader for the rest of the program,
    /// shared by PlaneTypes and PlaneUnlocks.
    /// </summary>
    static PlaneStatsXmlLoader stats;

    static PlaneStatsXmlLoader Stats
    {
        get
        {
            if (stats == null)
                stats = PlaneStatsXmlLoader.Load(SceneKit.Data("PlaneStats.xml").bytes);
            return stats;
        }
    }

    public static bool IsBritish(PlaneModelType _type)
    {
        // Relies on enum order: every value from SOPWITH_PUP through RAF_RE8 inclusive counts as
        // British, and RAF_BE2C is added separately because it lies outside that range.
        return (_type >= PlaneModelType.SOPWITH_PUP && _type <= PlaneModelType.RAF_RE8) || _type == PlaneModelType.RAF_BE2C;
    }

    public static string Lower(PlaneModelType _type)
    {
        return _type.ToString().ToLowerInvariant();
    }

    /// <summary>PlaneManager.planeTypeInfo: one entry per plane, in enum order.</summary>
    public static PlaneManager.PlaneTypeInfo[] PlaneTypes()
    {
        // Enum value 0 is left out, so value i + 1 goes to index i; with a COUNT of 20 the array
        // would hold 19 entries for values 1 to 19.
        PlaneManager.PlaneTypeInfo[] infos = new PlaneManager.PlaneTypeInfo[(int)PlaneModelType.COUNT - 1];
        for (int i = 0; i < infos.Length; i++)
        {
            PlaneModelType type = (PlaneModelType)(i + 1);
            PlaneManager.PlaneTypeInfo info = new PlaneManager.PlaneTypeInfo();
            info.planeModelType = type;
            info.planeModelTypeName = type.ToString();
            info.isBritish = IsBritish(type);
            // Assumes the stats data follows enum order from value 1 and has at least as many rows
            // as there are planes; a shorter data array throws IndexOutOfRangeException.
            info.displayName = Stats.data[i].name;
            // This is a translation key, not text, e.g. SOPWITH_PUP gives "nickname_sopwith_pup".
            info.displayNickName = "nickname_" + Lower(type);
            infos[i] = info;
        }
        return infos;
    }

    /// <summary>PlaneUnlockManager.planesToUnlock: every hangar plane above level 1 at its PlaneStats level.</summary>
    public static PlaneUnlockManager.PlaneToUnlock[] PlaneUnlocks()
    {
        System.Collections.Generic.List<PlaneUnlockManager.PlaneToUnlock> list = new System.Collections.Generic.List<PlaneUnlockManager.PlaneToUnlock>();
        // The outer loop over levels orders the result by unlock level, then by enum order within
        // a level; planes unlocking at level 1 or above 30 are never listed.
        for (int level = 2; level <= 30; level++)
        {
            for (int i = 0; i < Stats.data.Length; i++)
            {
                PlaneModelType type = (PlaneModelType)(i + 1);
                // && binds tighter than ||, so a plane is skipped when its level differs or when
                // it is in neither hangar list.
                if (Stats.data[i].levelToUnlock != level || Array.IndexOf(MenuBuilder.BritishHangar, type) < 0 && Array.IndexOf(MenuBuilder.GermanHangar, type) < 0)
                    continue;
                PlaneUnlockManager.PlaneToUnlock unlock = new PlaneUnlockManager.PlaneToUnlock();
                unlock.planeModelType = type;
                unlock.LevelToUnlockPlane = level;
                list.Add(unlock);
            }
        }
        return list.ToArray();
    }

    /// <summary>ExperienceManager.xPAwards: one per XPAwardsType.</summary>
    public static ExperienceManager.XPAward[] XPAwards()
    {
        // Enum.GetValues returns the values sorted by their underlying number, and awards[i]
        // follows that order.
        Array types = Enum.GetValues(typeof(ExperienceManager.XPAwardsType));
        ExperienceManager.XPAward[] awards = new ExperienceManager.XPAward[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            ExperienceManager.XPAwardsType type = (ExperienceManager.XPAwardsType)types.GetValue(i);
            ExperienceManager.XPAward award = new ExperienceManager.XPAward();
            award.displayName = type.ToString().ToLowerInvariant();
            award.xPAwardType = type;
            award.xPAmountToReward = XPAmount(type);
            // Post-game awards are every type numerically at or above NoDamage, plus NearDeath, so
            // this depends on the enum's order.
            award.isAPostGameReward = type >= ExperienceManager.XPAwardsType.NoDamage || type == ExperienceManager.XPAwardsType.NearDeath;
            award.icon = SceneKit.BlankSprite();
            awards[i] = award;
        }
        return awards;
    }

    /// <summary>
    /// Types not listed in the switch, NearDeath among them, fall to the default of 10 XP.
    /// </summary>
    static float XPAmount(ExperienceManager.XPAwardsType _type)
    {
        switch (_type)
        {
            case ExperienceManager.XPAwardsType.Level1Kill: return 10;
            case ExperienceManager.XPAwardsType.AceKill: return 25;
            case ExperienceManager.XPAwardsType.Evade: return 5;
            case ExperienceManager.XPAwardsType.DoubleKill: return 10;
            case ExperienceManager.XPAwardsType.TripleKill: return 20;
            case ExperienceManager.XPAwardsType.QuadraKill: return 30;
            case ExperienceManager.XPAwardsType.PentaKill: return 40;
            case ExperienceManager.XPAwardsType.SexKill: return 50;
            case ExperienceManager.XPAwardsType.AllyCheckpoint: return 15;
            case ExperienceManager.XPAwardsType.AllyHome: return 25;
            case ExperienceManager.XPAwardsType.NoDamage: return 25;
            case ExperienceManager.XPAwardsType.NoAllyLost: return 20;
            case ExperienceManager.XPAwardsType.EvadeMaster: return 15;
            case ExperienceManager.XPAwardsType.BodySlamKill: return 15;
            case ExperienceManager.XPAwardsType.KillAssist: return 5;
            default: return 10;
        }
    }

    /// <summary>ExperienceManager.difficultyMods: indexed by DifficultyModType.</summary>
    public static ExperienceManager.DifficultyMod[] DifficultyMods()
    {
        // Indexed by DifficultyModType value, so DifficultyModType.COUNT must not exceed six, the
        // length of this table; value 0 gets 25 and value 3 gets 15.
        float[] bonus = { 25f, 20f, 10f, 15f, 10f, 10f };
        ExperienceManager.DifficultyMod[] mods = new ExperienceManager.DifficultyMod[(int)DifficultyModType.COUNT];
        for (int i = 0; i < mods.Length; i++)
        {
            ExperienceManager.DifficultyMod mod = new ExperienceManager.DifficultyMod();
            mod.difficultyModType = (DifficultyModType)i;
            mod.displayName = mod.difficultyModType.ToString().ToLowerInvariant();
            mod.percentageBonusWorth = bonus[i];
            mods[i] = mod;
        }
        return mods;
    }

    /// <summary>Keys the ExperienceManager's LanguageScriptController translates.</summary>
    public static string[] XPTranslationKeys()
    {
        // The three fixed keys come first, then each award name and each mod name; duplicate keys
        // are kept.
        System.Collections.Generic.List<string> keys = new System.Collections.Generic.List<string> { "xp_display", "total", "grand_total" };
        foreach (ExperienceManager.XPAward award in XPAwards())
            keys.Add(award.displayName);
        foreach (ExperienceManager.DifficultyMod mod in DifficultyMods())
            keys.Add(mod.displayName);
        return keys.ToArray();
    }

    /// <summary>RewardManager catalogue: two skins per plane, three crosshairs, three pilot icons.</summary>
    public static void FillRewards(RewardManager _rewards)
    {
        // Rarity is picked by ordinal: 1 is common, 2 rare, 3 epic. Skins use only the first two.
        RewardManager.RarityOfReward[] rarities = { RewardManager.RarityOfReward.common, RewardManager.RarityOfReward.rare, RewardManager.RarityOfReward.epic };
        System.Collections.Generic.List<RewardManager.RewardObject> skins = new System.Collections.Generic.List<RewardManager.RewardObject>();
        // Covers enum values 1 to COUNT - 1 with two skins each, so there are 2 × (COUNT - 1)
        // skins, e.g. "skin_sopwith_pup_1" is common and "skin_sopwith_pup_2" is rare.
        for (int i = 1; i < (int)PlaneModelType.COUNT; i++)
        {
            PlaneModelType type = (PlaneModelType)i;
            for (int n = 1; n <= 2; n++)
            {
                RewardManager.RewardObject skin = Reward("skin_" + Lower(type) + "_" + n, RewardManager.TypeOfReward.skins, rarities[n - 1]);
                skin.specificRewardPlaneModelType = type;
                skins.Add(skin);
            }
        }
        // Replaces whatever skin, crosshair and icon arrays the manager held before.
        _rewards.skins = skins.ToArray();
        _rewards.crosshairs = new RewardManager.RewardObject[3];
        _rewards.icons = new RewardManager.RewardObject[3];
        for (int n = 1; n <= 3; n++)
        {
            _rewards.crosshairs[n - 1] = Reward("crosshair_" + n, RewardManager.TypeOfReward.crosshairs, rarities[n - 1]);
            _rewards.icons[n - 1] = Reward("icon_" + n, RewardManager.TypeOfReward.icons, rarities[n - 1]);
        }
    }

    static RewardManager.RewardObject Reward(string _name, RewardManager.TypeOfReward _type, RewardManager.RarityOfReward _rarity)
    {
        RewardManager.RewardObject reward = new RewardManager.RewardObject();
        reward.displayName = _name;
        reward.typeOfReward = _type;
        reward.rarityOfReward = _rarity;
        Texture2D texture = SceneKit.BlankTexture();
        // The blank texture carries the reward's name, so each catalogue entry has its own texture
        // object named after it.
        texture.name = _name;
        reward.rewardObjectToApply = texture;
        reward.thumbnailSprite = SceneKit.BlankSprite();
        reward.lootBoxSprite = SceneKit.BlankSprite();
        return reward;
    }

    /// <summary>
    /// TutorialManager.TutorialElements: one per TutorialIdentifier, text from "translationKey" (lower-cased name).
    /// Tips shown while flying slow time down until they are closed; the others leave time alone.
    /// </summary>
    public static TutorialElement[] Tutorials()
    {
        System.Collections.Generic.List<TutorialElement> list = new System.Collections.Generic.List<TutorialElement>();
        // None is skipped; the rest are added in underlying-value order, one element per
        // identifier.
        foreach (TutorialIdentifier id in Enum.GetValues(typeof(TutorialIdentifier)))
        {
            if (id == TutorialIdentifier.None)
                continue;
            TutorialElement element = new TutorialElement();
            element.ArrayName = id.ToString();
            element.tutorialIdentifier = id;
            element.translationKey = id.ToString().ToLowerInvariant();
            // The raw identifier name is stored as the text; translationKey holds the lower-cased
            // form, e.g. Shoot gives "shoot".
            element.tutorialText = id.ToString();
            element.direction = TutorilaPopupDirection.NONE;
            // None here means that closing this tip removes no other tutorial.
            element.removeTutorial = TutorialIdentifier.None;
            // Only the identifiers listed in IsFlyingTip get SLOW_MO; every other identifier,
            // including any added to the enum later, gets NO_EFFECT.
            element.stopTimeMode = IsFlyingTip(id) ? TutorialTimeScaleMode.SLOW_MO : TutorialTimeScaleMode.NO_EFFECT;
            list.Add(element);
        }
        return list.ToArray();
    }

    /// <summary>
    /// True only for the cases grouped in the switch; an identifier belongs to the slow-motion set
    /// only by being listed there.
    /// </summary>
    static bool IsFlyingTip(TutorialIdentifier _id)
    {
        switch (_id)
        {
            case TutorialIdentifier.bulletTimeActive:
            case TutorialIdentifier.MoveJoystick:
            case TutorialIdentifier.MoveTilt:
            case TutorialIdentifier.Shoot:
            case TutorialIdentifier.Reload:
            case TutorialIdentifier.Health:
            case TutorialIdentifier.Ammo:
            case TutorialIdentifier.EnemyCount:
            case TutorialIdentifier.AllyCount:
            case TutorialIdentifier.TargetArrows:
            case TutorialIdentifier.Maneuver:
            case TutorialIdentifier.ManeuverCooldown:
            case TutorialIdentifier.Thottle:
            case TutorialIdentifier.Clouds:
            case TutorialIdentifier.GroupUp:
            case TutorialIdentifier.Ungroup:
            case TutorialIdentifier.EscortProtectAllies:
            case TutorialIdentifier.EscortWaypoint:
                return true;
            default:
                return false;
        }
    }
}
