using UnityEngine;

public class CameraViewPortTest : MonoBehaviour {

	public float distance = 10;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 pos = new Vector3 (0, 0, distance);
		Vector3 left = Camera.main.ViewportToWorldPoint (pos);
		pos.Set (1, 1, distance);
		Vector3 right = Camera.main.ViewportToWorldPoint (pos);

		// x and z get left minus right, usually negative, and y is 1 for any nonzero width.
		transform.localScale = new Vector3 (left.x - right.x, (left.x - right.x) / (left.x - right.x), left.x - right.x);
	}
}
