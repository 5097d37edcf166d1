/*
 * Loops a spark trap while enabled. For speed seconds, sparks light one after another, the
 * collider is on and the audio plays. Then, for another speed seconds, everything is off.
 */
using UnityEngine;
using System.Collections;

public class SparkTrap : MonoBehaviour 
{
    public GameObject[] sparks;
    public Collider collider;
    public AudioSource audio;

    float speed = 0.75f;

    void OnEnable()
    {
        // The cycle starts only if more than five seconds have passed since the app launched;
        // enabling the trap earlier leaves it idle.
        if (Time.realtimeSinceStartup > 5)
        StartCoroutine(SparkProcess());
    }

    IEnumerator SparkProcess()
    {
        while (true)
        {
            float deltaTime = 0;
            int lastSparkIndex = 0;
            int sparkIndex = 0;
            
            audio.Stop();

            for (int i = 0; i < sparks.Length; i++)
            {
                sparks[i].SetActive(false);
            }
            collider.enabled = true;
            // The trap's own AudioSource follows the SoundManager effects mute, checked at the
            // start of each on-phase.
            if(!SoundManager.instance.sfxMute) audio.Play();

            while (deltaTime < speed)
            {
                deltaTime += Time.deltaTime;

                // Each physics step hides the previous spark and shows the next, wrapping with the
                // modulo: three sparks run 0, 1, 2, 0. On the first step both indices are 0, so
                // spark 0 is hidden and then shown.
                sparks[lastSparkIndex].SetActive(false);
                sparks[sparkIndex].SetActive(true);
                lastSparkIndex = sparkIndex;
                sparkIndex++;
                sparkIndex %= sparks.Length;

                yield return new WaitForFixedUpdate();
            }

            collider.enabled = false;
            deltaTime = 0;
            audio.Stop();
            
            for (int i = 0; i < sparks.Length; i++)
            {
                sparks[i].SetActive(false);
            }

            // In the off-phase the collider is disabled and all sparks are hidden, so the trap
            // cannot hurt during this wait.
            yield return new WaitForSeconds(speed);
        }
    }
}
