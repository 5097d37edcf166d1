/*
 * Spins the object at 50 degrees per second about its own right axis and the world up axis.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    void Update () 
    {
        transform.Rotate(Vector3.right * Time.deltaTime * 50 );
        transform.Rotate(Vector3.up * Time.deltaTime * 50 , Space.World);
    }
}
