/*
 * Turns a row of map buttons into a map picker. Each button passes its index to SelectMap, which
 * moves a highlight marker onto that button and forwards the index to the server list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapGroup : MonoBehaviour {
    public List<Button> buttons = new List<Button>();
    public int selected = 0;
    public GameObject visual_selected;
    public ServerList server_list;
    
    
    void Awake()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            AddListener(buttons[i], i);
        }
    }
	

    public void SelectMap(int num)
    {
        selected = num;

        visual_selected.transform.position = buttons[num].transform.position;

        server_list.SetMap(num);
    }

    void AddListener(Button but, int num)
    {
        but.onClick.AddListener(() => { SelectMap(num); });
    }
}
