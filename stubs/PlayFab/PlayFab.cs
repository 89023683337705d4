// Stand-in for the PlayFab sign-in and economy service: accounts by custom id, each with an
// inventory and one virtual currency whose balance starts at 0, kept in PlayFab.txt in the working
// folder as the service keeps them between runs. A purchase is refused unless the balance covers
// its price.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        const string path = "PlayFab.txt";
        static Dictionary<string, Account> accounts;
        static Account account;

        static PlayFabClientAPI()
        {
            UnityEngine.Engine.onReset += () =>
            {
                accounts = null;
                account = null;
            };
        }

        // One line an account: custom id, balance and item ids, read at the run's first sign-in.
        static Dictionary<string, Account> Accounts
        {
            get
            {
                if (accounts != null) return accounts;
                accounts = new Dictionary<string, Account>();
                foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                {
                    var fields = line.Split('\t');
                    var read = new Account { balance = int.Parse(fields[1]) };
                    read.items.AddRange(fields[2].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(id => new ItemInstance { ItemId = id }));
                    accounts[fields[0]] = read;
                }
                return accounts;
            }
        }

        static void Keep() => File.WriteAllLines(path, accounts.Select(a => a.Key + "\t" + a.Value.balance + "\t" + string.Join(" ", a.Value.items.Select(i => i.ItemId))));

        public static bool IsClientLoggedIn() => account != null;

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // PlayFabSettings.TitleId and the request's TitleId are not checked here, and every
            // callback runs before the call returns. The PlayFab SDK calls back only after its web
            // request completes.
            bool created = !Accounts.ContainsKey(request.CustomId);
            if (created && !request.CreateAccount)
            {
                // PlayFab reports an unknown custom id with CreateAccount false as
                // AccountNotFound, but this stub gives NotLoggedIn.
                errorCallback(new PlayFabError { Error = PlayFabErrorCode.NotLoggedIn });
                return;
            }
            if (created)
            {
                accounts[request.CustomId] = new Account();
                Keep();
            }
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
            // The price is taken from the request, and VirtualCurrency and CatalogVersion are
            // ignored. PlayFab checks the price against its catalog and refuses a mismatch.
            if (account == null || account.balance < request.Price)
            {
                errorCallback(new PlayFabError { Error = account == null ? PlayFabErrorCode.NotLoggedIn : PlayFabErrorCode.InsufficientFunds });
                return;
            }
            account.balance -= request.Price;
            account.items.Add(new ItemInstance { ItemId = request.ItemId });
            Keep();
            resultCallback(new PurchaseItemResult());
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (account == null)
            {
                errorCallback(new PlayFabError { Error = PlayFabErrorCode.NotLoggedIn });
                return;
            }
            account.balance += request.Amount;
            Keep();
            resultCallback(new ModifyUserVirtualCurrencyResult { Balance = account.balance });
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

    public class PurchaseItemResult { }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public int Balance;
    }
}

namespace PlayFab.MultiplayerModels
{
    // The scripts name this namespace and use nothing from it.
    public static class Placeholder { }
}
