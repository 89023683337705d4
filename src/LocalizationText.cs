/*
 * Sets this Text to the localized word keyed by the GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationText : MonoBehaviour {

	void Awake () {
        GetComponent<Text>().text = Localization.Instance.GetWord(gameObject.name);
    }
	
}
