using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Orbits a pivot on its target at a distance, turned by the touch pad's axes.
/// </summary>
public class FreeLookCamera : FollowTargetCamera
{
    private Vector3 pivot;
    private float yaw;
    private float pitch = 15f;

    public void SetConfig(Vector3 new_pivot, float distance)
    {
        pivot = new_pivot;
        offset = new Vector3(0f, 0f, -distance);
    }

    protected override void LateUpdate()
    {
        if (target == null) return;
        yaw += CrossPlatformInputManager.GetAxis("m_Mouse X") * GlobalSettings.sensitivity;
        pitch = Mathf.Clamp(pitch - CrossPlatformInputManager.GetAxis("m_Mouse Y") * GlobalSettings.sensitivity, -80f, 80f);
        transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
        transform.position = target.position + pivot + transform.rotation * offset;
    }
}
