using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class ServerTests : GameTest
{
    [Fact]
    public void CreatedServerCarriesItsChoicesAndLoadsItsMap()
    {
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
}
