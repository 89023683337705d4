/*
 * Casts a ray from the local player's camera four times a second and updates the GUI from what it
 * hits. A hit Player shows its name in ray_info_text, and a Vehicle or Mechanism within 8 units
 * shows the sit-down or action button. When the ray hits nothing, the text is cleared and both
 * buttons are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RayHelper : Photon.MonoBehaviour 
{
    public Transform camera;
    
    GUIManager gui_manager;
    RaycastHit hit;
    
	void Start()
    {
        // Only the local player's instance runs; the others disable the component and never start
        // the coroutine.
        if (!photonView.isMine)
        {
            enabled = false;
            return;
        }

        gui_manager = GetComponent<PlayerManager>().gui_manager;

        StartCoroutine(RayCasting());
    }

    IEnumerator RayCasting()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.25f);

            Ray ray = new Ray(camera.position, camera.forward);
            // The ray reaches 20 units, but the 8-unit checks below measure to the hit object's
            // transform position, not to hit.point.
            if (Physics.Raycast(ray, out hit, 20))
            {
                string tag = hit.transform.tag;

                if (tag == "Player")
                {
                    gui_manager.ray_info_text.text = hit.transform.name;
                }
                else
                {
                    gui_manager.ray_info_text.text = string.Empty;
                }
                if(tag == "Vehicle" && Vector3.Distance(camera.position, hit.transform.position) <= 8)
                {
                    // activeSelf is checked first, so SetActive is called only when the state
                    // changes.
                    if(!gui_manager.sit_down_button.activeSelf)
                    {
                        gui_manager.sit_down_button.SetActive(true);
                    }
                }
                else
                {
                    if(gui_manager.sit_down_button.activeSelf)
                    {
                        gui_manager.sit_down_button.SetActive(false);
                    }
                }

                if(tag == "Mechanism" && Vector3.Distance(camera.position, hit.transform.position) <= 8)
                {
                    if(!gui_manager.action_button.activeSelf)
                    {
                        gui_manager.action_button.SetActive(true);
                    }
                }
                else
                {
                    if(gui_manager.action_button.activeSelf)
                    {
                        gui_manager.action_button.SetActive(false);
                    }
                }

            }
            else
            {
                // Nothing within 20 units: clear the text and hide both buttons.
                gui_manager.ray_info_text.text = string.Empty;

                if(gui_manager.sit_down_button.activeSelf)
                {
                    gui_manager.sit_down_button.SetActive(false);
                }

                if (gui_manager.action_button.activeSelf)
                {
                    gui_manager.action_button.SetActive(false);
                }
            }
        }
    }
}
