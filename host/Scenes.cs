// The game's prefabs and scenes as the Unity editor would hold them, built in code: the menu and
// the four maps, the player, props, vehicles, rockets, the GUI and the list buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Aeroplane;
using UnityStandardAssets.Vehicles.Car;
using static Host.Builder;

namespace Host
{
    /// <summary>
    /// Builds every prefab and scene in code with Builder's helpers. Register feeds Prefabs and the
    /// scene builders to Engine.
    /// </summary>
    static class Scenes
    {
        /// <summary>
        /// Sets the number of Players/ prefabs, player skin models and shop characters.
        /// </summary>
        public const int skins = 4;
        /// <summary>
        /// The order is the weapon index used throughout: WeaponManager.weapons, SetWeapon button
        /// arguments, network weapon skins and weapon sprites. The damage, rate and rocket arrays
        /// in Player follow the same order.
        /// </summary>
        static readonly string[] weapon_names = { "PhysicsGun", "Pistol", "Rifle", "Shotgun", "Sniper", "RocketLauncher", "GrenadeLauncher" };
        /// <summary>
        /// These are kept in static fields because later builders read them: Gui reads save_button,
        /// Menu reads the list buttons, and Map reads gui and player_button.
        /// </summary>
        static GameObject gui, explosion, server_button, switch_button, save_button, player_button;

        public static void Register()
        {
            // Layer 8 is named Object; the WeldObject in every map is placed on it.
            Engine.layers[8] = "Object";
            Engine.Build(Prefabs);
            Engine.AddScene("MainMenu", Menu);
            // Each Map call returns its own builder, which captures the gravity: Earth's for
            // Desert and Gridsand, 1.62 for Moon and zero for Space.
            Engine.AddScene("Desert", Map(new Vector3(0f, -9.81f, 0f)));
            Engine.AddScene("Moon", Map(new Vector3(0f, -1.62f, 0f)));
            Engine.AddScene("Space", Map(Vector3.zero));
            Engine.AddScene("Gridsand", Map(new Vector3(0f, -9.81f, 0f)));
        }

        /// <summary>
        /// Btn adds its label as the button's first child. Children added later, like PricePanel,
        /// don't change child 0.
        /// </summary>
        static Text LabelOf(Button button) => button.transform.GetChild(0).GetComponent<Text>();

        #region Prefabs

        static void Prefabs()
        {
            // explosion is shared: PropPrefab takes its ParticleSystem and vehicles take the
            // object itself.
            explosion = Prefab("Explosion");
            explosion.AddComponent<ParticleSystem>();
            explosion.AddComponent<AudioSource>();
            // The explosion removes itself after 2 seconds; blood does so after 1.
            explosion.Add<DestroyObject>(d => d.time = 2f);
            var blood = Prefab("Blood");
            blood.AddComponent<ParticleSystem>();
            blood.Add<DestroyObject>(d => d.time = 1f);
            // The Nickname prefab holds a child Text that carries a TextMesh and faces the camera.
            var nick = Go("Text", Prefab("Nickname"));
            nick.AddComponent<TextMesh>();
            nick.AddComponent<LookAtCamera>();
            for (int i = 0; i < skins; i++) Prefab("Players/" + i).AddComponent<Animator>();

            // The order matters: Props needs explosion, and Gui needs save_button from Lists.
            Props();
            Vehicles();
            Player();
            Rockets();
            Lists();
            Gui();
        }

        /// <summary>
        /// Each call creates a new ExplodeSetup (damage 100, radius 6), so the changes made to one
        /// prop below affect no other.
        /// </summary>
        static Prop PropPrefab(string name, Prop.PropType type, Vector3 size, string tag = "Prop")
        {
            var g = Prefab(name, tag);
            g.Add<Rigidbody>(r => r.mass = 10f);
            g.Add<BoxCollider>(c => c.size = size);
            g.AddComponent<PhotonView>();
            g.AddComponent<PhotonTransformView>();
            return g.Add<Prop>(p =>
            {
                p.type = type;
                p.explode_setup = new Prop.ExplodeSetup { explosion_particle = explosion.GetComponent<ParticleSystem>(), damage = 100f, radius = 6f };
            });
        }

