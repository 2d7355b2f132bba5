using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
	private static AdsManager instance;

	public float randomForRewardVideoBetweenLevels = 0.7f;
	public string iOSID;
	public string androidID;

	public bool disableAds = false;

	public int dontPlayAdsBeforeLevelNum;
	public int alwaysPlayAdsAfterLevelNum;
	
	private UIRemoveAdsButton[] uIRemoveAdsButton;

	public static AdsManager Instance
	{
		get
		{
			if(instance == null)
			{
				// try to find an instance of the script in the scene
				instance = GameObject.FindObjectOfType<AdsManager>();
			}
			
			return instance;
		}
	}
	
	void Start()
	{
		#if UNITY_IOS
		Advertisement.Initialize(iOSID);
		#else
		Advertisement.Initialize(androidID);
		#endif

		//determine the state of the buyNoAds button
		uIRemoveAdsButton = FindObjectsOfType<UIRemoveAdsButton>();
		RefreshButtons(HaveNoAdsBeenPurchased());
	}
	
	void Update()
	{
		
	}

	public void NoAdsPurchased()
	{
		SecurePlayerPrefs.SetInt("ads_removed",1);
		SecurePlayerPrefs.Save();
		RefreshButtons(true);
	}
	
	public bool HaveNoAdsBeenPurchased()
	{
		if(SecurePlayerPrefs.GetInt("ads_removed")!=0)
		{
			return true;
		}
		return false;
	}
	
	private void RefreshButtons(bool _AdsArePurchased)
	{
		for (int i = 0; i < uIRemoveAdsButton.Length; i++) {
						uIRemoveAdsButton[i].gameObject.SetActive (!_AdsArePurchased);
				}
	}
	
	public void ShowBetweenLevelsAd()
	{
		//If the player has disabled ads or already owns not ads fucntionality, dont play any ads, stop
		if(disableAds || HaveNoAdsBeenPurchased())
			return;
		
		//Regardless of the player choice, always make sure that he has completed X level.  numer X is defined on the adsmanager object. 
		int levelsCompleted = LevelManager.Instance.HowManyLevelsPlayerCompleted();
		if(levelsCompleted <= dontPlayAdsBeforeLevelNum)
			return; //The player has not played long enough to watch an ad.  stop.
		if(levelsCompleted <= alwaysPlayAdsAfterLevelNum)
		{ //The player is on the ramp cure.  Calculate the chance he will see an ad or not.
			float adChance = (levelsCompleted - dontPlayAdsBeforeLevelNum)*1.0f/(alwaysPlayAdsAfterLevelNum-dontPlayAdsBeforeLevelNum)*1.0f;
			if(UnityEngine.Random.value > adChance)
				return; //rolled to low. Player doesn't get to watch an ad.  stop.
		}
		if(randomForRewardVideoBetweenLevels > UnityEngine.Random.value) {
			ShowSkippableAd();
		}
		else{
			ShowRewardAdNoReward();
		}
	}


	private void ShowSkippableAd()
	{
		        if (Advertisement.IsReady("video"))
		        {
		            Advertisement.Show("video");
		        }
		
	}
	
	private void ShowRewardAdNoReward()
	{

		if (Advertisement.IsReady("rewardedVideo"))
		{
			Advertisement.Show("rewardedVideo");
		}



	}
	
	public void ShowRewardAdForExtraAttempts()
	{

		ShowOptions options = new ShowOptions();
		options.resultCallback = AdCallbackhanler;

		if (Advertisement.IsReady("rewardedVideo"))
		{

			Advertisement.Show("rewardedVideo", options);
		}



	}

	private void AdCallbackhanler(ShowResult result)
	{
		if (result == ShowResult.Finished)
		{
			Debug.Log("Ad Finished. Rewarding player...");
            
		}
		if (result == ShowResult.Skipped)
		{
			Debug.Log("Ad Skipped");
			 
		}
		if (result == ShowResult.Failed)
		{
			Debug.Log("Ad failed");
		}
	}

	public bool AreRewardAdsReady()
	{
		if (Advertisement.IsReady ("rewardedVideo")) {
						return true;
				} else {
						return false;
		}
	}

	public void OpenStoreToBuyNoAds()
	{
		UIManager.Instance.ActivateUIMenu("Store");
		UIStoreController.Instance.SnapToMainPage();
	}

}
