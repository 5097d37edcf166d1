/*
 * Each enable hides every fire ball, then shows exactly one picked at random.
 */
using UnityEngine;

public class FireFloor : MonoBehaviour {
	public GameObject[] fireBalls;
	
	void OnEnable () {
		for (int i = 0; i < fireBalls.Length; i++) {
			fireBalls[i].SetActive(false);
		}
		fireBalls[Random.Range(0, fireBalls.Length)].SetActive(true);
	}
}
