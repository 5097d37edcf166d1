/*
 * Randomly turns a piece and shows up to two of its deco objects.
 */
using UnityEngine;

public class Deco : MonoBehaviour {
	/// <summary>
	/// The deco object.
	/// </summary>
	public GameObject[] decoObject;
	
	/// <summary>
	/// decoration decision.
	/// </summary>
	public void DecoDecision () {
		// Values 0–3 give a turn of 0, 90, 180 or 270 degrees.
		int randomValue = Random.Range(0, 4);
		transform.localEulerAngles = new Vector3(0, 90*randomValue, 0);
		for (int i = 0; i < decoObject.Length; i++) {
			decoObject[i].SetActive(false);
		}
		
		// Values 0–2 of 0–9 give a 30% chance of no decoration.
		if (Random.Range(0, 10) < 3)
			return;
		
		int index = Random.Range(0, decoObject.Length);
		decoObject[index].SetActive(true);
		if (Random.Range(0, 10) < 6) {
			// The offsets run from 1 to Length-1, so nextIndex differs from index. For example,
			// Length 4 and index 2 give 3, 0 or 1.
			int nextIndex = (Random.Range(index+1, index+decoObject.Length))%(decoObject.Length);
			decoObject[nextIndex].SetActive(true);
		}
	}
}
