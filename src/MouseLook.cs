using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Turns the body around y and pitches the camera, clamped, from the touch pad's axes. The
/// rotations are read from the transforms each frame, so nothing is kept between frames.
/// </summary>
[System.Serializable]
public class MouseLook
{
    public float minimum_x = -85f;
    public float maximum_x = 85f;

    public void Init(Transform character, Transform camera)
    {
    }

    public void LookRotation(Transform character, Transform camera)
    {
        float y_rot = CrossPlatformInputManager.GetAxis("m_Mouse X") * GlobalSettings.sensitivity;
        float x_rot = CrossPlatformInputManager.GetAxis("m_Mouse Y") * GlobalSettings.sensitivity;

        character.localRotation *= Quaternion.Euler(0f, y_rot, 0f);

        float pitch = camera.localEulerAngles.x;
        if (pitch > 180f) pitch -= 360f;
        camera.localRotation = Quaternion.Euler(Mathf.Clamp(pitch - x_rot, minimum_x, maximum_x), 0f, 0f);
    }
}
