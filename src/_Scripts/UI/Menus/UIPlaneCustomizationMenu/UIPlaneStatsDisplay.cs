/*
 * Drives a UI image bar toward one plane stat, picked by statType. Refresh reads the raw stats for
 * a plane model and sets the target value. Update then eases fillAmount toward that target using
 * unscaled time, so the bar still animates while game time is paused or slowed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlaneStatsDisplay : MonoBehaviour
{
	public Image imageBar;
	public StatType statType;
	public enum StatType
	{
		Durability,
		Performance,
		TurnSpeed,
		WeaponDamage
	}
	private PlaneStatsXmlLoader statsLoader;
	private float targetFillAmount;

	void Awake ()
	{
		// A lerp factor of 1 returns the target itself, so the bar jumps straight to
		// targetFillAmount instead of easing toward it.
		imageBar.fillAmount = Mathf.Lerp (imageBar.fillAmount, targetFillAmount, 1f);
	}

	void Update ()
	{
		// At 60 fps the factor is about 5 × 0.0167 ≈ 0.083, so each frame closes roughly 8% of the
		// remaining gap.
		imageBar.fillAmount = Mathf.Lerp (imageBar.fillAmount, targetFillAmount, 5f * Time.unscaledDeltaTime);
	}

	public void Refresh (PlaneModelType _PlaneModelType)
	{
		statsLoader = PlaneManager.Instance.GetRawStats ();

		// Model values start at 1, so model 1 reads data[0].
		int index = (int)_PlaneModelType - 1;

		switch (statType) {
		case StatType.Durability:

			targetFillAmount = statsLoader.data [index].durability;
			break;
		case StatType.Performance:
			
			targetFillAmount = statsLoader.data [index].performance;
			break;
		case StatType.TurnSpeed:
			
			targetFillAmount = statsLoader.data [index].turnSpeed;
			break;
		case StatType.WeaponDamage:
			
			targetFillAmount = statsLoader.data [index].damage;
			break;
		}
	}

}
