/*
 * Keeps a scene-wide list of plane tracking icons, reached through a singleton that is found
 * lazily, and passes a target transform to every registered icon's eye-icon setter. The list is
 * only created on the first registration, so before that GetIcons returns null and UpdateEyeIcon
 * does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaneTrackingManager : MonoBehaviour
{
	static PlaneTrackingManager instance;

	public static PlaneTrackingManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<PlaneTrackingManager>();
			}
			return instance;
		}
	}

	private List<TrackPlaneOnScreenIcon> trackingIcons;

	// Use this for initialization
	void Start ()
	{
		instance = this;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void RegisterIcon(TrackPlaneOnScreenIcon _icon)
	{
		if (trackingIcons == null)
			trackingIcons = new List<TrackPlaneOnScreenIcon>();

		trackingIcons.Add(_icon);
	}

	public void DeregisterIcon(TrackPlaneOnScreenIcon _icon)
	{
		if(trackingIcons != null)
			trackingIcons.Remove(_icon);
	}

	public List<TrackPlaneOnScreenIcon> GetIcons()
	{
		return trackingIcons;
	}

	public void UpdateEyeIcon(Transform _target)
	{
		if (trackingIcons == null)
			return;

		for (int i = 0; i < trackingIcons.Count; i++)
		{
			trackingIcons[i].SetTrackingEyeIcon(_target);
		}
	}
}
