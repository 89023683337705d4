using UnityEngine;

/// <summary>
/// Follows its target from behind at a distance and a height.
/// </summary>
public class CarCamera : FollowTargetCamera
{
    public void SetConfig(float distance, float height)
    {
        offset = new Vector3(0f, height, -distance);
    }
}
