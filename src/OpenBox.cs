/*
 * Runs a free gift box. On enable it shakes the box for about a second around its Awake position
 * and plays the opening animation at 1.5x speed. It then credits a random coin bonus and shows it
 * in a tweened label; Escape or Fire1 then hides the gift.
 */
using UnityEngine;
using System.Collections;

public class OpenBox : MonoBehaviour {
	private Vector3 oldPos;
	
	public float gap = 1;
	
	public Animation anim;
	
	public UILabel uiLabel;
	
	public TweenScale uiLabelTween;
	
	void Awake () {
		// Shaking is relative to this position, and OpenBoxProcess restores it when the shake
		// ends. Awake runs before OnEnable starts the first shake.
		oldPos = transform.localPosition;
	}

	void OnEnable () {
		anim.gameObject.SetActive(true);
		uiLabel.gameObject.SetActive(false);
		StartCoroutine(OpenBoxProcess());
	}
	
	void OnDisable () {
		anim.Play("Take 001");
		anim["Take 001"].speed = -1;
		anim["Take 001"].time = 0;
		uiLabel.gameObject.SetActive(false);
	}
	
	IEnumerator OpenBoxProcess () {
		SoundManager.instance.PlaySFX(SFX.GIFTBOX);
		float deltaTime = 0;
		while (deltaTime < 1.0f) {
			deltaTime += Time.deltaTime;
			Vector3 tempPos = Vector3.zero;
			tempPos.x = Random.Range(-1f, 1f) * gap;
			tempPos.y = Random.Range(-1f, 1f) * gap;
			tempPos.z = Random.Range(-1f, 1f) * gap;
			transform.localPosition = oldPos + tempPos;
			yield return null;
		}
		
		transform.localPosition = oldPos;
		
		anim.Stop();
		anim["Take 001"].speed = 1.5f;
	    anim.Play("Take 001");
	    // Waits until no clip on the box is playing before the reward is shown.
	    while (anim.isPlaying) {
	        yield return new WaitForEndOfFrame();
	    }
	
	    anim.gameObject.SetActive(false);
	    // Range(4, 11) gives 4 to 10, so the bonus is 200 to 500 in steps of 50; a roll of 7 gives
	    // 350.
	    int randomBonus = Random.Range(4, 11)*50;
	    RecordManager.instance.coin += randomBonus;
		uiLabel.gameObject.SetActive(true);
		uiLabelTween.ResetToBeginning();
		uiLabelTween.PlayForward();
		uiLabel.text = randomBonus + ":c";
	}
	
	void Update () {
		// Input counts only once the label is showing, which is after the bonus has been credited.
		if (uiLabel.gameObject.activeSelf) {
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Fire1")) {
				GameState.instance.HideFreeGift();
			}
		}
	}
}
