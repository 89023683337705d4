/*
 * On-screen stick that feeds two CrossPlatformInput virtual axes. A press shows the knob, and in
 * auto mode also places the base at the touch point. Dragging clamps the knob to radius around
 * startpos and writes the normalized direction to the axes, and release zeroes the axes and flags
 * Update to hide or recentre the stick on the next frame. The axes are registered on enable and
 * removed on disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.CrossPlatformInput.Inputs;

[RequireComponent(typeof(RectTransform))]
public class Joystick : MonoBehaviour,IPointerDownHandler, IPointerUpHandler, IDragHandler  {  
    RectTransform joystick;

    public string horizontalAxisName = "Horizontal";
    public string verticalAxisName = "Vertical";                
    public bool auto;
    public float radius;
    public GameObject joy_model;
    public GameObject joy_sphere;
    [HideInInspector]
    public Vector3 joydelta;
    [HideInInspector]
    public Vector3 lastDelta;
    public Vector2 currpos;
    [HideInInspector]
    public float dist;
    bool touch;
    Vector3 startpos;
    bool returnJoystick;
    UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
    UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; 

    public void OnPointerDown(PointerEventData eventData)
    {
        // In auto mode the stick's centre moves to wherever the press lands; otherwise the centre
        // stays where Start recorded it.
        if (auto)
        {
            startpos = eventData.position;
            joy_sphere.transform.position = startpos;
            joy_model.SetActive(true);
            joy_sphere.SetActive(true);
        }
        else
        {
            joy_model.SetActive(true);            
        }
        joy_model.transform.position = eventData.position;       
        currpos = Vector3.zero;
        returnJoystick = false;
        touch = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        joy_model.transform.position = Pos(eventData.position);
        UpdateVirtualAxes(new Vector2(joydelta.x,joydelta.z));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        returnJoystick = true;
        joydelta = Vector3.zero;
        currpos = Vector2.zero;
        touch = false;
        UpdateVirtualAxes(new Vector2(0f, 0f));
    }
	
	void Start () {
        startpos = transform.position;
    }

    void OnEnable()
    {
        CreateVirtualAxes();
    }

    void OnDisable()
    {
        // remove the joysticks from the cross platform input
        m_HorizontalVirtualAxis.Remove();
        m_VerticalVirtualAxis.Remove();
    }

    private void CreateVirtualAxes()
    {
        // create new axes based on axes to use
        if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        if (CrossPlatformInputManager.AxisExists(verticalAxisName))
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);        
        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
    }

    void UpdateVirtualAxes(Vector2 value)
    {
        m_HorizontalVirtualAxis.Update(value.x);
        m_VerticalVirtualAxis.Update(value.y);
    }
    void Update()
    {
        // Handled in Update so the hide or recentre happens once, after the release event.
        if (returnJoystick)
        {
            if (auto)
            {
                joy_model.SetActive(false);
                joy_sphere.SetActive(false);
            }

            else
            {
                joy_model.transform.position = startpos;               
            }
            
            returnJoystick = false;
        }
    }

    Vector2 Pos(Vector2 postouch)
    {
        // The knob position is the touch offset from startpos capped at radius: startpos
        // (100,100), radius 50 and touch (200,100) give offset (100,0), clamped to (50,0), so
        // currpos is (150,100).
        currpos = Vector2.ClampMagnitude(postouch - ((Vector2)startpos), radius) + ((Vector2)startpos);
        // Screen y maps to z, and normalizing makes the axis output a unit direction however far
        // the knob is pushed; the clamped example gives (1,0,0).
        joydelta = new Vector3(currpos.x - startpos.x, 0, currpos.y - startpos.y).normalized;
        lastDelta = joydelta;
        return currpos;
    }
    public void Reset()
    {
        // Hides the knob, clears the stored deltas and puts the centre back at the component's own
        // position.
        joy_model.SetActive(false);
        joydelta = Vector3.zero;
        lastDelta = Vector3.zero;
        touch = false;
        startpos = transform.position;
    }

  
}
