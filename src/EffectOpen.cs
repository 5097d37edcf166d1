/*
 * Each enable plays a two-step iTween scale pop from zero. Its oncomplete callbacks chain
 * EffectFinish and then EffectScaleOn, which hands the scale to a TweenScale played in reverse.
 */
using UnityEngine;
using System.Collections;

public class EffectOpen : MonoBehaviour {
	public TweenScale tweenSacle;

	void OnEnable () {
		// The TweenScale is switched off while iTween drives the scale, so that only one of them
		// writes localScale. OnDisable and EffectScaleOn switch it back on.
		tweenSacle.enabled = false;
		iTween.Stop(gameObject);
		transform.localScale = Vector3.zero;
		Hashtable hash = new Hashtable();
		hash.Add("scale", new Vector3(0.3f, 0.09f, 0.9671874f));
		hash.Add("time", 0.12f);
		hash.Add("easetype", iTween.EaseType.easeInExpo);
		hash.Add("islocal", true);
		hash.Add("oncomplete", "EffectFinish");
		iTween.ScaleTo(gameObject, hash);
	}
	
	void OnDisable () {
		tweenSacle.enabled = true;
		iTween.Stop(gameObject);
	}
	
	public void EffectFinish () {
		Hashtable hash = new Hashtable();
		hash.Add("scale", new Vector3(0.26f, 0.145f, 0.9671874f));
		hash.Add("time", 0.12f);
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("islocal", true);
		hash.Add("oncomplete", "EffectScaleOn");
		iTween.ScaleTo(gameObject, hash);
	}
	
	void EffectScaleOn () {
		tweenSacle.enabled = true;
		tweenSacle.PlayReverse();
	}
}
