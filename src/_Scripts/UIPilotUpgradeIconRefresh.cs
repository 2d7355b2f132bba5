/*
 * Keeps a list of pilot icon displays and refreshes them together with the plane customize grid.
 * Instance is found lazily in the scene; Start replaces the list with every icon display found and
 * registers itself with the reward manager, and late icons add themselves through
 * AddMissingUIPilotUpgradeIconApply.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UIPilotUpgradeIconRefresh : MonoBehaviour
{
    private static UIPilotUpgradeIconRefresh instance;
    public static UIPilotUpgradeIconRefresh Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (UIPilotUpgradeIconRefresh)FindObjectOfType(typeof(UIPilotUpgradeIconRefresh));
            }
            return instance;
        }
    }

    private List<UIPilotUpgradeIconApply> uIPilotUpgradeIconApply = new List<UIPilotUpgradeIconApply>();
    public UIPlaneCustomizeGrid uIPlaneCustomizeGrid;

    // Use this for initialization
    void Start () {
        uIPilotUpgradeIconApply = FindObjectsOfType<UIPilotUpgradeIconApply>().ToList();

        if (RewardManager.Instance != null)
        {
            RewardManager.Instance.SetUIPilotUpgradeIconRefresh(this);
        }
    }
	
	public void RefreshAllIconsMenu ()
    {
        for (int i = 0; i < uIPilotUpgradeIconApply.Count; i++)
        {
            uIPilotUpgradeIconApply[i].Refresh();
        }
        uIPlaneCustomizeGrid.RefreshAllButtons();
    }

    public void AddMissingUIPilotUpgradeIconApply(UIPilotUpgradeIconApply _UIPilotUpgradeIconApply)
    {
        // Skips duplicates, since an icon may already be in the list from the scene search in
        // Start; the refresh runs either way.
        if (!uIPilotUpgradeIconApply.Contains(_UIPilotUpgradeIconApply))
        {
            uIPilotUpgradeIconApply.Add(_UIPilotUpgradeIconApply);
        }
        this.RefreshAllIconsMenu();
    }
}
