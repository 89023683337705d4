/*
 * Checks entering, driving, sharing, leaving and destroying vehicles, with remote players faked
 * through PhotonServer. SitIn spawns a prefab, aims at it and presses SitDown, as a player would.
 * The tests then read vehicle state, GUIManager panels, cameras and sent RPC lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class VehicleTests : GameTest
{
    /// <summary>
    /// Looked up on every use, since each Restart or new server brings new objects.
    /// </summary>
    static GUIManager Gui => Find<GUIManager>();
    /// <summary>
    /// Gives null when no object has that name, where Find would throw.
    /// </summary>
    static GameObject Object(string name) => Engine.Objects().FirstOrDefault(g => g.name == name);

    // Spawns the vehicle in front of the player and sits in it as the sit button does.
    Vehicle SitIn(string prefab)
    {
        Run("GUIManager.SpawnObject " + prefab, "wait 1", "aim " + prefab + "(Clone)", "wait 0.3", "click SitDown", "wait 0.6");
        return Find<Vehicle>(prefab + "(Clone)");
    }

    [Fact]
    public void DriverDrivesWithItsCameraAndGuiThenExitsWithHpAndWeaponBack()
    {
        CreateServer();
        Run("GUIManager.SetWeapon 2");
        // The weapon and hp are set before entering so that leaving can be checked against them.
        Find<PlayerManager>().hp = 70f;
        var car = SitIn("Car");
        Assert.Null(Object("My Player"));
        Assert.True(car.IsDriver() && Gui.gui_setup.car_panel.activeSelf && !Gui.gui_setup.main_panel.activeSelf);
        Assert.True(Find<RCCCarCamera>().gameObject.activeSelf);
        Assert.Equal(PhotonNetwork.playerName, car.nickname_points[0].GetComponentInChildren<TextMesh>().text);

        Run("axis m_Vertical 1", "wait 1", "axis m_Vertical 0");
        Assert.True(car.transform.position.z > 20f);
        Run("Vehicle.TakeDamage 30");
        // Damage to the car leaves the hp slider at 70.
        Assert.Equal(70f, Gui.hp_slider.value);

        Run("click Exit", "wait 0.1");
        Assert.Equal(0f, car.GetComponent<Rigidbody>().velocity.z);
        var player = Find<PlayerManager>();
        // The player must come out 2 units to the side of the car in x, with the hp and weapon
        // they had before.
        Assert.Equal(car.transform.position.x + 2f, player.transform.position.x, 1);
        Assert.Equal(70f, (float)player.hp);
        Assert.Equal(2, Find<WeaponManager>().current_local_weapon);
        Assert.Empty(Engine.Live<RCCCarCamera>());
    }

    [Fact]
    public void PassengersLookFreelyChairsShowTheFigureAndFullSeatsRefuse()
    {
        CreateServer();
        // Bob boards the car first, so the local player sits as a passenger, and with both on
        // board no seat is free.
        Run("PhotonServer.AddPlayer Bob", "GUIManager.SpawnObject Car", "wait 1", "PhotonServer.Rpc Bob Car(Clone) AddPlayer 2");
        var car = SitIn("Car");
        Assert.False(car.IsDriver());
        Assert.True(Gui.gui_setup.free_look_panel.activeSelf && Find<FreeLookCamera>() != null);
        Assert.Equal(new[] { "Bob", PhotonNetwork.playerName }, car.nickname_points.Select(p => p.GetComponentInChildren<TextMesh>().text));
        Assert.False(car.CanSit());
        var label = car.nickname_points[0].GetComponentInChildren<LookAtCamera>().transform;
        // The name label must face the main camera, within 0.01.
        Assert.True((label.forward - (Camera.main.transform.position - label.position).normalized).magnitude < 0.01f);

        Run("key F", "wait 0.1");
        var chair = SitIn("Chair");
        Assert.True(Gui.gui_setup.free_look_panel.activeSelf);
        Assert.True(chair.sit_down_point.gameObject.activeSelf);
        // Sitting in a chair shows a figure under the sit point.
        Assert.Equal("0(Clone)", chair.sit_down_point.GetChild(0).name);

        // Bob's chair, spawned and serialized from his side, must show his name and figure 1.
        Run("PhotonServer.Instantiate Bob Chair 6 0 6 0", "PhotonServer.Serialize Bob Chair(Clone) false false 2 100.0 1", "wait 0.6");
        var bobs = Engine.Live<Vehicle>().Last();
        Assert.Equal("Bob", bobs.nickname_points[0].GetComponentInChildren<TextMesh>().text);
        Assert.Equal("1(Clone)", bobs.sit_down_point.GetChild(0).name);

        Run("click Pause", "click Exit", "wait 0.5");
        Assert.Empty(Engine.Live<PlayerManager>());
    }

    [Fact]
    public void ADriverTakesOwnershipOfAnothersVehicleInFreeMode()
    {
        JoinHostedRoom();
        Run("PhotonServer.Instantiate Host Car 0 0 4 0", "wait 0.5", "aim Car(Clone)", "wait 0.3");
        // In a room run by another host, sitting in the host's car first asks for ownership; a
        // moment later the car's view is this player's and they drive it.
        Assert.Contains("sent: RequestOwnership of Car(Clone)", Run("click SitDown"));
        Run("wait 0.1");
        var car = Find<Vehicle>("Car(Clone)");
        Assert.True(car.photonView.isMine && car.IsDriver());
    }

    [Fact]
    public void AeroplaneHelicopterAndSpaceShipFlyUnderTheirDriver()
    {
        CreateServer("Space");
        var ship = SitIn("SpaceShip");
        Run("hold s_Up", "wait 1", "release s_Up");
        Assert.True(ship.transform.position.z > 6f);

        Restart();
        CreateServer();
        var plane = SitIn("Aeroplane");
        Run("wait 1");
        Assert.True(plane.transform.position.z > 10f);
        Run("key F", "wait 0.1");
        var helicopter = SitIn("Helicopter");
        Run("hold h_Up", "wait 1", "release h_Up");
        // Holding h_Up lifts the helicopter to about 6 in y, compared to whole units; once its
        // driver leaves it sinks below 2.
        Assert.Equal(6f, helicopter.transform.position.y, 0);
        Run("key F", "wait 1");
        Assert.True(helicopter.transform.position.y < 2f);
    }

    [Fact]
    public void SpaceShipOffTheSpaceMapExplodesWithItsDriverWhoRespawns()
    {
        CreateServer();
        var ship = SitIn("SpaceShip");
        // Off the Space map the ship is marked for destruction at once, burning and lifted; two
        // seconds later it is gone and the driver is back at x 0 with the main panel.
        Assert.True(ship.destroy);
        Assert.NotNull(ship.GetComponentInChildren<ParticleSystem>());
        Assert.True(ship.transform.position.y > 1f);
        Run("wait 2");
        Assert.Null(Object("SpaceShip(Clone)"));
        Assert.Equal(0f, Find<PlayerManager>().transform.position.x);
        Assert.True(Gui.gui_setup.main_panel.activeSelf);
    }

    [Fact]
    public void VehiclesExplodeOnceAtZeroHpAndOnAHardHit()
    {
        CreateServer();
        Run("GUIManager.SpawnObject Car", "wait 1");
        var car = Find<Vehicle>("Car(Clone)");
        var output = Run("Vehicle.TakeDamage 60", "Vehicle.TakeDamage 60", "Vehicle.TakeDamage 60");
        // Three hits of 60 must send the explode RPC only once and leave a single particle system.
        Assert.Single(output, l => l == "sent: RPC VehicleExplode() to Others on Car(Clone)");
        Assert.Single(car.GetComponentsInChildren<ParticleSystem>());

        Run("GUIManager.SpawnObject Aeroplane", "wait 1");
        var plane = Find<Rigidbody>("Aeroplane(Clone)");
        plane.transform.position += Vector3.up * 5f;
        // Dropping the plane onto the ground at 45 units per second counts as a hard hit within
        // 0.2 seconds.
        plane.velocity = Vector3.down * 45f;
        Run("wait 0.2");
        Assert.True(plane.GetComponent<Vehicle>().destroy);
    }

    [Fact]
    public void RammingAPlayerHurtsOnlyWithPvP()
    {
        foreach (bool pvp in new[] { false, true })
        {
            Restart();
            // "wait 0" stands in for no choice, so both loop passes build a server the same way.
            CreateServer("Desert", pvp ? "click PvP" : "wait 0");
            Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob CarlNew 0 1 20 0");
            SitIn("Car");
            var output = Run("axis m_Vertical 1", "wait 1");
            // Bob stands 20 ahead in z, so a second of full throttle drives into him; with PvP a
            // TakeDamagePlayer RPC starting at 125 goes to everyone on Bob, without it the chat
            // shows the NoPvP word.
            if (pvp) Assert.Contains(output, l => l.StartsWith("sent: RPC TakeDamagePlayer(125") && l.EndsWith("to All on Bob"));
            else Assert.Contains("chat: " + Localization.Instance.GetWord("NoPvP"), output);
        }
    }

    [Fact]
    public void AVehicleRemovedUnderItsDriverPutsTheDriverOut()
    {
        CreateServer();
        Run("PhotonServer.AddPlayer Bob");
        SitIn("Car");
        // Bob's Remove call deletes the car under the driver, who lands about 2 in x with the main
        // panel back.
        Run("PhotonServer.Rpc Bob Car(Clone) Remove", "wait 0.1");
        Assert.Null(Object("Car(Clone)"));
        Assert.Equal(2f, Find<PlayerManager>().transform.position.x, 1);
        Assert.True(Gui.gui_setup.main_panel.activeSelf);
    }
}
