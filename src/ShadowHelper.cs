/*
 * Switches a light's shadows between soft and off. In Awake, a stored Shadow value of 1 turns soft
 * shadows on; otherwise the light keeps its scene setting. Settings calls ActiveShadow when the
 * toggle changes.
 */
using UnityEngine;

public class ShadowHelper : MonoBehaviour
{
    private Light m_light;
    private LightShadows light_shadow;

    void Awake()
    {
        m_light = GetComponent<Light>();
        light_shadow = m_light.shadows;

        if (PlayerPrefs.HasKey("Shadow"))
        {
            bool active = (PlayerPrefs.GetInt("Shadow") == 1) ? true : false;
            if(active) m_light.shadows = LightShadows.Soft;
        }
    }

    public void ActiveShadow(bool active)
    {
        if (active) m_light.shadows = LightShadows.Soft;
        else m_light.shadows = LightShadows.None;
    }
}