        static void Props()
        {
            PropPrefab("Prop_Box", Prop.PropType.Default, Vector3.one);
            // Only the barrel is set for chain reaction.
            PropPrefab("Prop_Barrel", Prop.PropType.Explode, new Vector3(0.8f, 1.2f, 0.8f)).explode_setup.chain_reaction = true;
            var mine = PropPrefab("Prop_Mine", Prop.PropType.Mine, new Vector3(0.6f, 0.2f, 0.6f));
            // The mine gets a smaller blast and a wider, flat trigger child 0.25 up, also tagged
            // Prop.
            mine.explode_setup.radius = 4f;
            var trigger = Go("Trigger", mine.transform, true, new Vector3(0f, 0.25f, 0f));
            trigger.tag = "Prop";
            trigger.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(1.4f, 0.3f, 1.4f); });
            var door = PropPrefab("Prop_Door", Prop.PropType.Default, new Vector3(2f, 2f, 0.2f), "Mechanism");
            // The door is kinematic both in the Prop field and on its Rigidbody, and is tagged
            // Mechanism instead of Prop.
            door.is_kinematic = door.GetComponent<Rigidbody>().isKinematic = true;
            door.gameObject.AddComponent<Animator>();
            door.gameObject.AddComponent<Mechanism>();
        }

        /// <summary>
        /// Builds a vehicle prefab with the shared parts, then passes the Vehicle to setup for
        /// type-specific controllers.
        /// </summary>
        static GameObject VehiclePrefab(string name, Vehicle.TypeVehicle type, int seats, Vector3 size, Action<Vehicle> setup)
        {
            var g = Prefab(name, "Vehicle");
            g.Add<Rigidbody>(r => r.mass = 1000f);
            // The collider is centred at half height so its bottom sits at the origin: a height of
            // 1.5 gives a centre at 0.75.
            g.Add<BoxCollider>(c => { c.size = size; c.center = Vector3.up * size.y / 2f; });
            g.AddComponent<PhotonView>();
            g.AddComponent<PhotonTransformView>();
            g.AddComponent<AudioSource>();
            g.AddComponent<CameraConfig>();
            g.Add<Prop>(p => { p.type = Prop.PropType.Vehicle; p.explode_setup = new Prop.ExplodeSetup(); });
            g.Add<Vehicle>(v =>
            {
                v.type_vehicle = type;
                v.max_hp = 100f;
                v.explosion_particle = explosion;
                // The players list holds one zero per seat.
                v.players = Enumerable.Repeat(0, seats).ToList();
                // Seat markers sit half a unit above the roof, one unit apart on x: the Car's 2
                // seats with height 1.5 go at (0, 2, 0) and (1, 2, 0).
                v.nickname_points = Enumerable.Range(0, seats).Select(i => Go("Seat" + i, g.transform, true, new Vector3(i, size.y + 0.5f, 0f)).transform).ToArray();
                v.sit_down_point = Go("SitDownPoint", g.transform, false, Vector3.up).transform;
                // setup runs last, so it sees every field set above.
                setup(v);
            });
            return g;
        }

        static void Vehicles()
        {
            // The user-control components start disabled, for the car here and for the aeroplane
            // below.
            VehiclePrefab("Car", Vehicle.TypeVehicle.Car, 2, new Vector3(2f, 1.5f, 4f), v => v.car_setup = new CarSetup
            {
                car_controller = v.gameObject.AddComponent<CarController>(),
                car_user_control = v.gameObject.Add<CarUserControl>(c => c.enabled = false),
                car_audio = v.gameObject.AddComponent<CarAudio>()
            });
            VehiclePrefab("Aeroplane", Vehicle.TypeVehicle.Aeroplane, 1, new Vector3(8f, 2f, 8f), v =>
            {
                v.explode_on_collision = true;
                v.aeroplane_setup = new AeroplaneSetup
                {
                    aeroplane_controller = v.gameObject.AddComponent<AeroplaneController>(),
                    aeroplane_user_control = v.gameObject.Add<AeroplaneUserControl2Axis>(c => c.enabled = false),
                    aeroplane_audio = v.gameObject.AddComponent<AeroplaneAudioNetwork>()
                };
            });
            VehiclePrefab("Helicopter", Vehicle.TypeVehicle.Helicopter, 2, new Vector3(3f, 3f, 8f), v => v.helicopter_setup = new HelicopterSetup { helicopter_controller = v.gameObject.AddComponent<HelicopterController>() });
            VehiclePrefab("SpaceShip", Vehicle.TypeVehicle.SpaceShip, 1, new Vector3(4f, 2f, 6f), v => v.space_ship_setup = new SpaceShipSetup
            {
                space_ship_controller = v.gameObject.Add<SpaceShipController>(s =>
                {
                    s.Thrust = 1000f;
                    s.MaxSpeed = 2000f;
                    s.TurnSpeed = 3f;
                    s.RollSpeed = 90f;
                    // The ship's sound uses the AudioSource that VehiclePrefab added before this
                    // setup runs.
                    s.SpaceShipSound = v.GetComponent<AudioSource>();
                })
            });
            // The chair needs no controller.
            VehiclePrefab("Chair", Vehicle.TypeVehicle.Chair, 1, Vector3.one, v => { });
        }

        static void Player()
        {
            var p = Prefab("CarlNew", "Player");
            p.Add<Rigidbody>(r => r.mass = 70f);
            p.AddComponent<CapsuleCollider>();
            p.AddComponent<PhotonView>();
            p.AddComponent<Animator>();
            // The first-person camera starts inactive, 0.6 up and tagged MainCamera; the weapons
            // hang under it.
            var cam = Go("Camera", p.transform, false, new Vector3(0f, 0.6f, 0f));
            cam.tag = "MainCamera";
            var camera = cam.AddComponent<Camera>();
            cam.AddComponent<FarHelper>();
            var weapons = Go("Weapons", cam);
            weapons.AddComponent<Animator>();
            weapons.AddComponent<AudioSource>();
            var root = weapons.AddComponent<RootWeapon>();
            weapons.AddComponent<SmoothCamera>();
            // The physics gun model is weapon 0, built here because GraviGun and WeaponManager
            // both use it.
            var gun = Go("PhysicsGun", weapons, false);
            gun.AddComponent<AudioSource>();
            var gravi = gun.Add<GraviGun>(g => { g.camera = cam.transform; g.max_distance = 15f; g.light = Ui<Light>(gun, "Halo", false); });
            // These arrays follow weapon_names by index: index 4 (Sniper) deals 100 damage every
            // 1.2 s, and indices 5 and 6 fire the Rocket and Grenade prefabs.
            float[] damage = { 0f, 20f, 15f, 50f, 100f, 0f, 0f }, rate = { 0f, 0.3f, 0.1f, 0.8f, 1.2f, 1f, 1f };
            string[] rockets = { "", "", "", "", "", "Rocket", "Grenade" };
            // The third-person camera sits 2 up and 4 behind, and starts inactive.
            var third = Go("ThirdCamera", p.transform, false, new Vector3(0f, 2f, -4f));
            third.tag = "MainCamera";
            third.AddComponent<Camera>();

            p.Add<PlayerManager>(m => { m.hp = 100f; m.camera = cam.transform; m.third_camera = third.transform; });
            // The controller is kept so GraviPushka on the camera can be linked to it.
            var controller = p.Add<PlayerControllerRigidbody>(c => { c.camera = cam.transform; c.gravi_gun = gravi; c.playerSpeed = 5f; c.camSpeed = 5f; });
            p.Add<WeaponManager>(w =>
            {
                // Index 0 reuses the gun; every other weapon gets a new inactive child named after
                // it.
                w.weapons = weapon_names.Select((n, i) => new WeaponManager.WeaponSetup { model = i == 0 ? gun : Go(n, weapons, false), damage = damage[i], fire_rate = rate[i], rocket = rockets[i] }).ToArray();
                w.gravi_gun = gravi;
                w.root_weapon = root;
                w.player_camera = camera;
                w.shoot_point = Go("ShootPoint", cam.transform, true, Vector3.forward).transform;
            });
            // Each skin is an inactive model with a Hand whose weapon skins follow weapon_names,
            // plus an inactive halo.
            p.Add<SkinManager>(s => s.player_skins = Enumerable.Range(0, skins).Select(i =>
            {
                var model = Go("Skin" + i, p, false);
                var hand = Go("Hand", model).Add<NetworkWeaponsHelper>(h =>
                {
                    h.physic_gun_halo = Go("Halo", h.gameObject, false);
                    h.weapon_skins = weapon_names.Select(n => Go(n, h.gameObject, false)).ToArray();
                });
                return new SkinManager.PlayerSkinSetup { model = model, avatar = new Avatar { name = "Avatar" + i }, root_network_weapon = hand };
            }).ToArray());
            p.AddComponent<AnimSync>();
            // The look point is 5 units ahead of the camera.
            p.Add<PlayerLook>(l => { l.camera = cam.transform; l.look_point = Go("LookPoint", cam.transform, true, Vector3.forward * 5f).transform; });
            p.Add<RayHelper>(r => r.camera = cam.transform);
            cam.Add<GraviPushka>(g => g.player_controller = controller);
        }

        static void Rockets()
        {
            // Builds Rocket and then Grenade. Only the grenade uses gravity; it is slower (20
            // against 40) and lives 3 s against 5. Both deal 90 damage over radius 6.
            foreach (bool grenade in new[] { false, true })
            {
                var g = Prefab(grenade ? "Grenade" : "Rocket");
                g.Add<Rigidbody>(r => r.useGravity = grenade);
                g.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 0.2f; });
                g.AddComponent<AudioSource>();
                g.Add<Rocket>(r =>
                {
                    r.type = grenade ? Rocket.RocketType.Grenade : Rocket.RocketType.Rocket;
                    r.speed = grenade ? 20f : 40f;
                    r.damage = 90f;
                    r.radius = 6f;
                    r.life_time = grenade ? 3f : 5f;
                    r.rocket = Go("Model", g);
                    // Each rocket has its own Explosion child, not the shared explosion prefab.
                    r.explosion_particle = Ui<ParticleSystem>(g, "Explosion");
                });
            }
        }

        static void Lists()
        {
            server_button = Prefab("ServerButton");
            server_button.AddComponent<Image>();
            server_button.AddComponent<Button>();
            // Fill gives each empty reference of ServerButton a child object named after it.
            Fill(server_button.AddComponent<ServerButton>(), server_button);

            switch_button = Prefab("SwitchButton");
            // The page label starts empty, and Previous and Next call the paging component on the
            // same prefab.
            var pages = switch_button.Add<ScrollRectOptimizerButton>(b => b.count_rooms = Label(switch_button, "Rooms", ""));
            Btn(switch_button, "Previous", pages, "PreviousPage");
            Btn(switch_button, "Next", pages, "NextPage");

            save_button = Prefab("SaveButton");
            save_button.AddComponent<Image>();
            save_button.AddComponent<Button>();
            Label(save_button, "SaveName", "");
            Label(save_button, "MapName", "");
            // Delete calls DeleteSave on a LoadButton added to the save button itself.
            Btn(save_button, "Delete", save_button.AddComponent<LoadButton>(), "DeleteSave");

            player_button = Prefab("PlayerButton");
            var entry = player_button.Add<PlayerListButton>(b => b.player_name = Label(player_button, "PlayerName", ""));
            // Kick and MakeHost start hidden and call Vignat and Host on the list entry.
            entry.kick_button = Btn(player_button, "Kick", entry, "Vignat", active: false).gameObject;
            entry.host_button = Btn(player_button, "MakeHost", entry, "Host", active: false).gameObject;
        }

        static void Gui()
        {
            // gui is static so each map can hand it to GameManager as player_gui.
            var g = gui = Prefab("GUI");
            var manager = g.AddComponent<GUIManager>();
            var setup = manager.gui_setup = new GUIManager.GuiSetup();

            var general = setup.general_panel = Go("general_panel", g);
            // Chat lines are Text objects under this transform; Game.Output reports them through
            // ChatManager's GUI manager.
            manager.chat = Go("chat", general).transform;
            // Chat input calls SendMessage when editing ends.
            Field(general, "ChatInput", manager, "SendMessage");
            manager.player_list_button = Btn(general, "player_list_button", manager, "ActivePlayerListPanel").gameObject;
            Btn(general, "Pause", manager, "Pause", true);
            Go("TouchPad", general).Add<TouchPad>(t => { t.horizontalAxisName = "m_Mouse X"; t.verticalAxisName = "m_Mouse Y"; });

            var main = setup.main_panel = Go("main_panel", g);
            // The joystick sits at (150, 150) and moves up to 100 units.
            var joystick = Go("Joystick", main.transform, true, new Vector3(150f, 150f, 0f));
            joystick.Add<Joystick>(j =>
            {
                j.horizontalAxisName = "m_Horizontal";
                j.verticalAxisName = "m_Vertical";
                j.radius = 100f;
                j.joy_model = Go("Stick", joystick);
                j.joy_sphere = Go("Sphere", joystick);
            });
            var buttons = setup.main_panel_buttons = Go("main_panel_buttons", main);
            Btn(buttons, "ToolMenu", manager, "ActiveToolMenu");
            Btn(buttons, "Weapons", manager, "ActiveWeaponsPanel");
            Btn(buttons, "NextWeapon", manager, "NextWeapon");
            Btn(buttons, "Delete", manager, "DeleteObject");
            manager.sit_down_button = Btn(buttons, "SitDown", manager, "SitDown", active: false).gameObject;
            manager.action_button = Btn(buttons, "Action", manager, "DoAction", active: false).gameObject;
            setup.sniper_button = Btn(buttons, "Sniper", manager, "SniperZoom", active: false).gameObject;
            // Freeze and Rotate are bound buttons, while Plus and Minus are plain objects; all
            // four start inactive.
            setup.physic_gun_buttons = new[]
            {
                Btn(buttons, "Freeze", manager, "PhysicGunFreezeObject", active: false).gameObject,
                Btn(buttons, "Rotate", manager, "PhysicGunRotateObject", active: false).gameObject,
                Go("Plus", buttons, false),
                Go("Minus", buttons, false)
            };
            // Sprites are named after the weapons, in the same order.
            manager.weapon_select = new GUIManager.WeaponSelect
            {
                weapon_main_image = Ui<Image>(buttons, "WeaponIcon"),
                weapon_images = weapon_names.Select(n => new Sprite { name = n }).ToArray()
            };

            var weapons = setup.weapons_panel = Go("weapons_panel", g, false);
            // One click calls SetWeapon(i) and then ActiveWeaponsPanel.
            for (int i = 0; i < weapon_names.Length; i++) Btn(weapons, weapon_names[i], manager, "SetWeapon", i).onClick.AddPersistentListener(manager, "ActiveWeaponsPanel");

            var tool = setup.tool_menu = Go("tool_menu", g, false);
            var tabs = Go("Tabs", tool);
            var category = tool.AddComponent<CategoryChange>();
            string[] names = { "Props", "Vehicles", "Mechanisms", "Packs", "Saves" };
            string[][] spawn = { new[] { "Prop_Box", "Prop_Barrel", "Prop_Mine" }, new[] { "Car", "Aeroplane", "Helicopter", "SpaceShip", "Chair" }, new[] { "Prop_Door" }, new string[0], new string[0] };
            // Panels are named like PropsPanel, and only the first starts active.
            category.category = names.Select((n, i) => Go(n + "Panel", tool, i == 0)).ToArray();
            for (int i = 0; i < names.Length; i++)
            {
                Btn(tabs, names[i], category, "ChangeCategory", i);
                // Spawn buttons are named after their prefab and pass that name to SpawnObject.
                foreach (var name in spawn[i]) Btn(category.category[i], name, manager, "SpawnObject", name);
            }
            tabs.Add<ButtonGroup>(b => b.select_button_color = Color.yellow);
            // The Vehicles panel's children are its spawn buttons in order (Car, Aeroplane,
            // Helicopter, SpaceShip, Chair), so child 3 is SpaceShip, which gets an inactive lock
            // icon.
            var ship = category.category[1].transform.GetChild(3).gameObject;
            ship.Add<SpaceButton>(b => b.lock_icon = Ui<Image>(ship, "Lock", false));
            var packs = category.category[3].Add<Packs>(p => p.not_buy_panel = Go("NotBought", category.category[3]));
            // Two pack buttons pass 0 and 1 to TryActivePack.
            for (int i = 0; i < 2; i++) Btn(category.category[3], "Pack" + i, packs, "TryActivePack", i);
            var saves = category.category[4];
            var saves_list = saves.Add<SavesList>(l =>
            {
                // The tool-menu save list uses the Button of the SaveButton prefab that Lists
                // made.
                l.button = save_button.GetComponent<Button>();
                l.parent_button = Go("SaveList", saves).transform;
                l.save_name_field = Field(saves, "SaveFileName");
                l.confirm_panel = Go("ConfirmPanel", saves, false);
            });
            Btn(saves, "Save", saves_list, "CreateNewFile");
            Btn(saves_list.confirm_panel, "Confirm", saves_list, "ConfirmRewrite");
            Btn(tool, "Close", manager, "ActiveToolMenu");

            foreach (var panel in new[] { "car_panel", "aeroplane_panel", "helicopter_panel", "space_ship_panel", "free_look_panel" })
            {
                var p = Go(panel, g, false);
                // Each panel is stored by reflection in the GuiSetup field of the same name, and
                // each gets an Exit button that leaves the vehicle.
                typeof(GUIManager.GuiSetup).GetField(panel).SetValue(setup, p);
                Btn(p, "Exit", manager, "QuitVehicle");
            }
            var pause = setup.pause_panel = Go("pause_panel", g, false);
            // Resume passes false to Pause; both pause labels carry LocalizationText.
            LabelOf(Btn(pause, "Resume", manager, "Pause", false)).gameObject.AddComponent<LocalizationText>();
            LabelOf(Btn(pause, "Exit", manager, "Quit")).gameObject.AddComponent<LocalizationText>();

            var list = Go("player_list_panel", g, false);
            manager.players_list_setup = new GUIManager.PlayersListSetup { player_list_panel = list.transform, root_list = Go("root_list", list).transform };
            Fill(manager.players_list_setup, list);
            // Close calls SetActive(false) on the list panel itself.
            Btn(list, "Close", list, "SetActive", false);
            foreach (var name in new[] { "sniper_zoom", "main_aim", "vignat_text_panel" }) typeof(GUIManager).GetField(name).SetValue(manager, Go(name, g, false));
            // Fill runs last, so only references still empty get placeholder children; the ones
            // set above are kept.
            Fill(manager, g);
            // damage_image is set by now, either above or by Fill, and starts fully transparent.
            manager.damage_image.color = Color.clear;
        }

        #endregion
        #region Scenes

        static void Menu()
        {
            // The menu's own camera and light, separate from each map's.
            var camera = Go("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<FarHelper>();
            Go("Directional Light").AddComponent<Light>().gameObject.AddComponent<ShadowHelper>();

            // Every menu component lives on one Menu object, so all bindings below target it.
            var m = Go("Menu");
            m.AddComponent<GlobalSettings>();
            var localization = m.AddComponent<Localization>();
            var helper = m.AddComponent<LocalizationHelper>();
            var menu = m.AddComponent<MainMenu>();
            var reklama = m.AddComponent<Reklama>();
            var login = m.AddComponent<PlayFabLogin>();
            var shop = m.AddComponent<Shop>();
            var servers = m.AddComponent<ServerList>();
            var optimizer = m.AddComponent<ScrollRectOptimizer>();
            var saves = m.AddComponent<SavesList>();
            var nick = m.AddComponent<NickName>();
            var settings = m.AddComponent<Settings>();
            var maps = m.AddComponent<MapGroup>();

            var main = menu.main_menu = Go("MainPanel", m);
            var settings_panel = Go("SettingsPanel", m, false);
            // Shop passes true to ActiveShop, and Back below passes false.
            Btn(main, "Play", menu, "Connect");
            Btn(main, "Shop", menu, "ActiveShop", true);
            // Settings simply activates the inactive SettingsPanel.
            Btn(main, "Settings", settings_panel, "SetActive", true);
            Btn(main, "Quit", menu, "QuitGame");
            Btn(main, "Privacy", menu, "OpenPrivacyPolicy");
            Btn(main, "Video", reklama, "ShowRewardedVideo");
            // The VK button starts hidden.
            helper.vk_icon = Btn(main, "VK", menu, "OpenVk", active: false).gameObject;
            helper.image = Btn(main, "Language", helper, "NextLanguage").image;
            helper.country_images = new[] { new Sprite { name = "ru" }, new Sprite { name = "en" } };
            nick.nick_name = Field(main, "NickName", nick, "SetName");
            login.money = Label(main, "Money", "0");
            login.load_panel = Go("LoadPanel", m, false);
            menu.connect = Go("Connect", m, false);
            Label(menu.connect, "Connecting");
            Go("Spinner", menu.connect).AddComponent<RotateIcon>();

            var multi = menu.multiplayer_panel = Go("Multiplayer", m, false);
            optimizer.player_count_text = Label(multi, "PlayersCount", "");
            optimizer.servers_count_text = Label(multi, "ServersCount", "");
            Btn(multi, "Refresh", optimizer, "UpdateRoomList");
            optimizer.scroll_rect = Ui<ScrollRect>(multi, "ScrollRect");
            // The optimizer and the server list share one Content transform and one server button
            // prefab.
            optimizer.button_parent = servers.button_parent = Go("Content", optimizer.scroll_rect.gameObject).transform;
            optimizer.server_button = servers.server_button = server_button;
            optimizer.switch_button_prefab = switch_button;

            var create = Go("Create", multi);
            Label(create, "CreateServer");
            servers.server_create_setup = new ServerList.ServerCreateSetup
            {
                server_name_input_field = Field(create, "ServerName"),
                max_props_input_field = Field(create, "MaxProps", servers, "SetMaxProps"),
                max_vehicles_input_field = Field(create, "MaxVehicles", servers, "SetMaxVehicles"),
                password_input_field = Field(create, "Password"),
                weapons_toogle = Ui<Toggle>(create, "PvP")
            };
            // The create fields start at 400 props and 50 vehicles.
            servers.server_create_setup.max_props_input_field.text = "400";
            servers.server_create_setup.max_vehicles_input_field.text = "50";
            var map_row = Go("Maps", create);
            // Map buttons get no listeners here; MapGroup holds them, and they are set 100 apart
            // on x, so Gridsand sits at 300.
            maps.buttons = new[] { "Desert", "Moon", "Space", "Gridsand" }.Select((n, i) => Btn(map_row, n)).ToList();
            for (int i = 0; i < maps.buttons.Count; i++) maps.buttons[i].transform.localPosition = new Vector3(100f * i, 0f, 0f);
            maps.visual_selected = Go("Selected", map_row);
            maps.server_list = servers;
            var modes = Go("Modes", create);
            Btn(modes, "Free", servers, "SetMode", 0);
            Btn(modes, "Private", servers, "SetMode", 1);
            modes.Add<ButtonGroup>(b => b.select_button_color = Color.yellow);
            var players = Go("MaxPlayers", create);
            // The buttons are labelled 2, 4, 8 and 12 but pass their index 0–3, so "8" sends 2.
            foreach (var (count, i) in new[] { 2, 4, 8, 12 }.Select((c, i) => (c, i))) Btn(players, count.ToString(), servers, "SetMaxPlayers", i);
            // Index 1 starts selected, which is the "4" button.
            players.Add<ButtonGroup>(b => { b.selected = 1; b.select_button_color = Color.yellow; });
            Btn(create, "Create", servers, "CreateServer");

            var find = Go("Find", multi);
            Label(find, "FindServer");
            servers.find_server_input_field = Field(find, "FindName");
            Btn(find, "FindButton", servers, "FindGame");
            servers.password_panel = Go("PasswordPanel", multi, false);
            servers.check_password_input_field = Field(servers.password_panel, "CheckPassword");
            Btn(servers.password_panel, "Join", servers, "CheckPassword");

            var save_panel = Go("SavesPanel", multi);
            Label(save_panel, "Saves");
            saves.button = save_button.GetComponent<Button>();
            saves.parent_button = Go("SaveList", save_panel).transform;
            saves.save_name_field = Field(save_panel, "SaveFileName");
            saves.confirm_panel = Go("ConfirmPanel", save_panel, false);

            var shop_panel = menu.shop = Go("ShopPanel", m, false);
            shop.root_character = Go("Characters", shop_panel);
            // Characters 0 and 1 are free; for the others the price is 500 × (i − 1), so 2 costs
            // 500 and 3 costs 1000. Only model 0 starts active.
            shop.characters = Enumerable.Range(0, skins).Select(i => new Shop.CharacterShopSetup
            {
                name = "Character" + i,
                ItemId = "character_" + i,
                character_type = i < 2 ? Shop.CharacterType.Free : Shop.CharacterType.Buy,
                number_skin = i,
                price = i < 2 ? 0 : 500 * (i - 1),
                model = Ui<Animator>(shop.root_character, "Model" + i, i == 0).gameObject
            }).ToArray();
            Btn(shop_panel, "Previous", shop, "PreviousCharacter");
            Btn(shop_panel, "Next", shop, "NextCharacter");
            shop.buy_select_buttons_character = Btn(shop_panel, "BuySelect", shop, "BuyOrSelectCharacter");
            shop.buy_select_text_character = LabelOf(shop.buy_select_buttons_character);
            // The price panel is added after the label, so LabelOf still finds the label.
            shop.price_panel_character = Go("PricePanel", shop.buy_select_buttons_character.gameObject, false);
            shop.price_text_character = Label(shop.price_panel_character, "Price", "");
            shop.packs = Enumerable.Range(0, 2).Select(i =>
            {
                var b = Btn(shop_panel, "Pack" + i, shop, "BuyPack", i);
                var price = Go("PricePanel", b.gameObject);
                // Pack prices are 1000 × (i + 1): 1000 and 2000.
                return new Shop.PacksShopSetup { ItemId = "pack_" + i, number_pack = i, price = 1000 * (i + 1), buy_select_buttons = b, buy_select_text = LabelOf(b), price_panel = price, price_text = Label(price, "Price", "") };
            }).ToArray();
            var hat = Btn(shop_panel, "Hat");
            // The ItemInventory is added to the hat button itself, which calls its Buy on click.
            hat.onClick.AddPersistentListener(hat.gameObject.Add<ItemInventory>(i => { i.ItemId = "item_hat"; i.price = 100; i.button_text = LabelOf(hat); }), "Buy");
            Btn(shop_panel, "Back", menu, "ActiveShop", false);

            // Bind hooks onValueChanged through reflection, since each control type declares its
            // own event.
            settings.graphic_drop_down = Bind(Ui<Dropdown>(settings_panel, "Graphics"), settings, "SetGraphic");
            var sensitivity = Ui<Slider>(settings_panel, "Sensitivity");
            sensitivity.minValue = 0.1f;
            sensitivity.maxValue = 3f;
            settings.sensitivity_slider = Bind(sensitivity, settings, "SetSensitivity");
            var far = Ui<Slider>(settings_panel, "ViewDistance");
            far.minValue = 100f;
            far.maxValue = 2000f;
            settings.far_slider = Bind(far, settings, "SetFar");
            settings.fps_meter_toogle = Bind(Ui<Toggle>(settings_panel, "FpsMeter"), settings, "ActiveFpsMeter");
            settings.shadow_toogle = Bind(Ui<Toggle>(settings_panel, "Shadows"), settings, "ActiveShadow");
            settings.screen_shot_toogle = Bind(Ui<Toggle>(settings_panel, "ScreenShot"), settings, "ActiveSceenShot");
            // Labels every settings control, inactive ones included. It runs before Default and
            // Close exist, so those buttons don't get a second label.
            foreach (var control in settings_panel.GetComponentsInChildren<Selectable>(true)) Label(control.gameObject, control.name);
            Btn(settings_panel, "Default", settings, "DefaultSettings");
            Btn(settings_panel, "Close", settings_panel, "SetActive", false);
            settings.fps_meter = Go("FpsText", m, false);
            settings.fps_meter.AddComponent<Text>();
            // The fps counter updates every 0.5 s.
            settings.fps_meter.Add<FpsDisplay>(f => f.interval = 0.5f);
            var shot = settings.screen_shot_button = Go("ScreenShotButton", m, false);
            shot.AddComponent<Image>();
            shot.AddComponent<Button>().onClick.AddPersistentListener(shot.AddComponent<ScreenShoot>(), "TakeScreenShot");

            var keys = new HashSet<string> { "Play", "Shop", "Settings", "Quit", "Connecting", "CreateServer", "FindServer", "Saves", "Graphics", "Sensitivity", "ViewDistance", "FpsMeter", "Shadows", "ScreenShot", "Default" };
            // Only texts whose object name is in keys are translated, inactive ones included.
            localization.translate_text = m.GetComponentsInChildren<Text>(true).Where(t => keys.Contains(t.name)).ToArray();
        }

        /// <summary>
        /// Vehicle cameras start inactive and tagged MainCamera, with the given camera component
        /// added.
        /// </summary>
        static T VehicleCamera<T>(string name) where T : Component, new()
        {
            var c = Go(name, null, false);
            c.tag = "MainCamera";
            c.AddComponent<Camera>();
            return c.AddComponent<T>();
        }

        /// <summary>
        /// Returns a builder, so every load of a map makes fresh objects.
        /// </summary>
        static Action Map(Vector3 gravity) => () =>
        {
            var scene_camera = Go("Scene Camera", null, true, new Vector3(0f, 10f, -10f));
            scene_camera.tag = "MainCamera";
            scene_camera.AddComponent<Camera>();
            Go("Directional Light").AddComponent<Light>().gameObject.AddComponent<ShadowHelper>();
            // The ground is 400 by 400 and one unit thick, centred at -0.5, so its top lies at y =
            // 0.
            Go("Ground").Add<BoxCollider>(c => { c.size = new Vector3(400f, 1f, 400f); c.center = new Vector3(0f, -0.5f, 0f); });
            Go("MapSetup").Add<MapSetup>(s => s.gravity = gravity);
            // The map's Localization has an empty text list.
            Go("Localization").AddComponent<Localization>().translate_text = new Text[0];
            var weld = Go("WeldObject", null, true, new Vector3(3f, 0.5f, 8f));
            weld.tag = "WeldObject";
            // The WeldObject sits on layer 8, named Object in Register.
            weld.layer = 8;
            weld.AddComponent<Rigidbody>();
            weld.AddComponent<BoxCollider>();

            var g = Go("GameManager");
            g.tag = "GameManager";
            g.AddComponent<PhotonView>();
            g.Add<GameManager>(m =>
            {
                // Players spawn 2 units above the ground.
                m.spawn_point = Go("SpawnPoint", null, true, new Vector3(0f, 2f, 0f)).transform;
                m.scene_camera = scene_camera.transform;
                m.player_gui = gui;
            });
            g.Add<VehicleManager>(v =>
            {
                v.car_camera = VehicleCamera<RCCCarCamera>("CarCamera");
                v.aeroplane_camera = VehicleCamera<CarCamera>("AeroplaneCamera");
                v.free_look_camera = VehicleCamera<FreeLookCamera>("FreeLookCamera");
                v.helicopter_camera = VehicleCamera<FollowTargetCamera>("HelicopterCamera");
                v.space_ship_camera = VehicleCamera<SpaceShipCamera>("SpaceShipCamera");
            });
            g.AddComponent<ChatManager>();
            // Player list entries use the PlayerButton prefab from Lists.
            g.Add<SpisokPidorov>(s => s.player_button = player_button);
            // Saved objects start as an empty list.
            g.Add<SaveAndLoad>(s => s.objects = new List<Transform>());
            g.AddComponent<MoneyAdd>();
        };

        #endregion
    }
}
