/*
 * Connects to Google Play, then logs into PlayFab using the Google account as custom id; in the
 * Windows editor it uses the device id instead. It keeps the player's currency and inventory in
 * step with the server. After login, GetInventory refills inventory_items and raises the static
 * OnChanged event, and ShowVirtualCurrency updates the money label. The balance is cached in
 * ObscuredPrefs under money, which Awake shows before any server reply arrives. TryPurchase checks
 * ownership against a fresh inventory before buying, and shows load_panel until the request chain
 * ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.MultiplayerModels;
using CodeStage.AntiCheat.ObscuredTypes;
using SA.Common.Pattern;


    public class PlayFabLogin : MonoBehaviour
{
    public GameObject load_panel;
    public Text money;
    public List<string> inventory_items = new List<string>();
    /// <summary>
    /// Raised after each successful inventory fetch. Subscribers such as Shop read inventory_items
    /// at that point.
    /// </summary>
    public static event InventoryAction OnChanged;
    
    // Use this for initialization
    private void Awake ()
    {
        // A connection is requested as early as Awake. Start asks again if the state is still
        // disconnected.
        Singleton<GooglePlayConnection>.Instance.Connect();
        if (ObscuredPrefs.HasKey("money"))
        {
            // Shows the last cached balance until a server reply replaces it.
            money.text = ObscuredPrefs.GetInt("money").ToString();
        }
    }

    
    
    public void Start ()
    {
        // Subscribed before the state check, so a connection that completes later still reaches
        // OnPlayerConnected.
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
        
        if (GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED)
        {
            Singleton<GooglePlayConnection>.Instance.Connect();
            Debug.Log("TryConnected");
        }
        else
        {
            // Both calls do nothing unless PlayFab is already logged in. Otherwise the login
            // callback makes them later.
            GetInventory();
            ShowVirtualCurrency("GO");
        }
        

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the Windows editor Google Play is bypassed and the device identifier is used as
            // the custom id.
            LoginPlayFab(SystemInfo.deviceUniqueIdentifier);
        }
    }
    
    public void LoginPlayFab(string custom_id)
    {
        // Returning early means repeated connect events do not start a second login.
        if (PlayFabClientAPI.IsClientLoggedIn())
            return;
        
        PlayFabSettings.TitleId = "YOUR_TITLE_ID";
        
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
        {
            TitleId = "YOUR_TITLE_ID",
            CreateAccount = true,
            CustomId = custom_id
        };

        PlayFabClientAPI.LoginWithCustomID(request, delegate(LoginResult result)
        {
            if (result.NewlyCreated)
            {
                Debug.Log("PVUELog - This is a new account!");
            }
            else
            {
                Debug.Log("PVUELog - This is an existing account!");
            }
            
            // Inventory and balance are fetched only after login succeeds, because both calls
            // check for a logged-in client.
            GetInventory();
            ShowVirtualCurrency("GO");
        }, delegate(PlayFabError errorCall)
        {
            Debug.Log("PVUELog - There was an error Logging In With Custom ID (Client)! The error is: '" + errorCall.Error + "'!");
        });

    }
    
    public void LoginPlayFabGooglePlay()
    {
    }
    
    
    private void OnPlayerConnected()
    {
        Debug.Log("Connected Google play!");
        Debug.Log("Current Account = " + Singleton<GooglePlayManager>.Instance.currentAccount);

        // The account is stored globally so MoneyAdd can log in with the same custom id.
        GlobalCommand.email = Singleton<GooglePlayManager>.Instance.currentAccount;

        LoginPlayFab(GlobalCommand.email);
    }
    
    private void OnPlayerDisconnected() {
    }

    void OnDestroy()
    {
        // Unsubscribing is skipped once the Google Play singleton has been destroyed.
        if (!Singleton<GooglePlayConnection>.IsDestroyed)
        {
            GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
            GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
        }
    }

    private void GetInventory()
    {
        // Clearing first means a skipped or failed fetch leaves the list empty rather than holding
        // old items.
        if (inventory_items.Count != 0)
        {
            inventory_items.Clear();
        }

        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            Debug.Log("Inventory");
            
            GetUserInventoryRequest request = new GetUserInventoryRequest();
            
            PlayFabClientAPI.GetUserInventory(request, delegate(GetUserInventoryResult result)
            {
                for (int i = 0; i < result.Inventory.Count; i++)
                {
                    MonoBehaviour.print(result.Inventory[i].ItemId);
                    inventory_items.Add(result.Inventory[i].ItemId);
                }

                // Raised only on success, after the list holds every returned item id.
                if (OnChanged != null)
                {
                    OnChanged();
                }
                
            }, delegate(PlayFabError errorCall)
            {
                
            });
        }
    }
    
    public void TryPurchase(string VirtualCurrency,int Money, string itemID, string catalogVersion)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
            return;
        
        // The panel stays up across both requests. It is hidden at each end of the chain: item
        // already owned, inventory error, purchase success or purchase failure.
        OpenLoadMenu(true);
        
        bool CheckPurch = true;

        GetUserInventoryRequest request = new GetUserInventoryRequest();

        PlayFabClientAPI.GetUserInventory(request, delegate(GetUserInventoryResult result)
        {
            for (int i = 0; i < result.Inventory.Count; i++)
            {
                // If the item is already owned, the method stops quietly without sending a
                // purchase request.
                if (result.Inventory[i].ItemId == itemID)
                {
                    CheckPurch = false;
                    OpenLoadMenu(false);
                    return;
                }
                       
            }
            MonoBehaviour.print("Check 2 "+CheckPurch);
            // Reached only when no inventory entry matched itemID.
            PurchaItemReady(VirtualCurrency,Money,itemID,catalogVersion);
        }, delegate(PlayFabError errorCall)
        {
            OpenLoadMenu(false);
            CheckPurch = false;
        });
    }
    
    private void PurchaItemReady(string VirtualCurrency,int Money, string itemID, string catalogVersion)
    {
        PurchaseItemRequest purchaseItemRequest = new PurchaseItemRequest
        {
            ItemId = itemID,
            VirtualCurrency = VirtualCurrency,
            Price = Money,
            CatalogVersion = catalogVersion
        };
        PlayFabClientAPI.PurchaseItem(purchaseItemRequest, delegate(PurchaseItemResult result ) {
	        
            Debug.Log("Dummy Purchase success");
            
            // Refreshes the balance, then the inventory, whose OnChanged lets listeners update
            // their buttons.
            ShowVirtualCurrency(purchaseItemRequest.VirtualCurrency);
            
            GetInventory();
            
            OpenLoadMenu(false);
	        
        }, delegate(PlayFabError errorCall) {
	        
            OpenLoadMenu(false);
        });
    }
    
    public void ShowVirtualCurrency(string VirtualCurrency = null)
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            // Amount is left at its default of zero, so the call changes nothing and serves to
            // read the current balance from the result.
            AddUserVirtualCurrencyRequest addUserVirtualCurrencyRequest = new AddUserVirtualCurrencyRequest
            {
                VirtualCurrency = VirtualCurrency
            };
            PlayFabClientAPI.AddUserVirtualCurrency(addUserVirtualCurrencyRequest, delegate(ModifyUserVirtualCurrencyResult result)
            {
                money.text = result.Balance.ToString();
                // Caches each balance reply so the next Awake can show it before the server
                // answers.
                SetLocalCoins(result.Balance);
            }, delegate(PlayFabError errorCall)
            {
                Debug.Log("PVUELog - There was an error Adding User Virtual Currency (Client)! The error is: '" + errorCall.Error + "'!");
            });
        }
    }
    
    /// <summary>
    /// Works like ShowVirtualCurrency but adds amount of GO and shows the new balance.
    /// </summary>
    public void AddVirtualCurrency(int amount)
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            string virtualCurrency = "GO";
            
            AddUserVirtualCurrencyRequest addUserVirtualCurrencyRequest = new AddUserVirtualCurrencyRequest
            {
                VirtualCurrency = virtualCurrency,
                Amount = amount
            };
            
            PlayFabClientAPI.AddUserVirtualCurrency(addUserVirtualCurrencyRequest, delegate(ModifyUserVirtualCurrencyResult result)
            {
                money.text = result.Balance.ToString();
                SetLocalCoins(result.Balance);
            }, delegate(PlayFabError errorCall)
            {
                Debug.Log("PVUELog - There was an error Adding User Virtual Currency (Client)! The error is: '" + errorCall.Error + "'!");
            });
        }
    }

    private void OpenLoadMenu(bool actice)
    {
        load_panel.SetActive(actice);
    }
    
    private void SetLocalCoins(int count)
    {
        ObscuredPrefs.SetInt("money",count);
    }

    public enum CatalogType
    {
        ItemsCatalog
    }
    
    public delegate void InventoryAction();
}
