using UnityEngine;

public class PlaneAudioController : MonoBehaviour {

	public AudioSource engineSource;                  // This is for the engine sound source
	public Vector2 engineSourcePitchRange;            // The range for the engine sound sources pitch
	public AudioSource[] shootSources;                // This is for the sound source used for firing
	public Vector2 shootSourcePitchRange;             // The range for the weapon shooting sound sources pitch
	public AudioSource reloadingSource;               // This is for the AudioSource for reloading
	public AudioSource windSource;                    // This is for the wind sound source
	public AudioSource enemyHitSource;				  // This is for the sound for hitting the enemy
	public AudioSource[] hitSources;            	  // This is for the hit sources
	public Vector2 hitSourcePitchRange;               // The range for the hit sound sources pitch
	public AudioSource enterExitCloudSource;          // This is for the sound source for entering or exiting clouds
	public AudioSource planeDeathSource;              // This is for the sound source for the plane death sound
	public AudioSource planeCollideSource;            // This is for the sounds made when the plane hits the ground
	
	private PlayerInputManager playerInputManager;    // Gives access to the player inputs
	private bool isPlayer;                            // Whether or not this is the player's plane
                                                      // This is used for the wind sound for the player's plane
	private float windVolume;                         // This is to track how much wind sound should be heard due to speed
	private float maxPitch = 40.0f;                   // This is the highest angle of pitch of the plane (the angle of pitch to run the engine at full power & speed)
	private float startEngineVolume;                  // This is the volume the engine audio will run at
	
	// Use this for initialization
	void Start () {
		if (engineSource != null) {
			this.startEngineVolume = this.engineSource.volume;
		}
		this.isPlayer = GetComponent<PlayerInputController>() != null;
		if (this.isPlayer) {
			this.playerInputManager = PlayerInputManager.Instance;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (engineSource != null) {
			// Scaling by timeScale silences the engine when timeScale is 0.
			this.engineSource.volume = Time.timeScale * startEngineVolume;
			
			if (this.isPlayer) {
				// windSource is not null-checked, so the player's plane needs one. windVolume is
				// set in PitchEngineAudio below, so it is one frame behind.
				this.windSource.volume = this.windVolume * Time.timeScale;
			}
			
			// Use the angle of pitch (up or down) to change the sound played by the engine
			float x = this.transform.eulerAngles.x;
			// eulerAngles.x is reported as 0..360, so 350 becomes -10 here and is not read as a
			// steep angle.
			if (x > 180.0f)
				x -= 360.0f;
			// eulerAngles.x is divided by maxPitch, clamped to -1..1, then mapped to 0..1. For
			// example, x = 20 gives 0.5 and then 0.75, x = 0 gives 0.5, and x at or below -40
			// gives 0.
			float fPitch = ((Mathf.Max(Mathf.Min(x / this.maxPitch, 1.0f), -1.0f)) + 1.0f) / 2.0f; // Get this to a number from 0 to 1
			// The speed modifier adds speed of different kinds to increase the pitch of the engine if speeding up the plane or simulate quick spins
			float fSpeedModifier = 0.0f;
			if (this.playerInputManager != null) {
				fSpeedModifier = this.playerInputManager.GetAxisState(PlayerInputAxisType.SPEED_MODIFIER);
			}
			// The modifier is added without clamping, so the lerp can leave 0..1 and the pitch can
			// go outside engineSourcePitchRange.
			this.PitchEngineAudio(fPitch + fSpeedModifier);
		}
	}
	
	public void SetEngineClip(AudioClip _clip) {
		if (engineSource != null) {
			engineSource.clip = _clip;
			// The clip is swapped even while inactive, but playback only restarts when the source
			// is active and enabled.
			if (this.engineSource.gameObject.activeInHierarchy && this.engineSource.enabled)
				engineSource.Play();
		}
	}
	
	public void PlayShootSound() {
		// shootSources is not null-checked here, unlike hitSources.
		if (this.shootSources.Length > 0) {
			int nPick = Random.Range(0, this.shootSources.Length);
			this.shootSources[nPick].pitch = Random.Range(this.shootSourcePitchRange.x, this.shootSourcePitchRange.y);
			if (this.shootSources[nPick].enabled)
				this.shootSources[nPick].Play();
		}
	}
	
	public void PlayHitSound() {
		if (this.isPlayer && hitSources != null && hitSources.Length > 0) {
			int nPick = Random.Range(0, this.hitSources.Length);
			this.hitSources[nPick].pitch = Random.Range(this.hitSourcePitchRange.x, this.hitSourcePitchRange.y);
			if (this.hitSources[nPick].enabled)
				this.hitSources[nPick].Play();
		}
	}
	
	public void PlayEnemyHitSound() {
		if (this.isPlayer && this.enemyHitSource != null) {
			this.enemyHitSource.pitch = Random.Range(this.hitSourcePitchRange.x, this.hitSourcePitchRange.y);
			if (this.enemyHitSource.enabled)
				this.enemyHitSource.Play();
		}
	}
	
	public void PitchEngineAudio(float _pitchLerp) {
		if (engineSource != null) {
			// A lerp of 0 gives range.x and 1 gives range.y. With a range of (0.8, 1.2) and a lerp
			// of 0.75, the pitch is 1.1.
			engineSource.pitch = engineSourcePitchRange.x + (_pitchLerp * (engineSourcePitchRange.y - engineSourcePitchRange.x));
			
			if (this.isPlayer) { // Only the player needs wind noise to compare with
				this.windVolume = _pitchLerp;
			}
		}
	}
	
	public void PlayEnterExitCloudSound() {
		if (this.isPlayer && this.enterExitCloudSource != null && this.enterExitCloudSource.enabled)
			this.enterExitCloudSource.Play();
	}
	
	public void PlayPlaneDeathSound() {
		if (this.planeDeathSource != null && this.planeDeathSource.enabled)
			this.planeDeathSource.Play();
	}
	
	public void PlayPlaneCollideSound() {
		// The isPlaying check keeps repeated collisions from restarting the sound.
		if (this.isPlayer && this.planeCollideSource != null && !this.planeCollideSource.isPlaying && this.planeCollideSource.enabled)
			this.planeCollideSource.Play();
	}
	
	public void PlayReloadingSound() {
		if (this.isPlayer && this.reloadingSource != null && this.reloadingSource.enabled)
			this.reloadingSource.Play ();
	}
	
	public void StopReloadingSound() {
		if (this.isPlayer && this.reloadingSource != null && this.reloadingSource.enabled)
			this.reloadingSource.Stop ();
	}
}
