/*
 * Shows a flag sprite and a VK icon for the current language of the sibling Localization. The
 * sprite index is the language value minus one, so country_images[0] is ru and [1] is en; the icon
 * is shown only for ru, though Start only ever turns it on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Localization))]
public class LocalizationHelper : MonoBehaviour {
    Localization localization;

    public Image image;
    public Sprite[] country_images;
    public GameObject vk_icon;

    void Awake ()
    {
        localization = GetComponent<Localization>();
    }

	void Start () {	       
        image.sprite = country_images[(int)localization.language - 1];
        if (localization.language == Localization.LangType.ru)
        {
            vk_icon.SetActive(true);
        }
    }
	
    public void NextLanguage()
    {
        localization.NextLanguage();
        image.sprite = country_images[(int)localization.language - 1];
        if (localization.language == Localization.LangType.ru)
        {
            vk_icon.SetActive(true);
        }
        else
        {
            vk_icon.SetActive(false);
        }
    }

}
