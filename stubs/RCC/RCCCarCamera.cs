// Stand-in for Realistic Car Controller's car camera: it follows its target from behind at
// distance and height.
using UnityEngine;

public class RCCCarCamera : MonoBehaviour
{
    public float distance = 6f, height = 2f;
    Transform target;

    public void SetTarget(Transform target) => this.target = target;

    void LateUpdate()
    {
        if (target == null) return;
        transform.position = target.position - target.forward * distance + Vector3.up * height;
        transform.LookAt(target);
    }
}
