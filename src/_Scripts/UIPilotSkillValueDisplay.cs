/*
 * Turns a pilot skill's saved level into display text. GetPlayerSkillValue picks the bounds pair
 * for the skill from the plane manager's raw values, and calculateValueResult interpolates between
 * them by level over level cap, scales, rounds to one decimal and appends the ending. ERROR 1
 * comes back when the plane manager is missing or the skill type has no case, and ERROR 2 when
 * game settings are missing.
 */
using UnityEngine;

public class UIPilotSkillValueDisplay : MonoBehaviour
{
    public LanguageManager translator;

    public string GetPlayerSkillValue(PlaneManager planeMgr, PilotSkillType _skillType, string _displayValueEnding)
    {
        if (translator == null)
        {
            translator = LanguageManager.Instance;
        }

        string playerSkillValue = "ERROR 1";

        if (planeMgr != null)
        {
            switch (_skillType)
            {
                case PilotSkillType.HEALTH_REGEN:
                    playerSkillValue = calculateValueResult(planeMgr.GetRawValues().healthRegenBounds, PilotSkillType.HEALTH_REGEN, _displayValueEnding, 1);
                    break;
                case PilotSkillType.BULLET_TIME:
                    playerSkillValue = calculateValueResult(planeMgr.GetRawValues().bulletTimeDurationBounds, PilotSkillType.BULLET_TIME, _displayValueEnding);
                    break;
                case PilotSkillType.CLIP_SIZE:
                    playerSkillValue = calculateValueResult(planeMgr.GetRawValues().weaponClipSizeBounds, PilotSkillType.CLIP_SIZE, _displayValueEnding);
                    break;
                case PilotSkillType.WEAPON_SPEED:
                    playerSkillValue = calculateValueResult(planeMgr.GetRawValues().weaponSpeedBounds, PilotSkillType.WEAPON_SPEED, _displayValueEnding);
                    break;
                case PilotSkillType.WEAPON_ACCURACY:
                    playerSkillValue = calculateValueResult(planeMgr.GetRawValues().weaponAccuracyBounds, PilotSkillType.WEAPON_ACCURACY, _displayValueEnding);
                    break;
                case PilotSkillType.LUCK:
                    // Luck bounds are scaled by 100, so for example a chance of 0.1 displays as
                    // 10.
                    playerSkillValue = calculateValueResult(planeMgr.GetRawValues().criticalHitChanceBounds, PilotSkillType.LUCK, _displayValueEnding, 100);
                    break;
                default:
                   break;
            }
        }

        return playerSkillValue;
    }

    private string calculateValueResult(Vector2 _skillBounds, PilotSkillType _skillType, string _endModifier = "", float _modifier = 1)
    {
        if (GameSettings.Instance != null)
        {
            // The fraction is level over cap; for example bounds (2, 10) at level 3 of cap 6 gives
            // Lerp at 0.5, so 6. Mathf.Lerp clamps the fraction to 0..1.
            float value = Mathf.Lerp(_skillBounds.x, _skillBounds.y, (float)GameSettings.Instance.GetPilotSkillLevel(_skillType) / (float)GameSettings.Instance.PilotSkillLevelCap);
            value = value * _modifier;
            // Rounds to one decimal: 3.14 becomes 31.4, then 31, then 3.1.
            return (Mathf.Round(value * 10) / 10).ToString() + _endModifier;
        }
        return "ERROR 2";
    }
}
