/*
 * Shows pre-placed death effects and plays the death sound. Water and burn use particles entries 0
 * and 1, and the plain death uses the destroyParticle entry for the selected character. Each
 * effect is moved to the given world position before being shown. Init hides all of them, and both
 * Awake and Player.Init call it so effects from the previous run disappear.
 */
using UnityEngine;

public class PlayerDeadParticle : MonoBehaviour
{
    public GameObject[] particles;
    public GameObject[] destroyParticle;

    public static PlayerDeadParticle instance { get; private set; }

    void Awake()
    {
        instance = this;

        Init();
    }

	public void Init()
	{
		foreach (var item in particles)
		{
			item.SetActive(false);
		}
		
		foreach(var item in destroyParticle)
		{
			item.SetActive(false);
		}
	}

    public void PlayDeadParticle(Vector3 position)
    {
        SoundManager.instance.PlaySFX(SFX.DEATH);

		// The selected character index must fit within destroyParticle, just as it must fit
		// Player.characters.
		int characterIdx = RecordManager.instance.characterIndex; 
		
		destroyParticle[characterIdx].transform.position = position;
		destroyParticle[characterIdx].SetActive(true);
    }
    
    public void PlayDeadParticleWater(Vector3 position)
    {
        SoundManager.instance.PlaySFX(SFX.DEATH);
    
        particles[0].transform.position = position;
        particles[0].SetActive(true);
    }
    
    public void PlayDeadParticleBurn(Vector3 position)
    {
        SoundManager.instance.PlaySFX(SFX.DEATH);
    
        particles[1].transform.position = position;
        particles[1].SetActive(true);
    }
}
