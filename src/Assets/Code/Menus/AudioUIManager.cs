/*
 * Plays button-press and back sounds from assigned audio sources for UI callers.
 */
using UnityEngine;

public class AudioUIManager : MonoBehaviour
{

	public AudioSource buttonPress;
	public AudioSource buttonBack;
	
	void Start()
	{
		
	}
	
	
	void Update()
	{
		
	}
	public void PlayButtonPress()
	{
		PlaySound (buttonPress);
	}

	public void PlayBackButtonPress()
	{
		PlaySound (buttonBack);
	}

	private void PlaySound(AudioSource AudioSourceToPlay){
		// Disabled sources are skipped without playing.
		if(AudioSourceToPlay.enabled){AudioSourceToPlay.Play();}
	}

	
}
