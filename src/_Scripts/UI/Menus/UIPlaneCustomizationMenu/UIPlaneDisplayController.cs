/*
 * Runs the plane selection screen. Start loads a display model for every British and German plane.
 * SetBritishPlanes or SetGermanPlanes then makes one team's array currentPlanes, shows only that
 * team's models and restores the plane last saved for it in PlayerPrefs. The arrow methods move
 * index through currentPlanes, save the choice and call RefreshModel, which moves the camera and
 * applies the selected skin and crosshair. RefreshModel also updates the names and buttons, and
 * offers Start only for unlocked planes. Every other method reads currentPlanes and index, so a
 * team setter must run first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIPlaneDisplayController : MonoBehaviour
{

	private static UIPlaneDisplayController instance;
	public PlaneStoreData[] britishPlanes;
	public PlaneStoreData[] germanPlanes;
	/// <summary>
	/// Refers to britishPlanes or germanPlanes itself, which is what IsInBritishVeiw compares by
	/// reference; null until a team setter runs.
	/// </summary>
	private PlaneStoreData[] currentPlanes;
	public Material originalMaterial;
	public Material instanceMaterial;
	public Animator uIAnimator;
	public UIPlaneCustomizeGrid[] uIPlaneCustomizeGrid;
	public UIPlaneStatsDisplay[] uIPlaneStatsDisplay;
	public UIPlaneNewContentAvailable[] uIPlaneNewContentAvailable;
	public UIPlaneCategoryController uIPlaneCategoryController;
	public PlaneUnlockManager planeUnlockManager;
	public GameObject displayHolder;
	public SpriteRenderer crosshairStoreDisplay;
	public Text[] planeNameTexts;
	public Text rewardNameText;
	public GameObject displayUnlockThroughtLootBoxes;
	public GameObject lockWarning;
	public Image tintOfTitleBackground;
	public GameObject startButton;
	public GameObject planeNotUnlockedButton;
	public GameObject planeUnlockedParticles;
	public UIPilotUpgradeLevelDisplayIcon uIPilotUpgradeLevelDisplayIcon;
	/// <summary>
	/// Kept in range by the arrow methods and also indexes planeAnchors, so planeAnchors needs as
	/// many entries as the longer team array.
	/// </summary>
	public int index;
	public UIDisplayMissionName uIDisplayMissionName;
	private UIChangeSpriteBasedOnMissionTeam[] uIChangeSpriteBasedOnMissionTeam;

	private RewardManager rewardManager;
	private bool planeModelInited;
	public RewardManager.RewardObject ApplyiedRewardToCache;

	public PlaneModelLoader[] planeModelLoaders;
	public Transform cameraParent;
	public Transform[] planeAnchors;
	public Transform cameraTransform;
	public Transform cameraFollow;
	public PlaneSkinController planeSkinController;
	private bool queueUnlockAnimation;

	/// <summary>
	/// Finds a scene instance the first time it is read and caches it; Start overwrites the cache
	/// with this component.
	/// </summary>
	public static UIPlaneDisplayController Instance {
		get{ 
			if (instance == null) {
				instance = FindObjectOfType<UIPlaneDisplayController> ();
			}
			return instance;
		}
	}

	// Use this for initialization
	void Start ()
	{
		instance = this;

		//WE HAVE TO CREATE A INSTANCE METERIAL BECAUSE THE MODELS NEED SHADERS TO BE LOADED THE SAME WAY FROM THE SAME SOURCE TO BE DYNAMICBATCHED
		instanceMaterial = new Material (originalMaterial);
		// From here on both fields refer to the same new material.
		originalMaterial = instanceMaterial;
		uIPlaneCategoryController.SetDefaultState ();

		rewardManager = RewardManager.Instance;
		planeUnlockManager = PlaneUnlockManager.Instance;

		SetMissionTeam tempMissionTeam = FindObjectOfType<SetMissionTeam> ();
		uIChangeSpriteBasedOnMissionTeam = FindObjectsOfType<UIChangeSpriteBasedOnMissionTeam> ();

		// Both loops reuse the same loader slots, so lastObjectLoaded is read straight after each
		// LoadModel call, before that slot loads anything else; planeModelLoaders must be as long
		// as each team array.
		for (int i = 0; i < britishPlanes.Length; i++) {
			tempMissionTeam.SetMissionState (SetMissionTeam.MissionTeamState.GermanMission);

			planeModelLoaders [i].LoadModel (britishPlanes [i].planeModelType, false, false);

			britishPlanes [i].modelToDisplayInStore = planeModelLoaders [i].lastObjectLoaded;

			britishPlanes [i].modelToDisplayInStore.GetComponentInChildren<LODGroup> ().ForceLOD (0);
		}

		for (int i = 0; i < germanPlanes.Length; i++) {
			
			tempMissionTeam.SetMissionState (SetMissionTeam.MissionTeamState.BritishMission);
			planeModelLoaders [i].LoadModel (germanPlanes [i].planeModelType, false, false);

			germanPlanes [i].modelToDisplayInStore = planeModelLoaders [i].lastObjectLoaded;

			germanPlanes [i].modelToDisplayInStore.GetComponentInChildren<LODGroup> ().ForceLOD (0);
		}
	}

	void Update ()
	{

	} 

	public void SetBritishPlanes ()
	{ currentPlanes = britishPlanes;

		for (int i = 0; i < uIChangeSpriteBasedOnMissionTeam.Length; i++) {
			uIChangeSpriteBasedOnMissionTeam [i].ChangeTeam ();
		}
		uIDisplayMissionName.DisplayName ();

		// The saved name must parse as a PlaneModelType or Enum.Parse throws; if no British plane
		// matches it, index keeps its previous value.
		PlaneModelType lastBPlaneUsed = (PlaneModelType)System.Enum.Parse (typeof(PlaneModelType), PlayerPrefs.GetString ("LastBPlaneUsed"));
		for (int i = 0; i < britishPlanes.Length; i++) {
			if (britishPlanes [i].planeModelType == lastBPlaneUsed) {
				index = i;
			}
		}

		for (int i = 0; i < britishPlanes.Length; i++) {
			britishPlanes [i].modelToDisplayInStore.SetActive (true);
		}
		for (int i = 0; i < germanPlanes.Length; i++) {
			germanPlanes [i].modelToDisplayInStore.SetActive (false);
		}



		// The rig jumps to the plane's anchor and the camera is placed on its follow point at once
		// rather than travelling there.
		cameraParent.localPosition = planeAnchors [index].localPosition;

		cameraTransform.position = cameraFollow.position;


	}

	public void SetGermanPlanes ()
	{
		currentPlanes = germanPlanes;

		for (int i = 0; i < uIChangeSpriteBasedOnMissionTeam.Length; i++) {
			uIChangeSpriteBasedOnMissionTeam [i].ChangeTeam ();
		}
		uIDisplayMissionName.DisplayName ();

		PlaneModelType lastGPlaneUsed = (PlaneModelType)System.Enum.Parse (typeof(PlaneModelType), PlayerPrefs.GetString ("LastGPlaneUsed"));
		for (int i = 0; i < germanPlanes.Length; i++) {
			if (germanPlanes [i].planeModelType == lastGPlaneUsed) {
				index = i;
			}
		}

		for (int i = 0; i < germanPlanes.Length; i++) {
			germanPlanes [i].modelToDisplayInStore.SetActive (true);
		}
		for (int i = 0; i < britishPlanes.Length; i++) {
			britishPlanes [i].modelToDisplayInStore.SetActive (false);
		}

		cameraParent.localPosition = planeAnchors [index].localPosition;

		cameraTransform.position = cameraFollow.position;

	}

	public void RefreshModel ()
	{
		// One check drives both the unlock animation on animator layer 1 and the unlock particles.
		bool hasJustUnlockedThisPlane = planeUnlockManager.CheckIfPlaneJustUnlocked (currentPlanes [index].planeModelType);

		if (hasJustUnlockedThisPlane) {
			uIAnimator.Play ("UnlockNewPlane", 1);
		}

		cameraParent.localPosition = planeAnchors [index].localPosition;


		planeUnlockedParticles.SetActive (hasJustUnlockedThisPlane);

		currentPlanes [index].modelToDisplayInStore.SetActive (true);

		string planeNameDisplayed = PlaneManager.Instance.GetPlaneDisplayName (currentPlanes [index].planeModelType);

			if (displayHolder.transform.GetChild (0) != null) {
				for (int i = 0; i < planeNameTexts.Length; i++) {
					planeNameTexts [i].text = planeNameDisplayed;
				}
			}

		// The shown plane is cached as the selection even when locked; SetIfPlaneSelectable then
		// decides whether Start is offered.
		CachePlayerSelection.SetPlaneModelTypeSelection (currentPlanes [index].planeModelType);

		// Skins are looked up per plane type, crosshairs with PlaneModelType.NONE, so one
		// crosshair serves every plane; buttons are refreshed once below rather than in each call.
		SetCustomizeUpgradeOnVisualPlane (RewardManager.TypeOfReward.skins, rewardManager.CurrentlySelectedReward (RewardManager.TypeOfReward.skins, currentPlanes [index].planeModelType).rewardObjectToApply, false, rewardManager.CurrentlySelectedReward (RewardManager.TypeOfReward.skins, currentPlanes [index].planeModelType));
		SetCustomizeUpgradeOnVisualPlane (RewardManager.TypeOfReward.crosshairs, rewardManager.CurrentlySelectedReward (RewardManager.TypeOfReward.crosshairs, PlaneModelType.NONE).rewardObjectToApply, false, rewardManager.CurrentlySelectedReward (RewardManager.TypeOfReward.skins, currentPlanes [index].planeModelType));


		RefreshAllButtons ();

		SetIfPlaneSelectable ();
	}

	public void LeftArrow ()
	{
		// Wraps to the last plane: with 5 planes, index 0 becomes 4.
		index--;
		if (index < 0) {
			index = currentPlanes.Length - 1;
		}

		cameraTransform.GetComponent<CameraFollow> ().ResetLookAtSpeed ();

		// Saved after index changes and before RefreshModel, so the stored name is the plane about
		// to be shown.
		SaveLastSelectedPlane ();

		RefreshModel ();
	}

	public void RightArrow ()
	{
		// Wraps to the first plane: with 5 planes, index 4 becomes 0.
		index++;
		if (index > currentPlanes.Length - 1) {
			index = 0;
		}

		cameraTransform.GetComponent<CameraFollow> ().ResetLookAtSpeed ();

		SaveLastSelectedPlane ();

		RefreshModel ();
	}

	public void SaveLastSelectedPlane ()
	{

		if (IsInBritishVeiw ()) {
			// planeTypeInfo is indexed by enum value minus one, so a type whose value is 1 reads
			// entry 0; the team setters parse the stored name back.
			PlayerPrefs.SetString ("LastBPlaneUsed", PlaneManager.Instance.planeTypeInfo [(int)GetCurrentPlane () - 1].planeModelTypeName);
		} else {
			PlayerPrefs.SetString ("LastGPlaneUsed", PlaneManager.Instance.planeTypeInfo [(int)GetCurrentPlane () - 1].planeModelTypeName);
		}

	}

	public PlaneModelType GetCurrentPlane ()
	{
		return currentPlanes [index].planeModelType;
	}

	public void OnlyRefreshCustomizeButtons ()
	{
		for (int i = 0; i < uIPlaneCustomizeGrid.Length; i++) {
			uIPlaneCustomizeGrid [i].OnlyRefreshAllButtons ();
		}
	}

	public void RefreshAllButtons ()
	{
		for (int i = 0; i < uIPlaneCustomizeGrid.Length; i++) {
			uIPlaneCustomizeGrid [i].RefreshAllButtons ();
		}

		for (int i = 0; i < uIPlaneStatsDisplay.Length; i++) {
			uIPlaneStatsDisplay [i].Refresh (GetCurrentPlane ());
		}

		for (int i = 0; i < uIPlaneNewContentAvailable.Length; i++) {
			uIPlaneNewContentAvailable [i].Refresh ();
		}
	}

	public void SetIfPlaneSelectable ()
	{
		// A locked plane swaps Start for the not-unlocked button, and the level icon shows the
		// level the plane needs.
		bool canBeUnlocked = planeUnlockManager.IsPlaneUnlocked (currentPlanes [index].planeModelType);

		startButton.SetActive (canBeUnlocked);
		planeNotUnlockedButton.SetActive (!canBeUnlocked);

		uIPilotUpgradeLevelDisplayIcon.Refresh (planeUnlockManager.GetLevelRequiredForPlane (currentPlanes [index].planeModelType));
	}

	public void SetUnlockObjectActive ()
	{
		startButton.SetActive (false);
		planeNotUnlockedButton.SetActive (true);
	}

	public void GoToCustomizeView ()
	{
		uIAnimator.Play ("Customize_Intro");

		uIPlaneCategoryController.SetPaintState ();

		cameraTransform.GetComponent<CameraFollow> ().SnapLookAtSpeed ();
	}

	public void ExitCustomizeView ()
	{
		uIAnimator.Play ("Customize_Outro");
		// RefreshModel reapplies the rewards the reward manager has selected, replacing any skin
		// or crosshair only previewed while customizing.
		RefreshModel ();

		uIPlaneCategoryController.SetDefaultState ();
	}

	public void SetCrosshairVisable (bool isVisiable)
	{
		crosshairStoreDisplay.enabled = isVisiable;
	}

	/// <summary>
	/// Skins go as a Texture2D to the shown model's PlaneSkinController; crosshairs become a sprite
	/// over the whole texture with a centred pivot; icons change nothing here. Only skins and
	/// crosshairs cache the passed reward.
	/// </summary>
	public void SetCustomizeUpgradeOnVisualPlane (RewardManager.TypeOfReward typeOfReward, UnityEngine.Object ObjectToApply, bool ShouldRefreshButtons, RewardManager.RewardObject ApplyiedObjectToCache)
	{
		if (typeOfReward == RewardManager.TypeOfReward.skins) {
			currentPlanes [index].modelToDisplayInStore.GetComponent <PlaneSkinController>().ApplySkin (ObjectToApply as Texture2D);
	
			ApplyiedRewardToCache = ApplyiedObjectToCache;
		}

		if (typeOfReward == RewardManager.TypeOfReward.crosshairs) {
			Texture2D texture = ObjectToApply as Texture2D;
			// ObjectToApply must be a Texture2D; otherwise the as cast gives null and reading
			// texture.width throws.
			Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));

			crosshairStoreDisplay.sprite = sprite;
			ApplyiedRewardToCache = ApplyiedObjectToCache;
		}

		if (typeOfReward == RewardManager.TypeOfReward.icons) {
		}


		if (ShouldRefreshButtons) {
			RefreshAllButtons ();
		}

	}

	public bool IsInBritishVeiw ()
	{
		return currentPlanes == britishPlanes;
	}

	public void DisplayNameOfReward (RewardManager.RewardObject _RewardObjectToDisplay)
	{
		rewardNameText.text = LanguageManager.Instance.GetTranslation (_RewardObjectToDisplay.displayName);

		// Only the notNew status counts as unlocked; any other status shows the loot box hint and
		// lock warning and greys the title.
		bool isUnlocked = rewardManager.GetItemUnlockStatus (_RewardObjectToDisplay) == (int)RewardManager.UnlockStatus.notNew ? true : false;

		if (isUnlocked) {
			displayUnlockThroughtLootBoxes.SetActive (false);
			lockWarning.SetActive (false);

			tintOfTitleBackground.color = Color.white;
		} else {
			displayUnlockThroughtLootBoxes.SetActive (true);
			lockWarning.SetActive (true);

			tintOfTitleBackground.color = Color.gray;
		}
	}

	public void SetApplyiedRewardToCache (RewardManager.RewardObject _ApplyiedRewardToCache)
	{
		ApplyiedRewardToCache = _ApplyiedRewardToCache;
		OnlyRefreshCustomizeButtons ();
	}

	public void OpenStoreForLockedPlane ()
	{
		UIManager.Instance.ActivateUIMenu ("Store");
		UIStoreController.Instance.SnapToPlane (GetCurrentPlane ());
	}

	public void OpenStoreForNoAds ()
	{
		AdsManager.Instance.OpenStoreToBuyNoAds ();
	}

	/// <summary>
	/// Sends nothing without a GoogleAnalyticsV4 instance. Otherwise logs an Available event for
	/// each unlocked plane of the current team, then the plane used, its skin in English, the
	/// crosshair and pilot icon, all tagged with the level name.
	/// </summary>
	public void ReportPlaneUsage (string _levelName)
	{
		if (GoogleAnalyticsV4.instance != null) {

			for (int i = 0; i < currentPlanes.Length; i++) {
				if (PlaneUnlockManager.Instance.IsPlaneUnlocked (currentPlanes [i].planeModelType)) {
					GoogleAnalyticsV4.instance.LogEvent ("Plane Management", PlaneManager.Instance.planeTypeInfo [(int)currentPlanes [i].planeModelType - 1].displayName + " Available", _levelName, 0);
				}
			}

			GoogleAnalyticsV4.instance.LogEvent ("Plane Management", PlaneManager.Instance.planeTypeInfo [(int)GetCurrentPlane () - 1].displayName + " Used", _levelName, 0);
			GoogleAnalyticsV4.instance.LogEvent ("Plane Management", "Skin Used", LanguageManager.Instance.GetTranslation (rewardManager.CurrentlySelectedReward (RewardManager.TypeOfReward.skins, currentPlanes [index].planeModelType).displayName, LanguageType.ENGLISH), 0);
			GoogleAnalyticsV4.instance.LogEvent ("Plane Management", "Crosshair Used", rewardManager.CurrentlySelectedCrosshair ().displayName, 0);
			GoogleAnalyticsV4.instance.LogEvent ("Plane Management", "Pilot Icon Used", rewardManager.CurrentlySelectedReward (RewardManager.TypeOfReward.icons, PlaneModelType.NONE).displayName, 0);
		}
	}

	[System.Serializable]
	public class PlaneStoreData
	{
		public PlaneModelType planeModelType;
		public GameObject modelToDisplayInStore;

	}
}
