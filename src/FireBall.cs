/*
 * Plays its audio when something enters its trigger, but not during the first five seconds since
 * startup or while SFX is muted.
 */
using UnityEngine;

public class FireBall : MonoBehaviour {
	public AudioSource audio;
	
	void OnTriggerEnter (Collider other) {
		if (Time.realtimeSinceStartup > 5f) {
			if (!SoundManager.instance.sfxMute) {
				audio.Play();
			}
		}
	}
}
