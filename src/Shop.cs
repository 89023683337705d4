/*
 * Runs the character and pack shop UI, working through the PlayFabLogin on the same GameObject.
 * Pack buttons first show ownership cached in ObscuredPrefs under Pack plus the index. They are
 * refreshed, and the cache extended, whenever PlayFabLogin raises OnChanged after an inventory
 * fetch. A browsing index shows one character model at a time. Its button reads Selected, Select
 * or a price, depending on whether the character is free, already chosen, owned or not owned.
 * Choosing stores number_skin under CharacterNumber; buying hands the price and item id to
 * PlayFabLogin.TryPurchase.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public CharacterShopSetup[] characters;
    public PacksShopSetup[] packs;
    public Button buy_select_buttons_character;
    public Text buy_select_text_character;
    public GameObject price_panel_character;
    public Text price_text_character;
    public GameObject root_character;

    public List<string> characters_data;

    /// <summary>
    /// Index into characters of the model on show. It starts at 0 and stays within the array.
    /// </summary>
    private int character_number;
    private int previous_character_number;

    private PlayFabLogin play_fab_login;

    private void Awake()
    {
        play_fab_login = GetComponent<PlayFabLogin>();
        // This is a static subscription, which OnDestroy removes so a destroyed shop is not
        // called.
        PlayFabLogin.OnChanged += OnUpdateInventory;
        
        if (!ObscuredPrefs.HasKey("CharacterNumber"))
        {
            // On first run the chosen character defaults to skin 0.
            ObscuredPrefs.SetInt("CharacterNumber", 0);
        }
    }

    private void Start()
    {
        // Shows cached pack ownership before any server inventory arrives.
        UpdateLocalPacks();
    }

    private void OnUpdateInventory()
    {
        UpdatePacks();

        // Free characters need no ownership check.
        if (characters[character_number].character_type == CharacterType.Free)
        {
            return;
        }
        
        if (play_fab_login.inventory_items.Contains(characters[character_number].ItemId))
        {
            // For an owned character the label reads Selected if this skin is the stored choice
            // and Select otherwise, and the price panel gives way to the label.
            buy_select_text_character.text = Localization.Instance.GetWord(ObscuredPrefs.GetInt("CharacterNumber") == characters[character_number].number_skin ? "Selected" : "Select");
            
            if (price_panel_character.activeSelf)
            {
                price_panel_character.SetActive(false);
                buy_select_text_character.gameObject.SetActive(true);
            }
        }
        else
        {
            buy_select_text_character.gameObject.SetActive(false);
            price_panel_character.SetActive(true);
            price_text_character.text = characters[character_number].price.ToString();
        }
    }

    private void UpdatePacks()
    {
        Debug.Log("Обновления инвенторя");
        for (int i = 0; i < packs.Length; i++)
        {
            if (play_fab_login.inventory_items.Contains(packs[i].ItemId))
            {
                // Ownership is cached by array index i, the same key that Packs.TryActivePack and
                // UpdateLocalPacks check. Keys are set here but not removed.
                ObscuredPrefs.SetBool("Pack"+i,true);
                
                packs[i].buy_select_text.text = Localization.Instance.GetWord("Purchased");
                
                if (packs[i].price_panel.activeSelf)
                {
                    packs[i].price_panel.SetActive(false);
                    packs[i].buy_select_text.gameObject.SetActive(true);
                }
            }
            else
            {
                // For a pack not owned, the label is hidden and the price is shown.
                packs[i].buy_select_text.gameObject.SetActive(false);
                packs[i].price_panel.SetActive(true);
                packs[i].price_text.text = packs[i].price.ToString();
            }
        }
    }

    private void UpdateLocalPacks()
    {
        for (int i = 0; i < packs.Length; i++)
        {
            if (ObscuredPrefs.HasKey("Pack"+i))
            {
                packs[i].buy_select_text.text = Localization.Instance.GetWord("Purchased");
                
                if (packs[i].price_panel.activeSelf)
                {
                    packs[i].price_panel.SetActive(false);
                    packs[i].buy_select_text.gameObject.SetActive(true);
                }
            }
            else
            {
                packs[i].buy_select_text.gameObject.SetActive(false);
                packs[i].price_panel.SetActive(true);
                packs[i].price_text.text = packs[i].price.ToString();
            }
        }
    }

    public void ActiveCharacterShop(bool active)
    {
        root_character.SetActive(active);
    }
    

    public void NextCharacter()
    {
        previous_character_number = character_number;
        
        // Stops at the last entry without wrapping: with three characters, Next at index 2 leaves
        // the index at 2.
        if (character_number < characters.Length - 1)
        {
            character_number++;
        }
        else return;

        ChangeCharacter();
    }

    public void PreviousCharacter()
    {
        previous_character_number = character_number;
        
        if (character_number > 0)
        {
            character_number--;
        }
        else return;

        ChangeCharacter();
    }

    private void ChangeCharacter()
    {
        // Hides the model shown before the step and shows the new one. The first branch handles
        // free characters.
        characters[previous_character_number].model.SetActive(false);
        characters[character_number].model.SetActive(true);

        if (characters[character_number].character_type == CharacterType.Free)
        {
            if (ObscuredPrefs.GetInt("CharacterNumber")== characters[character_number].number_skin)
            {
                buy_select_text_character.text = Localization.Instance.GetWord("Selected");
            }
            else
            {
                buy_select_text_character.text = Localization.Instance.GetWord("Select");
            }
            
            
            
            if (price_panel_character.activeSelf)
            {
                price_panel_character.SetActive(false);
                buy_select_text_character.gameObject.SetActive(true);
            }
        }
        else if (ObscuredPrefs.GetInt("CharacterNumber") == characters[character_number].number_skin)
        {
            // A paid character that is already the stored choice shows Selected without an
            // inventory check.
            buy_select_text_character.text = Localization.Instance.GetWord("Selected");

            if (price_panel_character.activeSelf)
            {
                price_panel_character.SetActive(false);
                buy_select_text_character.gameObject.SetActive(true);
            }
        }
        else if (play_fab_login.inventory_items.Contains(characters[character_number].ItemId))
        {
            // Owned but not chosen.
            buy_select_text_character.text = Localization.Instance.GetWord("Select");
            
            
            if (price_panel_character.activeSelf)
            {
                price_panel_character.SetActive(false);
                buy_select_text_character.gameObject.SetActive(true);
            }
        }
        else
        {
            // Not owned: the label is hidden and the price panel is shown.
            buy_select_text_character.gameObject.SetActive(false);
            price_panel_character.SetActive(true);
            price_text_character.text = characters[character_number].price.ToString();
        }
    }

    private void CharacterDance()
    {
        // Integer Random.Range excludes 3, so the trigger is Dance1 or Dance2.
        characters[character_number].model.GetComponent<Animator>().SetTrigger("Dance"+Random.Range(1,3));
    }

    public void BuyOrSelectCharacter()
    {
        if (characters[character_number].character_type == CharacterType.Free || play_fab_login.inventory_items.Contains(characters[character_number].ItemId))
        {
            // Stores number_skin rather than the browsing index.
            ObscuredPrefs.SetInt("CharacterNumber", characters[character_number].number_skin);
            buy_select_text_character.text = Localization.Instance.GetWord("Selected");
        }
        else
        {
            // Buys from the Characters catalog. After a purchase, PlayFabLogin's inventory refresh
            // raises OnChanged, which switches this button to Select.
            play_fab_login.TryPurchase("GO",characters[character_number].price, characters[character_number].ItemId, "Characters");

        }
    }

    public void BuyPack(int number)
    {
        // Packs already owned are not bought again.
        if (play_fab_login.inventory_items.Contains(packs[number].ItemId))
            return;
        
        play_fab_login.TryPurchase("GO",packs[number].price, packs[number].ItemId, "Packs");
    }
    

    private void SaveCharacterData()
    {
        // Entries are joined with commas, so GetCharacterDate restores them correctly only if no
        // entry contains a comma.
        PlayerPrefs.SetString("CharactersDataTest",string.Join(",",characters_data.ToArray()));
    }
    
    private void GetCharacterDate()
    {
        string[] stringList = PlayerPrefs.GetString("CharactersDataTest").Split(',');
        characters_data = new List<string>(stringList);
    }
    
    [System.Serializable]
    public class CharacterShopSetup
    {
        public string name;
        /// <summary>
        /// Matched against PlayFabLogin.inventory_items, and sent as the item id when buying.
        /// </summary>
        public string ItemId;

        public CharacterType character_type;

        /// <summary>
        /// The value stored under CharacterNumber when this character is chosen, and compared
        /// against it to show Selected.
        /// </summary>
        public int number_skin;

        public GameObject model;

        public int price;
    }

    public enum CharacterType
    {
        /// <summary>
        /// Free characters show no price and can be selected without owning them.
        /// </summary>
        Free = 0,
        Buy = 1
    }

    [System.Serializable]
    public class PacksShopSetup
    {
        public string ItemId;
        public int number_pack;
        public int price;
        public Button buy_select_buttons;
        public Text buy_select_text;
        public GameObject price_panel;
        public Text price_text;
    }
    
    private void OnDestroy()
    {
        // Removes the static handler so the event no longer points at this destroyed shop.
        PlayFabLogin.OnChanged -= OnUpdateInventory;
    }
}
