using UnityEngine;

/// <summary>
/// Follows its target at an offset in the target's space and looks at it.
/// </summary>
public class FollowTargetCamera : MonoBehaviour
{
    public Vector3 offset = new Vector3(0f, 3f, -8f);

    protected Transform target;

    public void SetTarget(Transform new_target)
    {
        target = new_target;
    }

    protected virtual void LateUpdate()
    {
        if (target == null) return;
        transform.position = target.position + target.rotation * offset;
        transform.LookAt(target);
    }
}
