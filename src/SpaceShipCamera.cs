/*
 * Makes the camera trail a target by easing its position and rotation toward the target on each
 * physics step. With no target it stays where it is. SetTarget changes or clears what it follows.
 */
using UnityEngine;

public class SpaceShipCamera : MonoBehaviour
{
    public Transform target;
    public float CameraFollowDamping = 10.0f;
    public float CameraRotationDamping = 10.0f;

    void Start()
    {

    }

    void FixedUpdate()
    {
        if (target == null)
            return;
        // With damping 10 and Unity's default 0.02 s fixed step, each step covers a fifth of the
        // remaining gap.
        transform.position = Vector3.Lerp(transform.position, target.position, CameraFollowDamping * Time.deltaTime);
        transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, CameraRotationDamping * Time.deltaTime);
    }

    public void SetTarget(Transform t)
    {
        target = t;
    }
}
