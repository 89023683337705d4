using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Turns pointer drags on this UI element into cross platform virtual axes, using each event's
/// pointer delta.
/// </summary>
public class TouchPad : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler{
    public string horizontalAxisName = "Mouse X";         // The name of the horizontal axis for the cross platform input
    public string verticalAxisName = "Mouse Y";           // The name of the vertical axis for the cross platform input
    [HideInInspector]
    public bool NowTouch;
    public float x, y;
    bool drag;
    int lastDragFrameNumber;
    CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;          // Reference to the joystick in the cross platform input
    CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;            // Reference to the joystick in the cross platform input
    void Start () {
	}
    void OnEnable()
    {
        // Axes are registered on enable and removed on disable, so the named axes exist only while
        // this pad is active.
        CreateVirtualAxes();
    }

    void OnDisable()
    {
        // remove the joysticks from the cross platform input
        CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
    }

    private void CreateVirtualAxes()
    {
        // create new axes based on axes to be mapped
        if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
        {
            // An axis already registered under the same name is replaced, not shared.
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        }

        if (CrossPlatformInputManager.AxisExists(verticalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        }

        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
    }

    private void UpdateVirtualAxes(Vector2 value)
    {
        // Raw pixel deltas are scaled down tenfold, e.g. a 20 pixel drag gives an axis value of 2.
        value *= 0.1f;
        m_HorizontalVirtualAxis.Update(value.x);
        m_VerticalVirtualAxis.Update(value.y);
    }

    public void OnDrag(PointerEventData eventData)
    {
        drag = true;
        x = eventData.delta.x;
        y = eventData.delta.y;
        // Stored so Update can tell when drag events stopped while the pointer is still held.
        lastDragFrameNumber = Time.renderedFrameCount;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        drag = false;
        
        x = 0;
        y = 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        drag = true;
        // The press is handled as a drag, so its delta and frame number are recorded at once.
        OnDrag(eventData);
    }

    // Update is called once per frame
    void Update () {
        if (drag)
        {
            // No drag event for more than two rendered frames means the pointer is held still, so
            // the axes drop to zero instead of repeating the last delta.
            if (lastDragFrameNumber < Time.renderedFrameCount - 2)
            {
                x = 0f;
                y = 0f;
            }
        }
        // Axes are pushed every frame, including zeros after release.
        UpdateVirtualAxes(new Vector2(x, y));
    }
}
