/*
 * Checks the shop's characters and packs, and the coin balance kept by the economy service. Coins
 * are granted by AddCoins, and purchases must spend them and survive Restart. Coins also come from
 * signing in, rewarded videos and playing time in a room.
 */
using System.Linq;
using AppodealAds.Unity.Api;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Set by the AddCoins callback; AddCoins(0) reads the current balance without changing it.
    /// </summary>
    static int balance;

    // The test's own call: coins as the economy service would grant them.
    static void AddCoins(int amount) => PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = "GO", Amount = amount }, r => balance = r.Balance, e => { });

    static string Word(string key) => Localization.Instance.GetWord(key);

    [Fact]
    public void CharactersAreBrowsedSelectedWhenFreeAndBoughtOnlyWithCoins()
    {
        Run("click Shop", "click Next");
        var shop = Find<Shop>();
        Assert.True(shop.characters[1].model.activeSelf && !shop.characters[0].model.activeSelf);
        // The character after the first is free, so its button offers Select at once and selecting
        // stores its number.
        Assert.Equal(Word("Select"), shop.buy_select_text_character.text);
        Run("click BuySelect");
        Assert.Equal(Word("Selected"), shop.buy_select_text_character.text);
        Assert.Equal(1, ObscuredPrefs.GetInt("CharacterNumber"));

        Run("click Next", "click BuySelect");
        Assert.True(shop.price_panel_character.activeSelf && !Find<PlayFabLogin>().load_panel.activeSelf);
        // With no coins, buying the next character only opens its price panel at 500, and the
        // stored choice stays 1.
        Assert.Equal("500", shop.price_text_character.text);
        Assert.Equal(1, ObscuredPrefs.GetInt("CharacterNumber"));

        AddCoins(600);
        Run("click BuySelect");
        Assert.Equal(Word("Select"), shop.buy_select_text_character.text);
        // 600 coins less the price of 500 leaves 100; the next click then selects the bought
        // character.
        Assert.Equal("100", Find<PlayFabLogin>().money.text);
        Run("click BuySelect");
        Assert.Equal(2, ObscuredPrefs.GetInt("CharacterNumber"));

        Restart();
        Assert.Contains("PVUELog - This is an existing account!", Run("wait 0.1"));
        Run("click Shop", "click Next", "click BuySelect", "click Next");
        Assert.Equal(Word("Select"), Find<Shop>().buy_select_text_character.text);
        Assert.Equal("100", Find<PlayFabLogin>().money.text);
    }

    [Fact]
    public void PacksAndItemsUnlockOnlyWhenBoughtAndStaySo()
    {
        Run("click Shop", "click Pack0");
        // Without coins, a click on Pack0 stores nothing.
        Assert.False(ObscuredPrefs.HasKey("Pack0"));
        AddCoins(1100);
        Run("click Pack0", "click Hat");
        var pack = Find<Shop>().packs[0];
        Assert.Equal(Word("Purchased"), pack.buy_select_text.text);
        Assert.False(pack.price_panel.activeSelf);
        Assert.Equal("Выбрать", Find<Text>("Hat").text);
        // After 1100 coins, buying the pack and the hat spends them all.
        Assert.Equal("0", Find<PlayFabLogin>().money.text);

        Restart();
        Run("click Shop");
        Assert.Equal(Word("Purchased"), Find<Shop>().packs[0].buy_select_text.text);
        Run("click Back");
        CreateServer();
        Run("click ToolMenu", "click Packs");
        var packs = Find<Packs>();
        Assert.False(packs.not_buy_panel.activeSelf);
        Run("click Pack1");
        // In a room, a bought pack opens, while one not bought shows the not_buy_panel.
        Assert.True(packs.not_buy_panel.activeSelf);
    }

    [Fact]
    public void CoinsComeWithSignInPlayingAndRewardedVideos()
    {
        Run("wait 0.1");
        Assert.Equal("player@local", GlobalCommand.email);
        AddCoins(20);
        Assert.Contains("ShowToastMessage: " + Word("VideoNotLoaded"), Run("click Video"));
        Appodeal.LoadForTest(128);
        Run("click Video");
        // The rewarded video lifts the balance of 20 to 520.
        Assert.Equal("520", Find<Text>("Money").text);

        CreateServer();
        Assert.Contains("chat: " + Word("AddMoney"), Run("wait 60"));
        AddCoins(0);
        // A minute of play in a room adds 50 more, giving 570.
        Assert.Equal(570, balance);
        Restart();
        Assert.Equal("520", Find<Text>("Money").text);
    }
}
