/*
 * Shows the Photon room list one page at a time so only one page of room buttons exists at once.
 * UpdateRoomList takes a snapshot of the rooms, updates the player and server counts, computes the
 * page count and shows page 1. NextPage and PreviousPage move within pages 1 to pages over that
 * same snapshot. Each page rebuild destroys the earlier buttons and resets the scroll to the top.
 * When there is more than one page, it adds a range-labelled switch button above and below the
 * room buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectOptimizer : MonoBehaviour
{
    public Text player_count_text, servers_count_text;
    public ScrollRect scroll_rect;
    public GameObject switch_button_prefab, server_button;
    public Transform button_parent;

    /// <summary>
    /// Rooms per page.
    /// </summary>
    public int room_count = 30;

    public int pages, current_page;

    private RoomInfo[] room_info;
    private ServerList server_list;

    private List<GameObject> switch_buttons = new List<GameObject>();
    private List<GameObject> room_buttons = new List<GameObject>();

    void Awake()
    {
        server_list = GetComponent<ServerList>();
    }

    void Update()
    {

    }

    public void UpdateRoomList()
    {
        room_info = PhotonNetwork.GetRoomList();

        player_count_text.text = Localization.Instance.GetWord("Players") + ": " + PhotonNetwork.countOfPlayers.ToString();
        servers_count_text.text = Localization.Instance.GetWord("Servers") + ": " + room_info.Length.ToString();

        // For example, 65 rooms at 30 per page gives 3 pages, and an empty list gives 0.
        pages = Mathf.CeilToInt((float)room_info.Length / room_count);

        UpdatePage(1);
    }

    void UpdatePage(int page)
    {
        // 1 is the top of a vertical scroll rect.
        scroll_rect.verticalNormalizedPosition = 1f;

        GameObject button_instantiate = null;
        current_page = page;

        foreach (GameObject button in room_buttons)
        {
            if (button != null) Destroy(button);
        }
        room_buttons.Clear();

        foreach (GameObject button in switch_buttons)
        {
            if (button != null) Destroy(button);
        }
        switch_buttons.Clear();

        // Pages are 1-based, so page 3 with 30 per page starts at index 60.
        int first_index = room_count * page - room_count;
        int first_room = first_index + 1;
        // The label range is 1-based and capped at the room count, so page 3 of 65 rooms reads
        // 61-65.
        int last_room = (first_index + room_count > room_info.Length) ? room_info.Length : (first_index + room_count);

        if (pages > 1)
        {
            button_instantiate = Instantiate(switch_button_prefab);
            button_instantiate.transform.SetParent(button_parent);
            button_instantiate.transform.localScale = new Vector3(1f, 1f, 1f);
            button_instantiate.transform.localPosition = new Vector3(0, 0, 0);
            // The switch button keeps this component so that its clicks call NextPage or
            // PreviousPage.
            button_instantiate.GetComponent<ScrollRectOptimizerButton>().Setup(first_room + "-" + last_room, this);

            switch_buttons.Add(button_instantiate);
        }

        for (int i = first_index; i < first_index + room_count; i++)
        {
            // Stops the last page early when fewer than room_count rooms remain.
            if (i >= room_info.Length) break;

            GameObject instantiate_button = Instantiate(server_button);
            room_buttons.Add(instantiate_button);

            instantiate_button.transform.SetParent(button_parent);
            instantiate_button.transform.localScale = new Vector3(1f, 1f, 1f);
            instantiate_button.transform.localPosition = new Vector3(0, 0, 0);
            instantiate_button.GetComponent<ServerButton>().SetupInfo(room_info[i], server_list);
        }

        if (pages > 1)
        {
            button_instantiate = Instantiate(switch_button_prefab);
            button_instantiate.transform.SetParent(button_parent);
            button_instantiate.transform.localScale = new Vector3(1f, 1f, 1f);
            button_instantiate.transform.localPosition = new Vector3(0, 0, 0);
            button_instantiate.GetComponent<ScrollRectOptimizerButton>().Setup(first_room + "-" + last_room, this);
            
            switch_buttons.Add(button_instantiate);
        }
    }

    public void NextPage()
    {
        if (current_page + 1 > pages) { return; }
        UpdatePage(current_page + 1);
    }

    public void PreviousPage()
    {
        if (current_page - 1 < 1) { return; }
        UpdatePage(current_page - 1);
    }
}
