/*
 * Option panel buttons that toggle music and sound effects, update their labels, play a click
 * sound, and close the panel by deactivating it.
 */
using UnityEngine;

public class OptionPanel : MonoBehaviour
{
    public UILabel musicOnOff;
    public UILabel soundOnOff;

	public void ChangeMusicOnOff()
    {
        // The label is chosen from the mute flag as it was before MuteMusic runs, so it names the
        // state that call switches to.
        if( SoundManager.instance.musicMute == false )
        {
            musicOnOff.text = "Music : Off";
        }
        else
        {
            musicOnOff.text = "Music : On";
        }
        
        SoundManager.instance.MuteMusic();
        SoundManager.instance.PlaySFX(SFX.BUTTON);
    }

    public void ChangeSoundOnOff()
    {
        if (SoundManager.instance.sfxMute == false)
        {
            soundOnOff.text = "Sound : Off";
        }
        else
        {
            soundOnOff.text = "Sound : On";
        }

        SoundManager.instance.MuteSFX();
        SoundManager.instance.PlaySFX(SFX.BUTTON);
    }

    public void BackButton()
    {
        this.gameObject.SetActive(false);
        SoundManager.instance.PlaySFX(SFX.BUTTON);
    }
}
