/*
 * Each enable restarts a two-step iTween scale pop: from zero to a first local scale, then,
 * through the EffectFinish callback, to a second scale.
 */
using UnityEngine;
using System.Collections;

public class EffectLock : MonoBehaviour {

	void OnEnable () {
		// Stopping running tweens first means a re-enable mid-animation starts cleanly from zero.
		iTween.Stop(gameObject);
		transform.localScale = Vector3.zero;
		Hashtable hash = new Hashtable();
		hash.Add("scale", new Vector3(0.3f, 0.09f, 0.9671874f));
		hash.Add("time", 0.12f);
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("islocal", true);
		hash.Add("oncomplete", "EffectFinish");
		iTween.ScaleTo(gameObject, hash);
	}
	
	public void EffectFinish () {
		Hashtable hash = new Hashtable();
		hash.Add("scale", new Vector3(0.2242993f, 0.1121388f, 0.9671874f));
		hash.Add("time", 0.12f);
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("islocal", true);
		iTween.ScaleTo(gameObject, hash);
	}
}
