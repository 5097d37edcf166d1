/*
 * Moves an awl trap in an endless loop: it slides down from upPos over 0.36 s, waits 0.8 s, plays
 * its sound unless effects are muted, snaps back up over 0.08 s and waits 0.8 s again.
 */
using UnityEngine;
using System.Collections;

public class TrapAwl : MonoBehaviour
{
    public AudioSource audio;

    Vector3 downPos = new Vector3(0f, 0f, -0.41f);
    Vector3 upPos = new Vector3(0f, 0f, 0.65f);

    void OnEnable()
    {
        // The loop only starts when the object is enabled more than five seconds after app start;
        // an earlier enable leaves the trap still.
        if (Time.realtimeSinceStartup > 5f)
        {
            StartCoroutine(AwlProcess());
        }
    }

    IEnumerator AwlProcess()
    {
        float deltaTime = 0f;

        while(true)
        {
            deltaTime = 0f;
            
            // 떨어짐
            transform.localPosition = upPos;
            while (deltaTime < 0.36f)
            {
                deltaTime += Time.deltaTime;
                // Lerp clamps its fraction to 1, so a frame that overshoots, such as 0.38 / 0.36,
                // still stops exactly at downPos.
                transform.localPosition = Vector3.Lerp(upPos, downPos, deltaTime / 0.36f);
                
                yield return new WaitForFixedUpdate();
            }
            
            yield return new WaitForSeconds(0.8f);

            // 올라감
            deltaTime = 0f;
            
            // 밑에 닿으면서 소리
            if (!SoundManager.instance.sfxMute)
            {
                audio.Play();
            }
            
            while (deltaTime < 0.08f)
            {
                deltaTime += Time.deltaTime;
                transform.localPosition = Vector3.Lerp(downPos, upPos, deltaTime / 0.08f);
                
                yield return new WaitForFixedUpdate();
            }
            
            yield return new WaitForSeconds(0.8f);
        }
    }
}
