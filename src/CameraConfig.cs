/*
 * Per-vehicle camera settings, held in serializable nested classes the inspector can edit: a
 * distance and height for the car and aeroplane follow views, and a pivot and orbit distance for
 * free look.
 */
using UnityEngine;

/// <summary>
/// How the vehicle cameras follow this vehicle.
/// </summary>
public class CameraConfig : MonoBehaviour
{
    public FollowConfig car_config = new FollowConfig();
    public FollowConfig aeroplane_config = new FollowConfig();
    public FreeLookConfig free_look_config = new FreeLookConfig();

    [System.Serializable]
    public class FollowConfig
    {
        public float distance = 6f;
        public float height = 2f;
    }

    [System.Serializable]
    public class FreeLookConfig
    {
        public Vector3 pivot = Vector3.up;
        public float distance = 5f;
    }
}
