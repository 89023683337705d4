/*
 * Outside the Space scene, the button becomes non-interactable and the lock icon is shown. In that
 * scene the button is left as configured.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpaceButton : MonoBehaviour
{
    public Image lock_icon;

    void Awake()
    {
        if (Application.loadedLevelName != "Space")
        {
            GetComponent<Button>().interactable = false;
            lock_icon.gameObject.SetActive(true);
        }
    }

    void Update()
    {

    }
}
