/*
 * Checks world behaviour through the same command-driven harness: movement and camera from the
 * joystick and touch pad, animation sync from remote owners, zero-gravity flight, room limits on
 * spawns, ownership rules for deleting, grabbing and operating other players' objects, chat, and
 * both physics-gun modes. Tests that host use CreateServer and tests that join use JoinHostedRoom.
 * The emitted lines show whether an action runs here or goes out as an RPC, and Restart separates
 * the two halves of a test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests : GameTest
{
    static Transform Player => Find<PlayerManager>().transform;

    /// <summary>
    /// Instantiated copies carry Unity's (Clone) suffix, so callers pass names like
    /// Prop_Box(Clone).
    /// </summary>
    static int Count(string name) => Engine.Objects().Count(g => g.name == name);

    [Fact]
    public void JoystickWalksJumpsAndTouchPadTurns()
    {
        CreateServer();
        Assert.Equal(1f, Player.position.y, 2);
        // A 100-pixel upward hold for one second, plus half a second of coasting after release,
        // should carry the player 4.5 to 6 units forward.
        Run("touch Joystick 150 150", "drag Joystick 150 250", "wait 1", "release Joystick 150 250", "wait 0.5");
        Assert.InRange(Player.position.z, 4.5f, 6f);
        Run("press Jump", "wait 0.2");
        Assert.True(Player.position.y > 1.5f);
        Run("wait 1");
        Assert.Equal(1f, Player.position.y, 2);
        Assert.True(Find<PlayerControllerRigidbody>().grounded);

        Run("touch TouchPad 0 0", "drag TouchPad 100 100", "wait 0.02");
        // Twenty milliseconds into a drag, the camera is briefly offset to the left.
        Assert.True(Find<SmoothCamera>().transform.localPosition.x < 0f);
        Run("wait 0.2", "release TouchPad 100 100");
        // A 100-by-100 pixel drag turns yaw and pitch by 27 degrees each; pitch reads 333 because
        // localEulerAngles wraps -27 into the 0 to 360 range.
        Assert.Equal(27f, Player.eulerAngles.y, 1);
        Assert.Equal(360f - 27f, Find<PlayerManager>().camera.localEulerAngles.x, 1);

        Run("Joystick.Reset", "touch Joystick 150 150", "drag Joystick 150 250");
        // After Reset, a purely vertical drag maps to exactly Vector3.forward, and release returns
        // the knob to the touch point.
        Assert.Equal(Vector3.forward, Find<Joystick>().joydelta);
        Run("release Joystick 150 250");
        Assert.Equal(new Vector3(150f, 150f, 0f), Find<Joystick>().joy_model.transform.position);
    }

    [Fact]
    public void TheOwnersAnimationStateReachesRemoteCopies()
    {
        CreateServer();
        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob CarlNew 0 1 10 0", "wait 0.1", "PhotonServer.Serialize Bob Bob true true false 10.0");
        // The asserted Move, Grounded and Death values match the three flags of the Serialize
        // command, in order.
        Assert.True(Find<Animator>("Bob").GetBool("Move") && Find<Animator>("Bob").GetBool("Grounded"));
        Assert.False(Find<Animator>("Bob").GetBool("Death"));
    }

    [Fact]
    public void WithoutGravityThePlayerFloatsAndFliesWhereTheCameraLooks()
    {
        CreateServer("Space");
        Run("wait 1");
        // In Space the player hovers at 2 instead of resting at 1, and after a vertical drag the
        // joystick gains height as well as forward distance.
        Assert.Equal(2f, Player.position.y, 2);
        Run("touch TouchPad 0 0", "drag TouchPad 0 100", "wait 0.2", "release TouchPad 0 100");
        Run("touch Joystick 150 150", "drag Joystick 150 250", "wait 1");
        Assert.True(Player.position.y > 3f && Player.position.z > 3f);
    }

    [Fact]
    public void SpawnedObjectsCountAgainstTheRoomLimitsUntilRemoved()
    {
        CreateServer("Desert", "type MaxProps 1", "type MaxVehicles 1");
        // Both limits are 1, so the box fits and the barrel is refused with a toast; the box lands
        // 4 units ahead at height 0.5.
        var output = Run("GUIManager.SpawnObject Prop_Box", "wait 0.5", "GUIManager.SpawnObject Prop_Barrel", "wait 0.5");
        Assert.Contains("ShowToastMessage: " + Localization.Instance.GetWord("MaxPropsMessage"), output);
        Assert.Equal(0, Count("Prop_Barrel(Clone)"));
        Assert.Equal(new Vector3(0f, 0.5f, 4f), Find<Prop>("Prop_Box(Clone)").transform.position);
        Run("aim Prop_Box(Clone)", "click Delete", "wait 0.1");
        Assert.Equal(0, Count("Prop_Box(Clone)"));
        Assert.Equal(0, RoomProperties.GetPropsCount());
        // A door spawned and then deleted likewise leaves both counters at zero.
        Run("GUIManager.SpawnObject Prop_Door", "wait 0.5", "aim Prop_Door(Clone)", "click Delete", "wait 0.1");
        Assert.Equal((0, 0), (RoomProperties.GetPropsCount(), RoomProperties.GetVehiclesCount()));

        output = Run("GUIManager.SpawnObject Car", "wait 0.5", "GUIManager.SpawnObject Chair", "wait 0.5");
        // Once the car fills the vehicle limit the chair is refused, so chairs count as vehicles.
        Assert.Contains("ShowToastMessage: " + Localization.Instance.GetWord("MaxVehiclesMessage"), output);
        Assert.Equal(0, Count("Chair(Clone)"));
        Assert.Equal(1, RoomProperties.GetVehiclesCount());
    }

    [Fact]
    public void OthersObjectsFollowTheModesOwnershipRules()
    {
        JoinHostedRoom();
        // As a joining client, a spawn only asks the master by RPC. The host's box is then created
        // through the server command, and deleting it sends Remove to the other clients.
        Assert.Contains("sent: RPC SpawnObjectMaster(Prop_Box, (0.00, 1.00, 4.00)) to MasterClient on GameManager", Run("GUIManager.SpawnObject Prop_Box"));
        Run("PhotonServer.Instantiate Host Prop_Box 0 0.5 4 0", "wait 0.5");
        Assert.Contains("sent: RPC Remove() to Others on Prop_Box(Clone)", Run("aim Prop_Box(Clone)", "click Delete"));

        Restart();
        CreateServer("Desert", "click Private");
        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob Prop_Box 0 0.5 4 0", "wait 0.5");
        // In Private mode, deleting Bob's box posts a chat line naming him and keeps the box,
        // while the host's own spawn instantiates directly.
        Assert.Contains("chat: " + Localization.Instance.GetWord("PrivatProp") + " Bob", Run("aim Prop_Box(Clone)", "click Delete"));
        Assert.Equal(1, Count("Prop_Box(Clone)"));
        Assert.Contains("sent: Instantiate Prop_Box", Run("GUIManager.SpawnObject Prop_Box"));
    }

    [Fact]
    public void LookingAtPlayersVehiclesAndMechanismsShowsNamesAndButtons()
    {
        CreateServer();
        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob CarlNew 0 1 6 1", "wait 0.5", "aim Bob", "wait 0.3");
        Assert.Equal("Bob", Find<GUIManager>().ray_info_text.text);
        Run("GUIManager.SpawnObject Prop_Door", "wait 0.5", "aim Prop_Door(Clone)", "wait 0.3");
        Assert.True(Find<GUIManager>().action_button.activeSelf);
        Assert.False(Find<GUIManager>().sit_down_button.activeSelf);
    }

    [Fact]
    public void PhysicsGunGrabsCarriesRotatesFreezesAndDrops()
    {
        CreateServer();
        Run("GUIManager.SpawnObject Prop_Box", "wait 1", "aim Prop_Box(Clone)", "press Fire");
        var box = Find<Prop>("Prop_Box(Clone)");
        Assert.True(box.local_take && Find<Button>("Freeze").gameObject.activeSelf);
        Run("touch TouchPad 0 0", "drag TouchPad 100 100", "wait 0.2", "release TouchPad 100 100");
        // Dragging while holding carries the box right and up; holding Minus then pulls it more
        // than a unit closer.
        Assert.True(box.transform.position.x > 1f && box.transform.position.y > 1.5f);
        float far = Vector3.Distance(Player.position, box.transform.position);
        Run("hold Minus", "wait 0.3", "release Minus", "wait 0.5");
        Assert.True(Vector3.Distance(Player.position, box.transform.position) < far - 1f);
        Run("click Rotate");
        Assert.True(Find<GraviGun>().rotation);

        // Freezing releases the box in mid-air: for a second it stays above 1, unparented and
        // kinematic in both its own flag and its Rigidbody, and the Freeze button is gone.
        Run("click Freeze");
        var frozen = box.transform.position;
        Run("wait 1");
        Assert.Equal(frozen, box.transform.position);
        Assert.True(frozen.y > 1f);
        Assert.Null(box.transform.parent);
        Assert.True(box.is_kinematic && box.GetComponent<Rigidbody>().isKinematic);
        Assert.DoesNotContain(Engine.Live<Button>(), b => b.name == "Freeze");

        // Grabbing the frozen box and firing again drops it, no longer kinematic, to rest at 0.5.
        Run("aim Prop_Box(Clone)", "press Fire", "wait 0.1", "press Fire", "wait 1");
        Assert.False(box.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(0.5f, box.transform.position.y, 2);
    }

    [Fact]
    public void PhysicsGunTakesOnlyWhatItMay()
    {
        CreateServer();
        Run("GUIManager.SpawnObject Prop_Box", "wait 1");
        var box = Find<Prop>("Prop_Box(Clone)");
        // A box marked as taken by someone else is not grabbed.
        box.take = true;
        Run("aim Prop_Box(Clone)", "press Fire");
        Assert.False(box.local_take);

        Restart();
        JoinHostedRoom();
        Run("PhotonServer.Instantiate Host Prop_Box 0 0.5 4 0", "PhotonServer.Instantiate Host Prop_Box 3 0.5 4 0", "wait 0.5", "aim Prop_Box(Clone)");
        Assert.Contains("sent: RequestOwnership of Prop_Box(Clone)", Run("press Fire"));
        // A second Fire while the first box is on its way hits a box that someone holds.
        Prop asked = Engine.Live<Prop>().First(), held = Engine.Live<Prop>().Last();
        // Swapping positions puts the held box under the aim for the second Fire. Afterwards only
        // the first box is taken and owned here, so the pending request is not replaced.
        held.take = true;
        held.transform.position = asked.transform.position;
        asked.transform.position = new Vector3(-3f, 0.5f, 4f);
        Run("press Fire", "wait 0.1");
        Assert.True(asked.local_take && asked.photonView.isMine);
        Assert.False(held.local_take || held.photonView.isMine);
    }

    [Fact]
    public void MechanismsOpenAndCloseByTheModesRules()
    {
        CreateServer("Desert", "click Private");
        Run("GUIManager.SpawnObject Prop_Door", "wait 0.5", "aim Prop_Door(Clone)", "click Action");
        var door = Find<Mechanism>("Prop_Door(Clone)");
        // In Private mode the spawner's own door toggles its Open parameter on each Action click.
        Assert.True(door.GetComponent<Animator>().GetBool("Open"));
        Run("click Action");
        Assert.False(door.GetComponent<Animator>().GetBool("Open"));

        Object.Destroy(door.gameObject);
        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob Prop_Door 0 1 4 0", "wait 0.5", "aim Prop_Door(Clone)");
        Assert.Contains("chat: " + Localization.Instance.GetWord("ObjectNotMy"), Run("click Action"));
        // Setting GameMode to 0 on the room changes the next click's outcome to a DoActionOwner
        // RPC sent to the other clients.
        PhotonNetwork.room.customProperties["GameMode"] = 0;
        Assert.Contains("sent: RPC DoActionOwner() to Others on Prop_Door(Clone)", Run("click Action"));
    }

    [Fact]
    public void ChatPostsMessagesToAllAndLinesInColour()
    {
        CreateServer();
        var output = Run("type ChatInput hello all");
        Assert.Contains("sent: RPC PostMessagePlayer(" + PhotonNetwork.playerName + ", hello all) to All on GameManager", output);
        Assert.Contains("chat: " + PhotonNetwork.playerName + ": hello all", output);
        // An empty message posts no chat line.
        Assert.DoesNotContain(Run("GUIManager.SendMessage \"\""), l => l.StartsWith("chat"));
        ChatManager.Instance.PostWarning("careful");
        ChatManager.Instance.PostGreenMessage("well done");
        var lines = Find<GUIManager>().chat.GetComponentsInChildren<Text>();
        // The chat's Text children keep posting order: the typed message in white, the warning in
        // red and the green message in green.
        Assert.Equal(new[] { Color.white, Color.red, Color.green }, lines.Select(t => t.color));
    }

    [Fact]
    public void BuildingGunHoldsFreezesAndDropsInBothModes()
    {
        CreateServer();
        var weld = Find<Rigidbody>("WeldObject");
        // In the default mode a held object loses gravity, and FreezObject makes it kinematic.
        Run("aim WeldObject", "GraviPushka.GetObject", "wait 0.5");
        Assert.False(weld.useGravity);
        Run("GraviPushka.FreezObject");
        Assert.True(weld.isKinematic);

        // In Bulding mode the held object is parented to BuldingTranform and follows the turned
        // view past x 3.5; DropObject unparents it and makes it dynamic again.
        Run("GraviPushka.mode = Bulding", "GraviPushka.GetObject", "touch TouchPad 0 0", "drag TouchPad 100 0", "wait 0.2", "release TouchPad 100 0", "wait 0.5");
        Assert.Equal("BuldingTranform", weld.transform.parent.name);
        Assert.True(weld.position.x > 3.5f);
        Run("GraviPushka.DropObject", "wait 1");
        Assert.Null(weld.transform.parent);
        Assert.False(weld.isKinematic);
    }
}
