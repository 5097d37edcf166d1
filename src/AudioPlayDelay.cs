/*
 * Plays the audio on each enable, except during the first five seconds after startup or while
 * sound effects are muted.
 */
using UnityEngine;

public class AudioPlayDelay : MonoBehaviour {

	public AudioSource audio;
	
	void OnEnable () 
	{
		if (Time.realtimeSinceStartup > 5.0f && !SoundManager.instance.sfxMute) {
			audio.Play();
		}
	}
}
