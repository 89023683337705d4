/*
 * Spins the object about its local z axis at 50 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class RotateIcon : MonoBehaviour 
{
	void Update()
    {
        transform.Rotate(Vector3.back * 50 * Time.deltaTime);
    }
}
