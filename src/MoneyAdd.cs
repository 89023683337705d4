/*
 * Grants 50 units of currency GO through PlayFab every 60 seconds for as long as the object lives.
 * The timer starts only when GlobalCommand.email holds an account id. At grant time, if PlayFab is
 * not logged in, it logs in with that id as custom id and grants again when the login succeeds.
 */
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class MoneyAdd : MonoBehaviour
{
	// Use this for initialization
	private void Awake ()
	{
	    if (GlobalCommand.email == null)
	    {
	        return;
        }
	    StartCoroutine("AddMoney");
	}

    private IEnumerator AddMoney()
    {
        // Repeats until the object is destroyed. For example, after five minutes five grants of
        // 50, 250 in total, have been requested.
        while (true)
        {
            yield return new WaitForSeconds(60);
            AddVirtualCurrency(50);
        }
    }
	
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
                ChatManager.Instance.PostGreenMessage(Localization.Instance.GetWord("AddMoney"));
            }, delegate(PlayFabError errorCall)
            {
                Debug.Log("PVUELog - There was an error Adding User Virtual Currency (Client)! The error is: '" + errorCall.Error + "'!");
            });
        }
        else
        {
            // The grant asked for here is not sent. The login callback grants a fixed 50 instead
            // of amount.
            LoginPlayFab(GlobalCommand.email);
        }
    }
    
    public void LoginPlayFab(string custom_id)
    {
        PlayFabSettings.TitleId = "YOUR_TITLE_ID";

        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
        {
            TitleId = "YOUR_TITLE_ID",
            CreateAccount = true,
            CustomId = custom_id
        };

        PlayFabClientAPI.LoginWithCustomID(request, delegate(LoginResult result)
        {
            AddVirtualCurrency(50);
        }, delegate(PlayFabError errorCall)
        {
        });
    }
}
