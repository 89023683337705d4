/*
 * Drives a running game with scripted input commands and checks weapons: switching and sniper
 * zoom, hitscan damage gated by PvP, local and remote rockets, explosion fall-off and chaining,
 * mines, and the damage, death and respawn cycle. Run returns the emitted lines, such as sent
 * RPCs, chat and toasts, for assertions, and live component state is read afterwards. The static
 * helpers resolve the GUI and the local player on every access, so they still work after a respawn
 * replaces the player object.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests : GameTest
{
    static GUIManager Gui => Find<GUIManager>();
    /// <summary>
    /// isMine picks the local copy among the networked players; First throws if none is live.
    /// </summary>
    static PlayerManager Player => Engine.Live<PlayerManager>().First(p => p.photonView.isMine);
    static float Hp => Player.hp;

    [Fact]
    public void WeaponsSwitchShowTheirIconAimAndSniperZoom()
    {
        CreateServer();
        Run("click Weapons", "click Rifle");
        Assert.False(Gui.gui_setup.weapons_panel.activeSelf);
        var weapons = Find<WeaponManager>();
        Assert.Equal("Rifle", Gui.weapon_select.weapon_main_image.sprite.name);
        Assert.True(Gui.main_aim.activeSelf && !Gui.gui_setup.sniper_button.activeSelf);
        Run("GUIManager.SniperZoom");
        Assert.Equal(60f, weapons.player_camera.fieldOfView);

        Run("GUIManager.SetWeapon 4", "click Sniper");
        Assert.True(weapons.zoom && Gui.sniper_zoom.activeSelf);
        Assert.Equal(20f, weapons.player_camera.fieldOfView);
        // From index 4, three NextWeapon clicks reach 0, so the selection wraps around; leaving
        // the sniper also restores the 60 field of view.
        Run("click NextWeapon", "click NextWeapon", "click NextWeapon");
        Assert.Equal(0, weapons.current_local_weapon);
        Assert.Equal(60f, weapons.player_camera.fieldOfView);
        Assert.False(Gui.main_aim.activeSelf || Gui.gui_setup.sniper_button.activeSelf);
        Assert.True(weapons.gravi_gun.gameObject.activeSelf);

        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob CarlNew 0 1 10 1", "PhotonServer.Rpc Bob Bob NetworkWeapon 3");
        var bob = Find<SkinManager>("Bob");
        Assert.True(bob.player_skins[1].root_network_weapon.weapon_skins[3].activeSelf);
    }

    [Fact]
    public void HitscanHurtsPlayersOnlyWithPvPAndHitsVehiclesAndExplosives()
    {
        // Each pass restarts the game, so the steps after the loop run in the PvP session.
        foreach (bool pvp in new[] { false, true })
        {
            Restart();
            CreateServer("Desert", pvp ? "click PvP" : "wait 0");
            Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob CarlNew 0 1 10 0", "GUIManager.SetWeapon 1", "aim Bob");
            var output = Run("press Fire");
            if (pvp) Assert.Contains(output, l => l.StartsWith("sent: RPC TakeDamagePlayer(20, ") && l.EndsWith(" to All on Bob"));
            else Assert.Contains("chat: " + Localization.Instance.GetWord("NoPvP"), output);
        }
        Run("GUIManager.SpawnObject Car", "wait 1", "aim Car(Clone)", "press Fire");
        Assert.Equal(80f, Find<Vehicle>("Car(Clone)").current_hp);
        Run("touch TouchPad 0 0", "drag TouchPad 300 0", "wait 0.1", "release TouchPad 300 0");
        Run("GUIManager.SpawnObject Prop_Mine", "wait 1", "aim Prop_Mine(Clone)", "wait 0.3", "press Fire");
        Assert.True(Find<Prop>("Prop_Mine(Clone)").explode_setup.explode);
    }

    [Fact]
    public void LaunchersFireOnEveryClientAndOnlyTheShootersRocketIsMine()
    {
        CreateServer("Desert", "click PvP");
        // With PvP on, the shooter's own hp drops half a second after this launcher shot, which is
        // fired after a 200-pixel vertical drag of the view.
        Run("GUIManager.SetWeapon 5", "touch TouchPad 0 0", "drag TouchPad 0 -200", "wait 0.1", "release TouchPad 0 -200");
        Assert.Contains(Run("press Fire"), l => l.StartsWith("sent: RPC ShootRocket(5, ") && l.EndsWith("to All on My Player"));
        Assert.True(Find<Rocket>().my_shoot);
        Run("wait 0.5");
        Assert.True(Hp < 100f);

        // Replays Bob's ShootRocket RPC on this client; the newest Rocket is his, so it is not
        // marked as this client's shot.
        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob CarlNew 0 1 10 0", "PhotonServer.Rpc Bob Bob ShootRocket 6 0,1,20 0,0,0");
        var grenade = Engine.Live<Rocket>().Last();
        Assert.False(grenade.my_shoot);
        Assert.True(grenade.GetComponent<Rigidbody>().velocity.magnitude > 19f);
        Run("wait 3.1");
        Assert.False(grenade.rocket.activeSelf);
    }

    [Fact]
    public void ExplosivesHurtWithFallOffPushPropsAndSetOffExplosivesButNotMines()
    {
        CreateServer("Desert", "click PvP");
        foreach (var prop in new[] { "Prop_Barrel", "Prop_Barrel", "Prop_Mine" })
        {
            Run("GUIManager.SpawnObject " + prop, "wait 0.5", "touch TouchPad 0 0", "drag TouchPad 100 0", "wait 0.1", "release TouchPad 100 0");
        }
        var barrel = Find<Prop>("Prop_Barrel(Clone)");
        var mine = Find<Prop>("Prop_Mine(Clone)");
        var position = mine.transform.position;
        barrel.TakeDamageProp();
        Run("wait 0.6");
        // The first barrel spawned straight ahead, so the distance is measured from that point.
        // Expected hp is 100 minus 100 over that distance, so a player 4 units away is left with
        // 75.
        float distance = Vector3.Distance(new Vector3(0f, 0.6f, 4f), Player.transform.position);
        Assert.Equal(100f - 100f / distance, Hp, 2);
        Assert.True(Gui.damage_image.color.a > 0f);
        // Single throws unless exactly one live prop is of the Explode type, and that prop must
        // have gone off, while the mine is only pushed.
        Assert.True(Engine.Live<Prop>().Single(p => p.type == Prop.PropType.Explode).explode_setup.explode);
        Assert.False(mine.explode_setup.explode);
        Assert.True(Vector3.Distance(position, mine.transform.position) > 1f);
        Run("wait 3");
        Assert.DoesNotContain(Engine.Objects(), g => g.name == "Explosion(Clone)");
    }

    [Fact]
    public void MinesGoOffWhenSomethingEnters()
    {
        CreateServer();
        // The joystick walks the player into the mine spawned ahead; the blast costs more than
        // half the hp, and the mine removes itself.
        Run("GUIManager.SpawnObject Prop_Mine", "wait 1", "touch Joystick 150 150", "drag Joystick 150 250", "wait 1");
        Assert.True(Hp < 50f);
        Assert.Empty(Engine.Live<Prop>());
    }

    [Fact]
    public void DamageFlashesKillsOnceRespawnsAndRegeneratesToAHundred()
    {
        CreateServer();
        Run("PlayerManager.TakeDamagePlayer 30.5 0,0,0 0 0,0,0");
        Assert.Equal(69.5f, Hp);
        Assert.Equal(69.5f, Gui.hp_slider.value);
        // The overlay starts red at alpha 0.1 and fades below 0.01 within half a second; forty
        // seconds of regeneration bring hp back to exactly 100.
        Assert.Equal(new Color(1f, 0f, 0f, 0.1f), Gui.damage_image.color);
        Run("wait 0.5");
        Assert.True(Gui.damage_image.color.a < 0.01f);
        Run("wait 40");
        Assert.Equal(100f, Hp);

        // Starting from 100, the first 150-point hit leaves -50 and kills. Hp still reading -50
        // afterwards shows the second hit is ignored, since applying it would give -200.
        Run("GUIManager.SetWeapon 3", "PlayerManager.TakeDamagePlayer 150 0,0,0 0 0,0,0", "PlayerManager.TakeDamagePlayer 150 0,0,0 0 0,0,0");
        var dead = Player;
        Assert.True(dead.death && dead.third_camera.gameObject.activeSelf);
        Assert.Equal(-50f, (float)dead.hp);
        var skin = dead.GetComponent<SkinManager>().player_skins[0];
        Assert.True(skin.model.activeSelf && skin.root_network_weapon.weapon_skins[3].activeSelf);
        Assert.False(dead.GetComponent<WeaponManager>().weapons[3].model.activeSelf);
        Run("wait 3");
        // A destroyed Unity object converts to false; Player then resolves to the respawned
        // instance.
        Assert.False(dead);
        Assert.Equal(100f, Hp);
        Assert.False(Player.death);
    }
}
