/*
 * A collectible coin that resets its position and tween on enable. CoinProcess makes it fly and
 * spin, credits one coin, then hides it when the spin ends.
 */
using UnityEngine;
using System.Collections;

public class Coin : MonoBehaviour {

	public TweenPosition tweenPosition;
	public float speed = 10.0f;
	
	void OnEnable () {
		transform.localPosition = new Vector3(0, 0.53f, 0);
		tweenPosition.ResetToBeginning();
	}
	
	public void CoinProcess () {
		tweenPosition.PlayForward();
		
		// Stops any running RotateCoin tween so that repeated calls do not stack rotations.
		iTween.StopByName("RotateCoin");
		Hashtable hash = new Hashtable();
		hash.Clear();
		hash.Add("name", "RotateCoin");
		hash.Add("delay", 0.2f);
		// -1080 degrees is three full turns.
		hash.Add("z", -1080f);
		hash.Add("time", 0.3f);
		hash.Add("islocal", true);
		hash.Add("easetype", iTween.EaseType.easeOutExpo);
		hash.Add("oncomplete", "Complete");
		iTween.RotateTo(gameObject, hash);
		
		// The coin is credited only when a SoundManager instance exists.
		if (SoundManager.instance){
			RecordManager.instance.coin++;
			SoundManager.instance.PlaySFX(SFX.COIN);
		}
	}
	
	void Complete () {
		gameObject.SetActive(false);
	}
}
