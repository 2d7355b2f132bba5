/*
 * Fills a grid with customization buttons, one per reward of the configured type, taking them from
 * an object pool and keeping them in a list so they can be refreshed. Ordinary grids spawn their
 * buttons once in Start. When isCustomPrePlane is set, the reward type name gets the current
 * plane's model type name as a suffix, and every RefreshAllButtons call rebuilds the buttons. That
 * rebuild reinitialises buttons already in the list and takes new ones from the pool when the list
 * is too short.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlaneCustomizeGrid : MonoBehaviour
{
    public ObjectPool customizeButtonPool;

    public GameObject CustomizationButton;      //this is the button that we're instaiating an ammount of times for every possible button that we have
    public GameObject CustomizationGrid;        //the parent gameobject that we're putting all the buttons in
    public RewardManager.TypeOfReward typeOfReward = new RewardManager.TypeOfReward();
    public bool isCustomPrePlane;

    private PlaneModelType planeModelType;
    private List<UIPlaneCustomizeButton> customizeObjects = new List<UIPlaneCustomizeButton>();

    void Start ()
    {
		if (!isCustomPrePlane)
		{
			SpawnAllButtons();
		}
		RefreshAllButtons();
    }

    private void SpawnAllButtons()
    {
        // planeTypeInfo is indexed by the plane enum value minus one, so enum value 3 reads entry
        // 2.
        string prePlaneName = isCustomPrePlane ? PlaneManager.Instance.planeTypeInfo[(int)UIPlaneDisplayController.Instance.GetCurrentPlane() - 1].planeModelTypeName : string.Empty;

		RewardManager.RewardObject[] objects = RewardManager.Instance.GetTypeOfReward(RewardManager.typeOfRewardStrings[(int)typeOfReward] + prePlaneName);

        // If there are no rewards of this type, the grid keeps whatever buttons it already has.
        if (objects == null)
			return;

		if (isCustomPrePlane)
		{
			int diff = customizeObjects.Count - objects.Length;
			if (diff > 0)
			{
				for (int i = customizeObjects.Count - 1; i >= customizeObjects.Count - diff; i--)
				{
					customizeObjects[i].ReturnToPool();
					customizeObjects.RemoveAt(i);
				}
			}
		}

		RewardManager.RewardObject targetReward;
        UIPlaneCustomizeButton temp;

        for (int i = 0; i < objects.Length; i++)
        {
			// Positions past the end of the list get a pooled button and earlier positions reuse
			// theirs, so with 3 buttons and 5 rewards, indices 3 and 4 are new.
			bool createNewButton = i >= customizeObjects.Count;

            targetReward = objects[i];
			temp = createNewButton ? customizeButtonPool.GetObjectOfType(CustomizationButton, true).GetComponent<UIPlaneCustomizeButton>() : customizeObjects[i];

            // Passing false keeps the button's local transform values instead of its world
            // position, so it sits in the grid's layout.
            temp.transform.SetParent(CustomizationGrid.transform, false);

			if (createNewButton)
			{
				customizeObjects.Add(temp);
			}

			

            temp.InitButton(targetReward, Color.white);
        }
    }

    /// <summary>
    /// Unlike RefreshAllButtons, this never rebuilds the list, even for plane-specific grids.
    /// </summary>
    public void OnlyRefreshAllButtons()
    {
        for (int i = 0; i < customizeObjects.Count; ++i)
        {
            customizeObjects[i].Refresh();
        }
    }
    public void RefreshAllButtons()
    {
		if (isCustomPrePlane)
		{
			SpawnAllButtons();
		}

		for (int i = 0; i < customizeObjects.Count; ++i)
        {
            customizeObjects[i].Refresh();
        }
    }
}
