/*
 * Holds an array of door objects assigned in the inspector.
 */
using UnityEngine;

public class Door : MonoBehaviour {
	public GameObject[] doors;
	
	public void DoorOpen () {
	}
}
