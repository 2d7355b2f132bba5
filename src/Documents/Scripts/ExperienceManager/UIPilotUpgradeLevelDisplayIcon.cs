/*
 * Writes a level number into a text field and picks that level's icon sprite from a table of level
 * thresholds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPilotUpgradeLevelDisplayIcon : MonoBehaviour
{
    [Serializable]
    public class IconLevelType
    {
        public Sprite iconSprite;
        public int iconLevelNum;
    }
    public Text levelDisplay;
    public Image iconDisplay;
    public IconLevelType[] iconLevelTypes;

    public void Refresh( int currentLevel )
    {
        levelDisplay.text = currentLevel.ToString();

        // Each entry at or below the level overwrites the sprite, so the last qualifying entry
        // wins. With thresholds 1, 5 and 10 and level 7, the 5 sprite stays; if none qualify, the
        // sprite is unchanged.
        for ( int i = 0; i < iconLevelTypes.Length; ++i )
        {
            if ( iconLevelTypes [ i ].iconLevelNum <= currentLevel )
            {
                iconDisplay.sprite = iconLevelTypes [ i ].iconSprite;
            }
        }
    }
}
