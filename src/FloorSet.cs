using UnityEngine;
using System.Collections;

public enum FLOORSET {
	UP, DOWN, LEFT, RIGHT
}

public enum COLLISIONSTATE {
	OK, FAIL, RESET
}

/// <summary>
/// The order must match the traps array.
/// </summary>
public enum TRAP {
	SPARK, AWL, FIRE, WATER
}

/// <summary>
/// One tile with four sides indexed by MOVEWAY as 0 UP, 1 DOWN, 2 LEFT, 3 RIGHT. doorFrameSet,
/// doorSet, effectSetOpen, effectSetLock and walls all use that order.
/// </summary>
public class FloorSet : MonoBehaviour {
	/// <summary>
	/// The door frame set, it contains blocking rect and door rect.
	/// </summary>
	public GameObject[] doorFrameSet;
	
	/// <summary>
	/// The door set, it contains real door object information.
	/// </summary>
	public GameObject[] doorSet;
	
	/// <summary>
	/// The effect set open, very small objects in this array that is animating when opening the door.
	/// 0 : UP
	/// 1 : DOWN
	/// 2 : LEFT
	/// 3 : RIGHT
	/// </summary>
	public GameObject[] effectSetOpen;
	
	/// <summary>
	/// The effect set lock, very small objects in this array that is animating when cannot open the door you want.
	/// 0 : UP
	/// 1 : DOWN
	/// 2 : LEFT
	/// 3 : RIGHT
	/// </summary>
	public GameObject[] effectSetLock;
	
	/// <summary>
	/// The walls, ex) front wall, back wall, left wall, right wall.
	/// </summary>
	public GameObject[] walls;
	
	/// <summary>
	/// The walls side.
	/// </summary>
	public GameObject[] wallsSide;
	
	/// <summary>
	/// game object 'deco'.
	/// </summary>
	public Deco deco;

	/// <summary>
	/// Shuffle reorders this array in place, so each opening starts from the previous order.
	/// </summary>
	private float[] randomDoorTime = {0, 0.15f, 0.3f, 0.45f};
	
	/// <summary>
	/// Open direction registration.
	/// </summary>
	public MOVEWAY _openWay;
	
	/// <summary>
	/// The next floorset.
	/// </summary>
	[HideInInspector]
	public FloorSet[] nextSet;
	
	/// <summary>
	/// The floorset type.
	/// </summary>
	public FLOORSET floorSet;
	
	/// <summary>
	/// flag for last floorset.
	/// </summary>
	public bool lastObjecct;
	
	/// <summary>
	/// Checks wether we are the only one or not.
	/// </summary>
	public bool single = true;
	
	/// <summary>
	/// The traps.
	/// </summary>
	public GameObject[] traps;
	
	/// <summary>
	/// The last trap.
	/// </summary>
	public TRAP lastTrap;
	
	void Awake () {
		GameState.instance.AddFloorSet(this);
	}
	
	/// <summary>
	/// Init the floorset.
	/// </summary>
	public void Init () {
		for (int i = 0; i < effectSetOpen.Length; i++) {
			effectSetOpen[i].SetActive(false);
		}
		
		for (int i = 0; i < effectSetLock.Length; i++) {
			effectSetLock[i].SetActive(false);
		}
		
		for (int i = 0; i < walls.Length; i++) {
			WallActive(i, true);
		}
	}
	
	/// <summary>
	/// Open the way we want.
	/// </summary>
	/// <param name='newOpenWay'>
	/// New open way.
	/// </param>
	public void OpenWay (MOVEWAY newOpenWay) {
		_openWay = newOpenWay;
		Init();
		// Cancels the shaking and opening of any earlier call before the new layout starts.
		this.StopAllCoroutines();
		StartCoroutine("OpenWayProcess", newOpenWay);
	}
	
	/// <summary>
	/// First map initialization.
	/// </summary>
	public void FirstMap () {
		Init();
		for (int i = 0; i < doorFrameSet.Length; i++) {
			doorFrameSet[i].SetActive(false);
			doorSet[i].SetActive(false);
		}
		// The first tile shows only the UP frame, with no door, and the open effect already on.
		doorFrameSet[(int)MOVEWAY.UP].SetActive(true);
		doorSet[(int)MOVEWAY.UP].SetActive(false);
		effectSetOpen[(int)MOVEWAY.UP].SetActive(true);
		_openWay = MOVEWAY.UP;
	}
	
