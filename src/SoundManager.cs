/*
 * Plays looping music on one AudioSource and rotates sound effects across the AudioSources on
 * sfx2dObj. Mute toggles are persisted with ObscuredPrefs. Values of the MUSIC and SFX enums index
 * the musics and sfx clip arrays, so each enum's order must match its array.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public enum MUSIC
{
	MUSIC, END
}

public enum SFX
{
	MOVE1, MOVE2, MOVE3, GET_KEY, DEATH, START, END, BTN_MOVE, WALL_HIT,
	BUTTON, COIN, DOOR1, GAMEOVER_POPUP, GIFTBOX, GO, MAGMA, PAUSE_COUNT, SECRETDOOR, SLOTMACHINE
}


public class SoundManager : MonoBehaviour 
{
	public AudioSource mainAudio;
	public AudioClip[] musics;
	public AudioClip[] sfx;
	
	public GameObject sfx2dObj;
	AudioSource[] sfx2d;
	
	public static SoundManager instance { get; private set; }

	public bool musicMute;
	public bool sfxMute;
	
	void Awake()
	{
		instance = this; 
		
		sfx2d = sfx2dObj.GetComponents<AudioSource>();
	}
	
	void Start()
	{
		instance.PlayMusic(MUSIC.MUSIC);
		// Saved mute settings are applied after the music starts, so a muted player starts the
		// clip silently rather than skipping it.
		musicMute = mainAudio.mute = ObscuredPrefs.GetBool("musicMute", false);
		sfxMute = ObscuredPrefs.GetBool("sfxMute", false);
		for (int i = 0; i < sfx2d.Length; i++)
			sfx2d[i].mute = sfxMute;
	}
	
	public void MuteMusic()
	{
		mainAudio.mute = !mainAudio.mute;
		musicMute = mainAudio.mute;
		ObscuredPrefs.SetBool("musicMute", mainAudio.mute);
	}
	
	public void MuteSFX()
	{
		for (int i = 0; i < sfx2d.Length; i++)
			sfx2d[i].mute = !sfx2d[i].mute;

		// Every source flips together, and Start gives them all the same state, so the first
		// source stands for the whole group when saving.
		if (sfx2d.Length > 0)
		{
			ObscuredPrefs.SetBool("sfxMute", sfx2d[0].mute);
			sfxMute = sfx2d[0].mute;
		}
	}
	
	public void PlayMusic(MUSIC clip)
	{
		AudioClip music = musics[(int)clip];
		if (music == null)
			return;
		
		// The same clip is not restarted while it is already playing.
		if (mainAudio.clip == music && mainAudio.isPlaying)
			return;
			
		mainAudio.clip = music;
		mainAudio.loop =  true;
		mainAudio.volume = 1.0f;
		mainAudio.Play();
	}
	
	public void FadeOutMusic()
	{
		StartCoroutine(FadeOutMusicProcess());
	}
	
	IEnumerator	FadeOutMusicProcess()
	{
		// Volume drops by 0.5 per second, so fading from 1 takes about two seconds. Afterwards the
		// volume is reset to 1 for the next PlayMusic.
		while (mainAudio.volume > 0)
		{
			mainAudio.volume -= Time.deltaTime * 0.5f;
			yield return new WaitForEndOfFrame();	
		}
		
		mainAudio.Stop();
		mainAudio.volume = 1;	
	}

	public void PlaySFX(SFX clip)
	{
		PlaySFX2DProcess(sfx[(int)clip]);
	}
	
	void PlaySFX2DProcess(AudioClip	clip)
	{
		// Sources are used round-robin: with three sources, successive effects go to 0, 1, 2, 0.
		// PlayOneShot lets effects overlap rather than cut each other off.
		sfx2d[lastSfx2dIndex].volume = 1.0f;
		sfx2d[lastSfx2dIndex].PlayOneShot(clip);
		lastSfx2dIndex++;
		lastSfx2dIndex %= sfx2d.Length;
	}
	
	int lastSfx2dIndex;
}
