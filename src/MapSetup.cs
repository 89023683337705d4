/*
 * Sets the global physics gravity from the gravity field when the object wakes.
 */
using UnityEngine;

public class MapSetup : MonoBehaviour
{

    public Vector3 gravity = Vector3.down*9.81f;

    private void Awake()
    {
        Physics.gravity = gravity;
    }

    private void Update()
    {
       
    }
}
