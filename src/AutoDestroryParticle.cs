/*
 * Watches the particle system after each enable, checking every half second until it and its
 * children have no live particles, then destroys or deactivates the object according to destroy.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroryParticle : MonoBehaviour
{
	ParticleSystem ps;
	
	public bool destroy = true;
	
	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}

	void OnEnable()
	{
		// Stops any earlier polling loop so only one runs per enable.
		StopAllCoroutines();
		StartCoroutine("ParticleProcess");
	}
	
	IEnumerator ParticleProcess()
	{
		// Waits one frame so the system has played before the first IsAlive check.
		yield return null;
		
		while (true)
		{
			if (!ps.IsAlive(true))
			{
				if(destroy)
				{
					Destroy(gameObject);
				}
				else
				{
					gameObject.SetActive(false);
				}
				
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
}
