/*
 * Kills the player with deadState when a collider enters or stays in the trigger. It does nothing
 * if the player is already dead or the collider is on this object's layer.
 */
using UnityEngine;

public enum DEADSTATE {
	NORMAL, SPARK, BURN, WATER
}

public class Magma : MonoBehaviour {
	public DEADSTATE deadState = DEADSTATE.BURN;
	
	void OnTriggerEnter (Collider other) {
		if (GameState.instance.isDead)
			return;
		
		if (other.gameObject.layer == gameObject.layer)
			return;
		
		GameState.instance.player.DeadByObstacle(transform.position, deadState);
	}

	void OnTriggerStay (Collider other) {
		if (GameState.instance.isDead)
			return;

		if (other.gameObject.layer == gameObject.layer)
			return;
		
		GameState.instance.player.DeadByObstacle(transform.position, deadState);
	}
}
