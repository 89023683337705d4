using UnityEngine;

/// <summary>
/// Sets its camera's far plane to the view distance of the settings.
/// </summary>
[RequireComponent(typeof(Camera))]
public class FarHelper : MonoBehaviour
{
    void Start()
    {
        SetFar();
    }

    public void SetFar()
    {
        GetComponent<Camera>().farClipPlane = GlobalSettings.far;
    }
}
