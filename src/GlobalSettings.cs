/*
 * Keeps look sensitivity and the far distance as static values loaded from PlayerPrefs in Awake,
 * and writes the defaults when a key is missing. The setters update both the static value and the
 * stored one. The key "Sensivity" must be spelled exactly this way wherever it is read.
 */
using UnityEngine;

public class GlobalSettings : MonoBehaviour {

    public static float sensitivity = 0.9f;
    public static float far = 900;

    void Awake()
    {
        if (PlayerPrefs.HasKey("Sensivity")) sensitivity = PlayerPrefs.GetFloat("Sensivity");
        else PlayerPrefs.SetFloat("Sensivity", sensitivity);
        if (PlayerPrefs.HasKey("Far")) far = PlayerPrefs.GetFloat("Far");
        else PlayerPrefs.SetFloat("Far", far);
    }

    public static void SetSensitivity(float value)
    {
        sensitivity = value;
        PlayerPrefs.SetFloat("Sensivity", sensitivity);
    }

    public static void SetFar(float value)
    {
        far = value;
        PlayerPrefs.SetFloat("Far", far);
    }
}
