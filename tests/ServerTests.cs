/*
 * Covers connecting, creating, listing, finding and joining rooms, and what happens inside a room.
 * Rooms and other players are faked through PhotonServer commands, and sent messages come back as
 * output lines such as "sent: RPC ...". Each test checks panel visibility, PhotonNetwork state and
 * RoomProperties after typed commands and waits.
 */
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServerTests : GameTest
{
    /// <summary>
    /// Gives the text of every live Text with that name, in Engine.Live order.
    /// </summary>
    static string[] Texts(string name) => Engine.Live<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();

    /// <summary>
    /// Searches for a room by name from the lobby and gives the join half a second.
    /// </summary>
    void Join(string room) => Run("click Play", "wait 0.1", "type FindName " + room, "click FindButton", "wait 0.5");

    [Fact]
    public void ConnectingShowsTheLobbyAfterAnInterstitialOnlyWhenOneIsLoaded()
    {
        var menu = Find<MainMenu>();
        menu.Connect();
        Assert.True(menu.connect.activeSelf && !menu.main_menu.activeSelf);
        Run("wait 0");
        // Connect shows the connect panel at once, and the lobby only after a frame has run.
        Assert.True(menu.multiplayer_panel.activeSelf && !menu.connect.activeSelf);

        Run("PhotonServer.Disconnect");
        Assert.True(menu.main_menu.activeSelf && !menu.multiplayer_panel.activeSelf);

        Appodeal.LoadForTest(1);
        Run("click Play", "wait 0");
        // With an ad of type 1 loaded, Play shows it first: after one frame it is no longer loaded
        // and the lobby is not up yet; half a second later the lobby shows.
        Assert.False(Appodeal.isLoaded(1) || menu.multiplayer_panel.activeSelf);
        Run("wait 0.5");
        Assert.True(menu.multiplayer_panel.activeSelf);
    }

    [Fact]
    public void CreatedServerCarriesItsChoicesAndLoadsItsMap()
    {
        // The fields are given out of range: the asserts expect 1000 props stored as 800 and -5
        // vehicles as 0.
        CreateServer("Moon", "type ServerName My room", "type MaxProps 1000", "type MaxVehicles -5", "type Password secret", "click Private", "click 8", "click PvP");

        Assert.Equal("Moon", Application.loadedLevelName);
        Assert.Equal("My room", PhotonNetwork.room.name);
        Assert.Equal(8, PhotonNetwork.room.maxPlayers);
        Assert.Equal(800, RoomProperties.GetMaxProps());
        Assert.Equal(0, RoomProperties.GetMaxVehicles());
        Assert.Equal(RoomProperties.GameMode.Building_Private, RoomProperties.GetGameMode());
        Assert.True(RoomProperties.GetPvP());
        Assert.Equal("secret", PhotonNetwork.room.customProperties["Password"]);
        Assert.True(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void ServerListShowsRoomsInPagesOfThirty()
    {
        // 31 free rooms plus a locked and a full one make 33 servers, so the list shows a first
        // page of 30 and a second of 3.
        for (int i = 1; i <= 31; i++) PhotonServer.AddRoom("R" + i, "Desert", 0, 4, 1, "", false);
        PhotonServer.AddRoom("Locked", "Moon", 1, 4, 1, "pw", true);
        PhotonServer.AddRoom("Full", "Moon", 1, 2, 2, "", false);
        Run("click Play", "wait 0.1", "click Refresh");
        // The rooms hold 31 + 1 + 2 = 34 players, while the counter is expected to show 35.
        Assert.Equal(new[] { "Players: 35", "Servers: 33" }, new[] { Find<Text>("PlayersCount").text, Find<Text>("ServersCount").text });
        Assert.Equal(30, Texts("server_name").Length);
        Assert.Equal(new[] { "1-30", "1-30" }, Texts("Rooms"));

        Run("click Next");
        Assert.Equal(new[] { "R31", "Locked", "Full" }, Texts("server_name"));
        Assert.Equal(new[] { "31-33", "31-33" }, Texts("Rooms"));
        // The 4th argument of AddRoom shows as the maximum and the 5th as the current players, the
        // 3rd picks the game mode and the last one marks PvP.
        Assert.Equal(new[] { "1/4", "1/4", "2/2" }, Texts("players_count"));
        Assert.Equal(new[] { "Desert", "Moon", "Moon" }, Texts("map_name"));
        Assert.Equal(new[] { "Building_Free", "Building_Private", "Building_Private" }, Texts("game_mode"));
        Assert.Equal(new[] { "", "PvP", "" }, Texts("pvp_text"));
        Assert.Single(Engine.Live<ServerButton>(), b => b.lock_icon.activeSelf);

        Run("click Previous");
        Assert.Equal("R1", Texts("server_name")[0]);
        Run("click Next");
        // On the second page, element 1 is the locked room, so its button opens the password
        // panel; the last is the full room, which gives a toast instead.
        Engine.Live<ServerButton>().ElementAt(1).GetComponent<Button>().onClick.Invoke();
        Assert.True(Find<ServerList>().password_panel.activeSelf);
        Engine.Live<ServerButton>().Last().GetComponent<Button>().onClick.Invoke();
        Assert.Contains("ShowToastMessage: " + Localization.Instance.GetWord("ServerFull"), Run("wait 0.1"));
    }

    [Fact]
    public void LockedRoomsJoinOnlyWithTheirPassword()
    {
        PhotonServer.AddRoom("Locked", "Moon", 1, 4, 1, "pw", true);
        Join("Locked");
        Assert.True(Find<ServerList>().password_panel.activeSelf);
        Run("type CheckPassword wrong", "click Join", "wait 0.5");
        // A wrong password leaves the player out of any room.
        Assert.Null(PhotonNetwork.room);
        Run("type CheckPassword pw", "click Join", "wait 0.5");
        Assert.Equal("Locked", PhotonNetwork.room.name);
        Assert.Equal("Moon", Application.loadedLevelName);
    }

    [Fact]
    public void FindingAServerByNameJoinsItAndAFullOneSaysSo()
    {
        PhotonServer.AddRoom("Open", "Gridsand", 0, 4, 1, "", false);
        PhotonServer.AddRoom("Full", "Moon", 0, 2, 2, "", false);
        Run("click Play", "wait 0.1", "type FindName Full");
        Assert.Contains("ShowToastMessage: " + Localization.Instance.GetWord("ServerFull"), Run("click FindButton", "wait 0.1"));
        Run("type FindName Open", "click FindButton", "wait 0.5");
        Assert.Equal("Gridsand", Application.loadedLevelName);
        // Joining a room found by name loads its map, and the joiner is not master client.
        Assert.False(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void EnteringAMapSetsUpTheGuiTheSkinsAndTheGravity()
    {
        // Buying and selecting the next character before the game gives the local player skin 1;
        // Bob's avatar comes with skin 2.
        Run("click Shop", "click Next", "click BuySelect", "click Back");
        CreateServer("Moon");
        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob CarlNew 3 1 3 2", "wait 0.1");
        Assert.False(Engine.Objects().First(g => g.name == "Scene Camera").activeSelf);
        var players = Engine.Live<SkinManager>().ToArray();
        Assert.Equal(new[] { 1, 2 }, players.Select(p => p.skin_number));
        Assert.Equal(new[] { false, true }, players.Select(p => p.player_skins[p.skin_number].model.activeSelf));
        Assert.Equal("Bob", players[1].name);
        // The Moon map sets gravity to -1.62, and key X prints the default limit of 400 props.
        Assert.Equal(-1.62f, Physics.gravity.y);
        Assert.Contains("Current prop: 0 Max props: 400", Run("key X"));
    }

    [Fact]
    public void PlayerListShowsTheRoomAndLetsTheHostKickAndHandOver()
    {
        CreateServer();
        Run("PhotonServer.AddPlayer Ann", "PhotonServer.Instantiate Ann CarlNew 0 1 5 1", "wait 0.1");
        // Removing a player whose avatar exists must throw nothing and must remove the avatar.
        Assert.DoesNotContain(Run("PhotonServer.RemovePlayer Ann", "wait 0.1"), line => line.StartsWith("Exception"));
        Assert.DoesNotContain(Engine.Objects(), g => g.name == "Ann");
        Run("PhotonServer.AddPlayer Bob", "GUIManager.ActivePlayerListPanel");
        Assert.Equal(new[] { "[Host] " + PhotonNetwork.playerName, "Bob" }, Texts("PlayerName"));
        Assert.Equal("2/4", Find<Text>("players_count").text);
        // Defaults of 400 props and 50 vehicles show in the player list.
        Assert.Equal("Props: 0 /400\nVehicles: 0/50", Find<Text>("props_and_vehicles_count").text);
        Assert.Contains("sent: RPC ChangeGlavnuy(Bob) to Others on GameManager", Run("click MakeHost"));
        Assert.Contains("sent: RPC VignatPidora(Bob) to Others on GameManager", Run("click Kick"));
        // Pausing as host hands the master client role to Bob.
        Assert.Contains("sent: SetMasterClient Bob", Run("Engine.ApplicationPause true"));
        Assert.False(PhotonNetwork.isMasterClient);
        Run("PhotonServer.AddPlayer Cy", "PhotonServer.Rpc Cy GameManager ChangeGlavnuy " + PhotonNetwork.playerName, "PhotonServer.Rpc Cy GameManager VignatPidora " + PhotonNetwork.playerName);
        // Cy is not master, so her calls neither move the master role nor show the kick panel.
        Assert.False(PhotonNetwork.isMasterClient || Find<GUIManager>().vignat_text_panel.activeSelf);
        Run("PhotonServer.Rpc Bob GameManager ChangeGlavnuy " + PhotonNetwork.playerName);
        Assert.True(PhotonNetwork.isMasterClient);

        // With Cy gone and the role handed to Bob again by pausing, Bob's VignatPidora shows the
        // panel and, a second later, sends the player back to MainMenu with no room.
        Run("PhotonServer.RemovePlayer Cy", "Engine.ApplicationPause true", "PhotonServer.Rpc Bob GameManager VignatPidora " + PhotonNetwork.playerName);
        Assert.True(Find<GUIManager>().vignat_text_panel.activeSelf);
        Run("wait 1");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Null(PhotonNetwork.room);
    }

    [Fact]
    public void PauseToolMenuWeaponsPanelQuitAndDisconnect()
    {
        CreateServer();
        var gui = Find<GUIManager>();
        var setup = gui.gui_setup;
        Run("click Pause");
        Assert.True(setup.pause_panel.activeSelf && !setup.general_panel.activeSelf && !setup.main_panel.activeSelf);
        Run("click Resume");
        Assert.True(setup.main_panel.activeSelf && setup.general_panel.activeSelf && !setup.pause_panel.activeSelf);

        Run("click Weapons");
        // The Weapons panel hides the chat and player list buttons.
        Assert.False(gui.chat_button.activeSelf || gui.player_list_button.activeSelf);
        Run("click Weapons", "click ToolMenu");
        Assert.True(setup.tool_menu.activeSelf && !setup.main_panel_buttons.activeSelf);
        Run("click Close");
        Find<GameManager>().player_death = true;
        // While player_death is set, ToolMenu does not open.
        Run("click ToolMenu");
        Assert.False(setup.tool_menu.activeSelf);

        Run("click Pause", "click Exit", "wait 0.1");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        CreateServer();
        // A dropped connection from the server side also returns to MainMenu.
        Run("PhotonServer.Disconnect");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
