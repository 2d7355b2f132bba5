/*
 * Keeps each plane's unlock state as an integer in SecurePlayerPrefs, keyed by the plane type's
 * name: 0 is totally locked, 1 is unlocked and 2 is just unlocked. A plane becomes just unlocked
 * when the player's level reaches its configured threshold or when it is bought in-app.
 * CheckIfPlaneJustUnlocked later turns state 2 into 1. Start must run before any unlock, because
 * SetPlaneJustUnlocked uses the PlaneManager fetched there.
 */
using UnityEngine;

public class PlaneUnlockManager : MonoBehaviour {

	static PlaneUnlockManager singleton;
	
	[System.Serializable]
	public class PlaneToUnlock{
		public PlaneModelType planeModelType;
		public int LevelToUnlockPlane;
	}
	
	public static PlaneUnlockManager Instance {
		get {
			// The instance is looked up lazily in the scene and stays null if none exists.
			if (singleton == null) {
                singleton = FindObjectOfType<PlaneUnlockManager>();
			}
			return singleton;
		}
	}
	
	public ExperienceManager experienceManager;
	
	PlaneManager planeManager;
	
	public PlaneUnlockManager.PlaneToUnlock[] planesToUnlock;
	
	PlaneModelType cachePlaneThatWasUnlocked;
	
	void Start(){
		// Start keeps any instance the Instance getter already found.
		if (singleton == null)
			singleton = this;
	
		planeManager = PlaneManager.Instance;
	}
	
	public void InitStartingPlanes(){
		UnlockPlane(PlaneModelType.SOPWITH_STRUTTER);
		UnlockPlane(PlaneModelType.FOKKER_III);

        // The last-used planes get defaults only when nothing is stored yet.
        if (PlayerPrefs.GetString("LastBPlaneUsed") == string.Empty)
            PlayerPrefs.SetString("LastBPlaneUsed", PlaneModelType.SOPWITH_STRUTTER.ToString());

        if (PlayerPrefs.GetString("LastGPlaneUsed") == string.Empty)
            PlayerPrefs.SetString("LastGPlaneUsed", PlaneModelType.FOKKER_III.ToString());
	}
	
	/// <summary>
	/// Only a stored 0 counts as totally locked, so states 1 and 2 both return false.
	/// </summary>
	public bool IsPlaneTotallyLocked(PlaneModelType _PlaneModelType){
		return SecurePlayerPrefs.GetInt(_PlaneModelType.ToString()) == 0;
	}
	
	public bool IsPlaneUnlocked(PlaneModelType _PlaneModelType){
		return SecurePlayerPrefs.GetInt(_PlaneModelType.ToString()) == 1;
	}
	
	public bool IsPlaneJustUnlock(PlaneModelType _PlaneModelType){
		return SecurePlayerPrefs.GetInt(_PlaneModelType.ToString()) == 2;
	}
	
	/// <summary>
	/// Besides storing state 2, this makes the plane the last one used for its side.
	/// </summary>
	void SetPlaneJustUnlocked(PlaneModelType _PlaneModelTypeToUnlock){
		SecurePlayerPrefs.SetInt(_PlaneModelTypeToUnlock.ToString(), 2);
		SecurePlayerPrefs.Save();

		bool isBritish =  planeManager.IsThisPlaneBritish(_PlaneModelTypeToUnlock);

		if (isBritish)
						PlayerPrefs.SetString ("LastBPlaneUsed", _PlaneModelTypeToUnlock.ToString ());
				else
						PlayerPrefs.SetString ("LastGPlaneUsed", _PlaneModelTypeToUnlock.ToString ());

	}
	
	void UnlockPlane(PlaneModelType _PlaneModelTypeToUnlock){
        SecurePlayerPrefs.SetInt(_PlaneModelTypeToUnlock.ToString(), 1);
	    SecurePlayerPrefs.Save();
	}
	
	/// <summary>
	/// At most one plane is marked per call: the first entry, in array order, that is in neither
	/// state 1 nor state 2 and whose level is reached. For example, at level 5 with locked entries
	/// needing levels 3 and 4, the first call marks the level-3 plane and the next call marks the
	/// level-4 plane. The cached type is reset so it reflects only this call.
	/// </summary>
	public bool CheckIfShouldUnlockPlane(){
		int currentLVL = experienceManager.GetCurrentPlayerLevel();
		
		cachePlaneThatWasUnlocked =  PlaneModelType.NONE;
		
		for(int i = 0; i < planesToUnlock.Length;i++){
			if(!IsPlaneUnlocked(planesToUnlock[i].planeModelType) 
			   && !IsPlaneJustUnlock(planesToUnlock[i].planeModelType) 
			   && currentLVL >= planesToUnlock[i].LevelToUnlockPlane){
				
				SetPlaneJustUnlocked(planesToUnlock[i].planeModelType);
				cachePlaneThatWasUnlocked = planesToUnlock[i].planeModelType;
				
				return true;
			}
		}
		
		return false;
	}
	
	public void UnlockPlaneFromIAP(PlaneModelType _PlaneModelType){
		if(!IsPlaneUnlocked(_PlaneModelType) && !IsPlaneJustUnlock(_PlaneModelType)){
			SetPlaneJustUnlocked(_PlaneModelType);
			
			// Log data that the player purchased this plane via IAP!
			if (GoogleAnalyticsV4.instance != null) {		
				// The plane type's enum value minus one indexes planeTypeInfo.
				string Category = PlaneManager.Instance.planeTypeInfo[(int)_PlaneModelType - 1].displayName + " Purchased";
				
				GoogleAnalyticsV4.instance.LogEvent(Category, "Missions Completed", "" + MissionStatsManager.Instance.GetTotalMissionsWon(), 0L);
				GoogleAnalyticsV4.instance.LogEvent(Category, "Missions Attempted", "" + MissionStatsManager.Instance.GetTotalMissionsAttempted(), 0L);
				GoogleAnalyticsV4.instance.LogEvent(Category, "Pilot Level", "" + ExperienceManager.Instance.currentPlayerLevel, 0L);
				
				// Each prompt key is deleted after logging, so it is reported with only one
				// purchase.
				if (PlayerPrefs.HasKey( "call_to_action")) {
					GoogleAnalyticsV4.instance.LogEvent(Category, "Call to Action", PlayerPrefs.GetString("call_to_action"), 0L);
					PlayerPrefs.DeleteKey("call_to_action");				
				}
				
				if (PlayerPrefs.HasKey( "skin_prompt")) {
					GoogleAnalyticsV4.instance.LogEvent(Category, "Skin Prompt", PlayerPrefs.GetString("skin_prompt"), 0L);
					PlayerPrefs.DeleteKey("skin_prompt");				
				}
			}
		}
	}

	/// <summary>
	/// This returns true only once per unlock, because the first call moves state 2 to 1.
	/// </summary>
	public bool CheckIfPlaneJustUnlocked(PlaneModelType _PlaneModelType){
		if(IsPlaneJustUnlock(_PlaneModelType)){
			UnlockPlane(_PlaneModelType);
			
			return true;
		}
		
		return false;
	}
	
	public int GetLevelRequiredForPlane(PlaneModelType _PlaneModelType){
		
		for(int i = 0; i < planesToUnlock.Length;i++){
			if(planesToUnlock[i].planeModelType == _PlaneModelType){
				return planesToUnlock[i].LevelToUnlockPlane;
			}
		}
		
		// Planes missing from planesToUnlock report level 0.
		return 0;
	}
	
	public PlaneModelType  GetCachePlaneThatWasUnlocked(){
		return cachePlaneThatWasUnlocked;
	}
		
}
