/*
 * Shop entry for one catalog item. It marks itself bought and relabels its button once the item id
 * appears in PlayFabLogin's inventory_items, checking again on every static OnChanged event, and
 * Buy forwards a purchase request with its price, id and catalog type name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInventory : MonoBehaviour {  
    public PlayFabLogin.CatalogType catalog_type;
    public string ItemId;
    public int price;
    public bool bought = false;
    public Text button_text;
    PlayFabLogin play_fab_login;

    void Start () {
        SetupItem(FindObjectOfType<PlayFabLogin>());
        PlayFabLogin.OnChanged += UpdateItem;
        UpdateItem();
    }

    void OnDestroy()
    {
        // Unsubscribing from the static event stops it from calling a destroyed item.
        PlayFabLogin.OnChanged -= UpdateItem;
    }

    public void SetupItem(PlayFabLogin play_manager)
    {
        play_fab_login = play_manager;
    }

    public void UpdateItem()
    {
        if (play_fab_login.inventory_items.Contains(ItemId))
        {
            bought = true;
            button_text.text = "Выбрать";
        }
    }

    public void Buy()
    {
        play_fab_login.TryPurchase("GO", price, ItemId, catalog_type.ToString());
    }
   
}
