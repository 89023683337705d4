// Stand-in for the PlayFab sign-in and economy service: accounts kept in memory by custom id,
// inventories and one virtual currency whose balance starts at 0. A purchase is refused unless
// the balance covers its price.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public enum PlayFabErrorCode { NotLoggedIn, InsufficientFunds }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
    }

    public static class PlayFabClientAPI
    {
        class Account
        {
            public int balance;
            public readonly List<ItemInstance> items = new List<ItemInstance>();
        }

        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static Account account;

        static PlayFabClientAPI()
        {
            UnityEngine.Engine.onReset += () =>
            {
                accounts.Clear();
                account = null;
            };
        }

        public static bool IsClientLoggedIn() => account != null;

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            bool created = !accounts.ContainsKey(request.CustomId);
            if (created && !request.CreateAccount)
            {
                errorCallback(new PlayFabError { Error = PlayFabErrorCode.NotLoggedIn });
                return;
            }
            if (created) accounts[request.CustomId] = new Account();
            account = accounts[request.CustomId];
            resultCallback(new LoginResult { NewlyCreated = created });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (account == null) errorCallback(new PlayFabError { Error = PlayFabErrorCode.NotLoggedIn });
            else resultCallback(new GetUserInventoryResult { Inventory = new List<ItemInstance>(account.items) });
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (account == null || account.balance < request.Price)
            {
                errorCallback(new PlayFabError { Error = account == null ? PlayFabErrorCode.NotLoggedIn : PlayFabErrorCode.InsufficientFunds });
                return;
            }
            account.balance -= request.Price;
            var item = new ItemInstance { ItemId = request.ItemId };
            account.items.Add(item);
            resultCallback(new PurchaseItemResult { Items = new List<ItemInstance> { item } });
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (account == null)
            {
                errorCallback(new PlayFabError { Error = PlayFabErrorCode.NotLoggedIn });
                return;
            }
            account.balance += request.Amount;
            resultCallback(new ModifyUserVirtualCurrencyResult { Balance = account.balance, BalanceChange = request.Amount });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string TitleId, CustomId;
        public bool CreateAccount;
    }

    public class LoginResult
    {
        public bool NewlyCreated;
    }

    public class GetUserInventoryRequest { }

    public class ItemInstance
    {
        public string ItemId;
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
    }

    public class PurchaseItemRequest
    {
        public string ItemId, VirtualCurrency, CatalogVersion;
        public int Price;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public int Balance, BalanceChange;
    }
}

namespace PlayFab.MultiplayerModels
{
    // The scripts name this namespace and use nothing from it.
    public static class Placeholder { }
}
