/*
 * Reads the active enemy, ally and escort plane counts from the plane manager each frame, writes
 * changed values into the HUD texts, and plays an animator state when the enemy or ally count
 * rises. Start caches the manager and shows either the escort counter or the nations icon,
 * depending on the mission type. The spawn methods set the same flags that Update reads and then
 * clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class AICountControllerView : MonoBehaviour
{
	public Text enemyCount;
	public Text allyCount;
	public Text escortCount;
	public Image escortCounterImage;
	public Animator animator;

	public GameObject disableIfEscortNationsIcon;
	
	/// <summary>
	/// These start at zero, so the first nonzero count updates the text and counts as an increase.
	/// </summary>
	private int enemyCountLocal;
	private int allyCountLocal;
	private int escortCountLocal;

	private bool enemyHasIncreased;
	private bool allyHasIncreased;

	PlaneManager planeManager;
	MissionTypeController missionTypeController;

	void Start ()
	{
		planeManager = PlaneManager.Instance;
		missionTypeController = GameObject.FindObjectOfType<MissionTypeController>();

		if (missionTypeController.missionType != MissionType.ESCORT_ALLIES)
		{
			escortCount.gameObject.SetActive(false);
			escortCounterImage.gameObject.SetActive(false);
		}
		else
		{
			disableIfEscortNationsIcon.SetActive(false);
		}
	}

	void Update ()
	{
		int currentEnemyCount = planeManager.GetActivePlanesOfTypeCount(AIPlaneType.ENEMY);
		if (enemyCountLocal != currentEnemyCount)
		{
			// The |= keeps a flag already set by a spawn call; going from 3 to 5 sets it, while 5
			// to 4 leaves it unchanged.
			enemyHasIncreased |= currentEnemyCount > enemyCountLocal;
			enemyCountLocal = currentEnemyCount;
			enemyCount.text = enemyCountLocal.ToString();
		}

		int currentAllyCount = planeManager.GetActivePlanesOfTypeCount(AIPlaneType.ALLY);
		if (allyCountLocal != currentAllyCount)
		{
			allyHasIncreased |= currentAllyCount > allyCountLocal;
			allyCountLocal = currentAllyCount;
			allyCount.text = allyCountLocal.ToString();
		}

		AnimateScore(enemyHasIncreased, allyHasIncreased);
		// The flags are cleared after each frame, so each increase plays its animation only once.
		enemyHasIncreased = false;
		allyHasIncreased = false;

		//Escort Count
		int currentEscortCount = planeManager.GetActivePlanesOfTypeCountEscort();

		if (escortCountLocal != currentEscortCount)
		{
			escortCountLocal = currentEscortCount;
			escortCount.text = escortCountLocal.ToString();
		}
	}

	public void AnimateScore(bool EnemyHasIncreased, bool AllyHasIncreased)
	{
		// If both counts rose, only the combined state plays; otherwise each single state that
		// applies is played, with the ally one last.
		if (EnemyHasIncreased && AllyHasIncreased)
		{
			animator.Play("HUD_NewEnemyAndAlly");
			return;
		}
		if (EnemyHasIncreased)
		{
			animator.Play("HUD_NewEnemy");
		}
		if (AllyHasIncreased)
		{
			animator.Play("HUD_NewAlly");
		}
	}

	public void EnemySpawned()
	{
		enemyHasIncreased = true;
	}

	public void AllySpawned()
	{
		allyHasIncreased = true;
	}
}