	/// <summary>
	/// Opens the way process.
	/// </summary>
	/// <returns>
	/// The way process.
	/// </returns>
	/// <param name='newOpenWay'>
	/// New open way.
	/// </param>
	IEnumerator OpenWayProcess (MOVEWAY newOpenWay) {
		int neverOpenWay = (int)GameState.instance.neverOpenWay;
		
		deco.DecoDecision();
		for (int i = 0; i < doorFrameSet.Length; i++) {
			doorFrameSet[i].SetActive(true);
			doorSet[i].SetActive(true);
		}
		
		int openWayIndex = (int)newOpenWay;
		// In half of the cases the open way has no visible frame. Its open effect still appears at
		// the end, with the secret-door sound.
		bool showWayDoor = Random.Range(0, 10) < 5;
		if (!showWayDoor) {
			doorFrameSet[openWayIndex].SetActive(false);
			doorSet[openWayIndex].SetActive(false);
		}
		
		// A random door will not open.
		if (Random.Range(0, 4) <= 1) {
			int removeDoorIndex = Random.Range(0, 4);
			if (openWayIndex == removeDoorIndex) {
				// sure new removeDoorIndex is different with openWayIndex.
				removeDoorIndex++; removeDoorIndex %= 4;
			}
			doorFrameSet[removeDoorIndex].SetActive(false);
			doorSet[removeDoorIndex].SetActive(false);
		}
		
		// neverOpenWay, set true meaning close.
		doorFrameSet[neverOpenWay].SetActive(true);
		doorSet[neverOpenWay].SetActive(false);
		
		yield return new WaitForSeconds(0.2f);
		effectSetLock[neverOpenWay].SetActive(true);
		effectSetOpen[neverOpenWay].SetActive(false);

		yield return new WaitForSeconds(0.1f);

		// random sorting.
		Shuffle(randomDoorTime);
		float openTime = 0;
		for (int i = 0; i < effectSetLock.Length; i++) {
			if (doorFrameSet[i].activeSelf) {
				if (neverOpenWay == i)
					continue;

				// The open way's lock effect is switched off. Every other visible side gets a lock
				// effect after its shuffled delay.
				if ((int)_openWay == i) {
					StartCoroutine(DoorRandomActive(effectSetLock[i], doorFrameSet[i], doorSet[i], false, randomDoorTime[i], false, false));
					openTime = randomDoorTime[i];
				} else {
					StartCoroutine(DoorRandomActive(effectSetLock[i], doorFrameSet[i], doorSet[i], true, randomDoorTime[i], false, false));
				}
			}
		}
		// This delay is drawn separately and may equal another side's. The door sound plays only
		// here.
		StartCoroutine(DoorRandomActive(effectSetOpen[openWayIndex], doorFrameSet[openWayIndex], doorSet[openWayIndex], true, randomDoorTime[Random.Range(0, 4)], true, showWayDoor));
	}
	
	private void Shuffle(float[] array)
	{
		for (int i = array.Length - 1; i > 0; i--) {
			// Random.Range excludes its maximum, so entry i swaps with any of 0 to i, itself too.
			int random = Random.Range(0, i+1);
			float temp = array[random];
			array[random] = array[i];
			array[i] = temp;
		}
	}
	
	/// <summary>
	/// Determines whether the way you want to go is open or not.
	/// </summary>
	/// <returns>
	/// The collision.
	/// </returns>
	/// <param name='playerMoveWay'>
	/// Player move way.
	/// </param>
	public COLLISIONSTATE CheckCollision (MOVEWAY playerMoveWay) {
		// RESET covers sides with no lock effect yet. That includes sides that are still shaking
		// or whose frame was removed.
		COLLISIONSTATE returnState = COLLISIONSTATE.RESET;
		if (_openWay == playerMoveWay) {
			returnState = COLLISIONSTATE.OK;
		} else {
			int moveWayIndex = (int)playerMoveWay;
			if (effectSetLock[moveWayIndex].activeSelf) {
				returnState = COLLISIONSTATE.FAIL;
			}
		}
		
		return returnState;
	}
	
	public IEnumerator DoorRandomActive (GameObject obj, GameObject doorFrame, GameObject door, bool activeState, float time, bool soundDoor, bool showDoor) {
		float deltaTime = 0;
		Vector3 framePos = doorFrame.transform.localPosition;
		// The frame shakes up to 0.08 along its right axis, and the door follows, until time runs
		// out. A zero time skips straight to the final state.
		while (deltaTime < time)
		{
			deltaTime += Time.deltaTime;
			Vector3 shakeValue = doorFrame.transform.right * Random.Range(-0.08f, 0.08f);
			doorFrame.transform.localPosition = framePos + shakeValue;
			door.transform.localPosition = doorFrame.transform.localPosition;
			yield return new WaitForEndOfFrame();			
		}
		doorFrame.transform.localPosition = framePos;
		door.transform.localPosition = framePos;
		obj.SetActive(activeState);
		// The door mesh is always hidden at the end, whether the effect was turned on or off.
		door.SetActive(false);
		if (soundDoor) {
			if (showDoor) {
		 		SoundManager.instance.PlaySFX(SFX.DOOR1);
			} else {
		 		SoundManager.instance.PlaySFX(SFX.SECRETDOOR);
			}
		}
	}

	/// <summary>
	/// hide wall when you opening way.
	/// </summary>
	public void HideWall () {
		int moveWay = (int)_openWay;
		
		WallActive(moveWay, false);
	}
	
	/// <summary>
	/// Repairs the wall when you playing multi mode, because block you.
	/// </summary>
	public void RepairWallForMulti () {
		// floorSet is used as a wall index, so its value must be 0 to 3.
		int moveWay = (int)floorSet;
		
		WallActive(moveWay, true);
	}
	
	/// <summary>
	/// walls el active function
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	/// <param name='state'>
	/// State.
	/// </param>
	void WallActive (int index, bool state) {
		// Each side has two corner pieces, and adjacent sides share them (0 with UP and LEFT, for
		// example). Hiding one wall also hides corners its neighbours use, until Init shows them
		// again.
		walls[index].SetActive(state);
		if (index == (int)MOVEWAY.UP) {
			wallsSide[0].SetActive(state);
			wallsSide[1].SetActive(state);
		} else if (index == (int)MOVEWAY.DOWN) {
			wallsSide[2].SetActive(state);
			wallsSide[3].SetActive(state);
		} else if (index == (int)MOVEWAY.LEFT) {
			wallsSide[0].SetActive(state);
			wallsSide[2].SetActive(state);
		} else if (index == (int)MOVEWAY.RIGHT) {
			wallsSide[1].SetActive(state);
			wallsSide[3].SetActive(state);
		}
	}
	
	/// <summary>
	/// Inits the traps.
	/// </summary>
	public void InitTraps () {
		for (int i = 0; i < traps.Length; i++) {
			traps[i].SetActive(false);
		}
		
		// The TRAP value must match the order of traps. traps needs at least one entry.
		lastTrap = (TRAP)Random.Range(0, traps.Length);
		traps[(int)lastTrap].SetActive(true);
	}
}
