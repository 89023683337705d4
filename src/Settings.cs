/*
 * Connects the settings UI to quality level, mouse sensitivity, draw distance, FPS meter, shadows
 * and the screenshot button. Start fills the controls from current values and PlayerPrefs. Each UI
 * callback applies its change at once, storing toggles in PlayerPrefs as 1 or 0. Shadow and
 * draw-distance changes are passed to the ShadowHelper and FarHelper found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    public Dropdown graphic_drop_down;
    public Slider sensitivity_slider;
    public GameObject fps_meter;
    public Toggle fps_meter_toogle, shadow_toogle;
    public Slider far_slider;
    public GameObject screen_shot_button;
    public Toggle screen_shot_toogle;

    void Start()
    {
        graphic_drop_down.value = GetGraphic();
        sensitivity_slider.value = GlobalSettings.sensitivity;
        far_slider.value = GlobalSettings.far;

        // Toggles with no saved key keep their inspector state.
        if (PlayerPrefs.HasKey("FpsMetter"))
        {
            bool active = (PlayerPrefs.GetInt("FpsMetter") == 1) ? true : false;
            fps_meter.SetActive(active);
            fps_meter_toogle.isOn = active;
        }
        if (PlayerPrefs.HasKey("Shadow"))
        {
            bool active = (PlayerPrefs.GetInt("Shadow") == 1) ? true : false;
            shadow_toogle.isOn = active;
        }
        if (PlayerPrefs.HasKey("ScreenShot"))
        {
            bool active = (PlayerPrefs.GetInt("ScreenShot") == 1) ? true : false;
            screen_shot_button.SetActive(active);
            screen_shot_toogle.isOn = active;
        }
    }

    public void DefaultSettings()
    {
        // Defaults are written only to the controls, not directly to GlobalSettings or
        // PlayerPrefs.
        graphic_drop_down.value = 1;
        sensitivity_slider.value = 0.9f;
        far_slider.value = 900f;
        shadow_toogle.isOn = false;
        fps_meter_toogle.isOn = false;
        screen_shot_toogle.isOn = false;
    }

    public void SetSensitivity(float value)
    {
        GlobalSettings.SetSensitivity(value);
    }

    public void SetFar(float value)
    {
        GlobalSettings.SetFar(value);
        // The FarHelper found in the scene re-applies the stored distance.
        FindObjectOfType<FarHelper>().SetFar();
    }

    public void ActiveFpsMeter(bool active)
    {
        fps_meter.SetActive(active);
        PlayerPrefs.SetInt("FpsMetter", active ? 1 : 0);
    }

    public void ActiveSceenShot(bool active)
    {
        screen_shot_button.SetActive(active);
        PlayerPrefs.SetInt("ScreenShot", active ? 1 : 0);
    }

    public void ActiveShadow(bool active)
    {
        PlayerPrefs.SetInt("Shadow", active ? 1 : 0);
        FindObjectOfType<ShadowHelper>().ActiveShadow(active);
    }

    public void SetGraphic(int i)
    {
        // Dropdown indices 0-2 map to quality levels 3-5. Any other index falls back to level 0.
        int set_index = 0;

        switch(i)
        {
            case 0:
                set_index = 3;
                break;
            case 1:
                set_index = 4;
                break;
            case 2:
                set_index = 5;
                break;
        }
        QualitySettings.SetQualityLevel(set_index);
    }

    int GetGraphic()
    {
        // The inverse of SetGraphic. Levels outside 3-5 show as the first option.
        int current_index = QualitySettings.GetQualityLevel();
        switch(current_index)
        {
            case 3:
                return 0;
            case 4:
                return 1;
            case 5:
                return 2;
        }
        return 0;
    }
}
