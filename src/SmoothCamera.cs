/*
 * Gives the camera a small sway from mouse movement. Each frame, the mouse delta (scaled by
 * sensitivity and amount, clamped to maxAmount) offsets the rest position recorded in Awake, and
 * the local position eases toward that target.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class SmoothCamera : MonoBehaviour
{
    private Vector3 def;
    private Vector3 factor;

    public float amount = 0.02f;
    public float maxAmount = 0.03f;
    public float smooth = 3f;

    void Awake()
    {
        def = transform.localPosition;
    }

    void Update()
    {
        Vector2 offset = new Vector2(CrossPlatformInputManager.GetAxis("m_Mouse X"), -CrossPlatformInputManager.GetAxis("m_Mouse Y")) * GlobalSettings.sensitivity;

        // X is negated so the camera shifts against the look. For example, mouse X 1 at
        // sensitivity 1 gives -0.02, inside the 0.03 cap.
        factor.x = Mathf.Clamp(-offset.x * amount, -maxAmount, maxAmount);
        factor.y = Mathf.Clamp(offset.y * amount, -maxAmount, maxAmount);

        // At 60 fps with smooth 3, each frame closes about 5% of the remaining gap.
        transform.localPosition = Vector3.Lerp(transform.localPosition, def + factor, Time.deltaTime * smooth);
    }
}
