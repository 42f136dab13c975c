/*
 * Drives the game scene the way a play session does, one test per feature: ships, guns, barrels,
 * the fleet window, the spyglass, AI, boarding, game speed, the tutorial, exit, weather, bases and
 * missions. Each test sets up static game state, either through AtSea or by calling Program.Start,
 * Scenes.Register and Player.Init itself. AtSea loads the game scene with a chosen fleet and
 * returns the ship ShipControl commands. Other spawns opposing ships the way missions do, and
 * Travel reloads the scene for a new Player.area. Every test ends by asserting that the shared
 * errors list is empty, and the joined messages become the failure text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SeaTests : GameTest
{
    // The game as the start runs it, loaded into the game scene with the fleet given (the new
    // game's own when none); frames run until ShipControl has taken command and chosen a battery.
    static Ship AtSea(params int[] fleet)
    {
        // The fleet must be replaced after Player.Init and before the scene loads, because the
        // scene spawns whatever Player.manifest holds when it starts.
        Program.Start();
        Scenes.Register();
        Player.Init();
        // With no types given the new game's fleet is kept. Otherwise every owned ship is removed
        // and each type is added in order, placed in the player's current area so the scene spawns
        // it. For example, AtSea(601, 601) gives two ships of type 601.
        if (fleet.Length > 0)
        {
            foreach (Manifest old in Player.manifest)
                Player.RemoveShip(old);
            foreach (int type in fleet)
                Player.AddShip(type).area = Player.area;
        }
        SceneManager.LoadScene(LoadingLevel.levelGame);
        // Thirty frames is the wait the tests rely on for ShipControl to take command before
        // GetShip is read.
        Engine.Run(30);
        return ShipControl.GetShip();
    }

    // A ship of another party, as the missions spawn them.
    static Ship Other(int type, Vector3 pos, float heading, eParty party, eAI ai)
    {
        // The ship is built from a fresh Manifest of type eManifest.ship and spawned at the given
        // position and heading. Party and AI are set only after spawning, because both act on
        // m.ship, which exists only once SpawnShip has run.
        Manifest m = new Manifest();
        m.Init(eManifest.ship, type);
        m.SpawnShip(pos, heading);
        m.ship.SetParty(party);
        m.ship.gameObject.SendMessage("SetBehaviour", ai);
        return m.ship;
    }

    static void Click(GameObject button)
    {
        // One frame runs after the press so the button's handler has taken effect before the next
        // assert reads state.
        ClickOn(button);
        Engine.Frame();
    }

    [Fact]
    public void Scene_start_spawns_the_fleet_and_ShipControl_takes_command()
    {
        // The new game's own fleet: the controlled ship must be the first owned manifest, and
        // ShipControl's list must match the ships spawned in this area. The default start also
        // sets the sunrise colour setup.
        Ship ship = AtSea();
        Assert.NotNull(ship);
        Assert.Equal(eParty.player, ship.party);
        Assert.Same(Player.manifest[0], ship.manifest);
        Assert.Equal(Player.GetSpawnedShipsInThisArea(), ShipControl.GetShips());
        Assert.Equal(eColorSetupMaterial.sunrise_on_the_horizon, Weather.colorSetupMaterial);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Sails_and_wheel_move_and_turn_the_ship_and_the_dead_angle_stops_it()
    {
        Ship ship = AtSea(601);
        ShipControl sc = ShipControl.Instance();
        // With the wind from ahead of the start heading, the first sail button sets the front
        // sails and the second sets full sail. After 300 frames the ship must exceed 3 knots and
        // have moved more than 3 units along z. The long message lists the values that drive speed
        // if the assert fails.
        Weather.SetWindDirection(Vector3.forward);
        Click(sc.sailOnButton);
        Assert.Equal(eSailState.front, ship.sailState);
        Click(sc.sailOnBackButton);
        Assert.Equal(eSailState.full, ship.sailState);
        Vector3 start = ship.transform.position;
        Engine.Run(300);
        Assert.True(ship.GetSpeedKN() > 3, "speed " + ship.GetSpeedKN() + " crew " + ship.manifest.GetCrew() + " area " + ship.GetSailArea() + " " + ship.sailState + " ts " + Time.timeScale + " t " + Time.time + " wind " + Weather.windDir + " fwd " + ship.transform.forward);
        Assert.True(ship.transform.position.z > start.z + 3);

        // Holding A for 100 frames must turn the wheel (stern below zero) and leave the heading
        // between 180 and 350 degrees.
        Input.SetKey(KeyCode.A, true);
        Engine.Run(100);
        Input.SetKey(KeyCode.A, false);
        Assert.True(ship.stern < 0);
        float heading = ship.transform.eulerAngles.y;
        Assert.True(heading > 180 && heading < 350, "heading " + heading);

        // Wind is set straight against the bow, the dead angle, and after 600 frames speed must
        // fall below 0.01. Both sail-off buttons are needed to reach eSailState.none.
        Weather.SetWindDirection(-ship.transform.forward);
        Engine.Run(600);
        Assert.True(ship.GetSpeed() < 0.01f, "speed " + ship.GetSpeed());
        Click(sc.sailOffButton);
        Click(sc.sailOffBackButton);
        Assert.Equal(eSailState.none, ship.sailState);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Guns_fire_at_an_enemy_reload_autofire_and_the_hit_ship_sinks()
    {
        Ship ship = AtSea(601);
        ShipControl sc = ShipControl.Instance();
        // The enemy sits 60 units off the starboard side and stays put. Autofire is off so only
        // FireAuto fires, and ChangeShipMode(-1) must enter gun mode before SetBattery(0, true)
        // can pick a side.
        Ship enemy = Other(601, ship.transform.position + ship.transform.right * 60, 0, eParty.pirate1, eAI.stay);
        MUI_data.Set((int)eCheck.autofire, false);
        sc.ChangeShipMode(-1);
        Assert.Equal(eShipMode.guns, ship.mode);
        Assert.True(sc.SetBattery(0, true));
        CannonBattery right = ship.GetActiveBattery(batteryDirection.right);
        // Switching ammo to 1 and back to 0 leaves the right battery not ready, and it needs the
        // 500-frame wait before it can fire.
        sc.SetAmmo(1);
        Assert.Equal(eCargo.chainball, right.ammoType);
        sc.SetAmmo(0);
        Assert.False(right.Ready());
        Engine.Run(500);
        // GetCargoCount(0) counts ammo type 0, so a drop after FireAuto proves a shot left. Hull
        // plus hull left is compared after 200 frames, which gives the shot time to land.
        int balls = ship.GetCargoCount(0);
        int hull = enemy.manifest.GetHull() + enemy.manifest.GetHullLeft();
        sc.FireAuto();
        Assert.False(right.Ready());
        Assert.True(ship.GetCargoCount(0) < balls);
        Engine.Run(200);
        Assert.True(enemy.manifest.GetHull() + enemy.manifest.GetHullLeft() < hull, "hull");

        // With autofire on, the loop waits up to 2000 frames for the reload, then three more
        // frames, and expects the battery to have fired without a call.
        balls = ship.GetCargoCount(0);
        MUI_data.Set((int)eCheck.autofire, true);
        for (int i = 0; i < 2000 && !right.Ready(); i++)
            Engine.Frame();
        Engine.Run(3);
        Assert.True(ship.GetCargoCount(0) < balls, "autofire");

        // A 100000 hull hit kills outright. After 600 frames the object is destroyed, and Unity's
        // overloaded bool makes Assert.False(enemy) pass.
        enemy.HitHull(100000, eParty.player);
        Assert.False(enemy.IsAlive());
        Engine.Run(600);
        Assert.False(enemy);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Barrels_oil_and_rum_need_their_skills_and_share_the_throw_cooldown()
    {
        Ship ship = AtSea(601);
        ShipControl sc = ShipControl.Instance();
        // The extraText labels sit on their buttons, so a label's parent is the clickable button.
        // Index 0 is barrels, 1 is oil and 5 is rum here.
        GameObject barrelButton = sc.extraText[0].transform.parent.gameObject;
        GameObject oilButton = sc.extraText[1].transform.parent.gameObject;
        ship.AddAmmo((int)eCargo.barrelTrap, 3);
        ship.AddAmmo((int)eCargo.oil, 2);
        ship.AddAmmo((int)eCargo.rum, 1);
        // Without the skills the barrel and oil counters stay hidden, while rum shows as soon as
        // it is in the hold. Adding barrel1 and burningOil and calling UpdateUI shows the count
        // "3" and the throw-direction button.
        Assert.False(sc.extraText[0].gameObject.activeSelf);
        Assert.False(sc.extraText[1].gameObject.activeSelf);
        Assert.True(sc.extraText[5].gameObject.activeSelf);
        Player.upgrade.Add((int)eSkill.barrel1);
        Player.upgrade.Add((int)eSkill.burningOil);
        ShipControl.UpdateUI();
        Assert.Equal("3", sc.extraText[0].text);
        Assert.True(sc.throwBarrelDirButton.activeSelf);

        // Three throws inside one cooldown: only the first barrel leaves (3 to 2, one barrel in
        // ShipsManager.barrels). The second barrel and the oil are refused (oil stays at 2). After
        // 50 frames the oil goes (2 to 1).
        Engine.Run(60);
        Click(barrelButton);
        Click(barrelButton);
        Click(oilButton);
        Assert.Equal(2, ship.GetCargoCount((int)eCargo.barrelTrap));
        Assert.Equal(2, ship.GetCargoCount((int)eCargo.oil));
        Assert.Single(ShipsManager.barrels);
        Engine.Run(50);
        Click(oilButton);
        Assert.Equal(1, ship.GetCargoCount((int)eCargo.oil));
        FireOnWater fire = Object.FindObjectsOfType<FireOnWater>()[0];
        // The enemy is spawned 150 units behind the fire and then moved onto it. Within 150 frames
        // the burning oil must have cut its sail.
        Ship enemy = Other(601, fire.transform.position + new Vector3(0, 0, -150), 0, eParty.pirate1, eAI.stay);
        enemy.transform.position = fire.transform.position;
        int sail = enemy.manifest.GetSail();
        Engine.Run(150);
        Assert.True(enemy.manifest.GetSail() < sail);

        // Using the single rum empties it. UsesRum reports the effect and the rum counter hides at
        // zero.
        Click(sc.extraText[5].transform.parent.gameObject);
        Assert.True(ship.UsesRum());
        Assert.Equal(0, ship.GetCargoCount((int)eCargo.rum));
        Assert.False(sc.extraText[5].gameObject.activeSelf);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void The_fleet_switches_ships_and_the_fleet_window_gives_orders_and_ammo()
    {
        // Two ships of type 601: NextShip hands control from the first ship to the second.
        Ship first = AtSea(601, 601);
        ShipControl sc = ShipControl.Instance();
        Ship second = ShipControl.GetShips()[1];
        Click(sc.sailsRootObject.transform.Find("NextShip").gameObject);
        Assert.Same(second, ShipControl.GetShip());

        // The fleet window opens by its key.
        Input.SetKey(KeyCode.L, true);
        Engine.Frame();
        Input.SetKey(KeyCode.L, false);
        GameObject window = GameObject.Find("Windows").transform.Find("Ship_UI_AI").gameObject;
        Assert.True(window.activeSelf);
        Ship_UI_AI_ShipLine[] lines = window.GetComponentsInChildren<Ship_UI_AI_ShipLine>();
        Assert.Equal(2, lines.Length);
        Ship_UI_AI_ShipLine line = lines[0];
        Assert.Equal(first.manifest.myName, line.text[0].text);
        // Attack must set both the live ShipAI and the manifest's aiType, and it swaps the line's
        // buttons (button 2 shown, button 0 hidden). Ammo2 sets crewball on the left battery.
        // Center gives control back to the first ship.
        Click(line.transform.Find("Attack").gameObject);
        Assert.Equal(eAI.attack, first.GetComponent<ShipAI>().type);
        Assert.Equal(eAI.attack, first.manifest.aiType);
        Assert.True(line.button[2].activeSelf);
        Assert.False(line.button[0].activeSelf);
        Click(line.transform.Find("Ammo2").gameObject);
        Assert.Equal(eCargo.crewball, first.GetBattery(batteryDirection.left).ammoType);
        Click(line.transform.Find("Stay").gameObject);
        Assert.Equal(eAI.stay, first.manifest.aiType);
        Click(line.transform.Find("Center").gameObject);
        Assert.Same(first, ShipControl.GetShip());
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void The_spyglass_zooms_on_a_ship_and_shows_its_information()
    {
        Ship ship = AtSea(601);
        ShipControl sc = ShipControl.Instance();
        // The target is 200 units dead ahead. zoomOnOffScreen[0] turns the spyglass on and shows
        // [1], which turns it off, and the view must point along the bow (dot product above 0.99).
        Ship enemy = Other(601, ship.transform.position + ship.transform.forward * 200, 0, eParty.pirate1, eAI.stay);
        Click(sc.zoomOnOffScreen[0]);
        Assert.True(CameraMovement.Spyglass());
        Assert.True(sc.zoomOnOffScreen[1].activeSelf);
        Assert.True(Vector3.Dot(CameraMovement.GetSpyglassDir(), ship.transform.forward) > 0.99f);
        // After 80 frames the lens text names the target and contains "Distance 2".
        Engine.Run(80);
        Assert.Contains(enemy.manifest.myName, sc.infoLuneta.text);
        Assert.Contains("Distance 2", sc.infoLuneta.text);
        Click(sc.zoomOnOffScreen[1]);
        Assert.False(CameraMovement.Spyglass());
        Assert.True(sc.zoomOnOffScreen[0].activeSelf);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void AI_ships_attack_and_fire_at_the_player_and_own_ships_follow()
    {
        Ship ship = AtSea(601, 601);
        Ship follower = ShipControl.GetShips()[1];
        Weather.SetWindDirection(Vector3.forward);
        // The follower starts 400 units astern on follow, and an attacking enemy starts 90 units
        // abeam. After 1000 frames the player's hull must be lower, the enemy in gun mode, and the
        // follower closer than 390 units.
        follower.gameObject.SendMessage("SetBehaviour", eAI.follow);
        follower.transform.position = ship.transform.position + new Vector3(0, 0, -400);
        Ship enemy = Other(601, ship.transform.position + new Vector3(90, 0, 0), 0, eParty.pirate1, eAI.attack);
        float hull = ship.HullCondition(true) + ship.HullCondition(false);
        Engine.Run(1000);
        Assert.True(ship.HullCondition(true) + ship.HullCondition(false) < hull);
        Assert.Equal(eShipMode.guns, enemy.mode);
        Assert.True((follower.transform.position - ship.transform.position).magnitude < 390);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Boarding_is_offered_alongside_and_ends_with_the_enemy_striking_its_flag()
    {
        Ship ship = AtSea(601);
        // Boarding needs the hooks skill. The enemy starts 15 units off starboard with four more
        // crew than the minimum for type 601, and 250 frames let the fight button appear.
        Player.upgrade.Add((int)eSkill.hooks);
        Player.task = 21;
        Ship_UI_Fight fight = Object.FindObjectsOfType<Ship_UI_Fight>()[0];
        Ship enemy = Other(601, ship.transform.position + ship.transform.right * 15, 0, eParty.pirate1, eAI.stay);
        enemy.manifest.SetCrew(ShipData.GetMinCrew(601) + 4);
        Engine.Run(250);
        Assert.True(fight.fightButton.activeSelf);
        Click(fight.fightButton);
        Assert.True(fight.fightScreen.activeSelf);
        Assert.False(IngameUI.IsVisible());
        // Up to 500 frames, pressing the first fire button whenever it shows, until the enemy
        // strikes its flag. The fight screen hides IngameUI while open, and both are restored
        // within 100 frames after.
        for (int i = 0; i < 500 && enemy.party != eParty.whiteFlag; i++)
        {
            if (fight.fireButton[0].activeSelf)
                ClickOn(fight.fireButton[0]);
            Engine.Frame();
        }
        Assert.Equal(eParty.whiteFlag, enemy.party);
        Engine.Run(100);
        Assert.False(fight.fightScreen.activeSelf);
        Assert.True(IngameUI.IsVisible());
        // The won boarding counts for the tutorial's task 21, met back under way to port.
        Player.area = 101;
        Engine.Run(300);
        Assert.Equal(24, Player.task);
        Player.area = 200;

        // A ghost ship (no crew) at x = 16: 16 % 5 = 1, gold.
        int gold = Player.GetGold();
        // The player ship is moved to x 0 level with the ghost, 16 units away. With crew forced to
        // zero, one fight click pays 200 gold and the ghost strikes its flag at once.
        Ship ghost = Other(601, new Vector3(16, 0, ship.transform.position.z + 40), 0, eParty.pirate2, eAI.stay);
        ship.transform.position = new Vector3(0, 0, ghost.transform.position.z);
        ghost.manifest.crew = (EncodedInt)0;
        Engine.Run(40);
        Click(fight.fightButton);
        Assert.Equal(gold + 200, Player.GetGold());
        Assert.Equal(eParty.whiteFlag, ghost.party);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Game_speed_steps_x1_x3_and_pause_is_refused_during_a_fade()
    {
        AtSea();
        // After 200 frames, the first click on the speed button gives a time scale of 3 with the
        // x2 material, and the second returns to 1.
        TimeManager time = Object.FindObjectsOfType<TimeManager>()[0];
        Engine.Run(200);
        Click(time.transform.Find("Click").gameObject);
        Assert.Equal(3f, Time.timeScale);
        Assert.Same(time.x2, time.GetComponent<Renderer>().sharedMaterial);
        Click(time.transform.Find("Click").gameObject);
        Assert.Equal(1f, Time.timeScale);
        GameObject pause = time.pauseButton.transform.Find("Click").gameObject;
        // A fade started by MUI_Fade.In(1) makes the pause button do nothing. After 80 frames
        // pause works, setting the scale to 0, and a second press restores 1.
        MUI_Fade.In(1);
        Click(pause);
        Assert.Equal(1f, Time.timeScale);
        Engine.Run(80);
        Click(pause);
        Assert.Equal(0f, Time.timeScale);
        Click(pause);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    static void Travel(int area)
    {
        // The area is set before the load because the scene builds from Player.area. The 250
        // frames give the scene time to settle before asserts.
        Player.area = area;
        SceneManager.LoadScene(LoadingLevel.levelGame);
        Engine.Run(250);
    }

    [Fact]
    public void The_tutorial_advances_on_its_conditions_and_opens_its_window()
    {
        AtSea();
        GameObject taskWindow = GameObject.Find("Windows").transform.Find("TaskWindow").gameObject;
        // A fresh game starts on task 1 and reaches task 2 within 200 frames, which shows the task
        // window with its renderer enabled.
        Assert.Equal(1, Player.task);
        Engine.Run(200);
        Assert.Equal(2, Player.task);
        Assert.True(taskWindow.activeSelf);
        Assert.True(taskWindow.GetComponentInChildren<Renderer>().enabled);

        // Reaching town 101 gives task 3, and emptying the hold gives task 4. At that point the
        // fleet is one ship of type 304 carrying the translated first-ship name.
        Travel(101);
        Assert.Equal(3, Player.task);
        ShipControl.GetShip().manifest.hold.Clear();
        Engine.Run(50);
        Assert.Equal(4, Player.task);
        Assert.Equal(304, ShipControl.GetShip().manifest.typeID);
        Assert.Equal(Trl.Get("tFirstShipName"), ShipControl.GetShip().manifest.myName);
        Assert.Single(Player.manifest);

        // A town reached on task 16 solves the towns task: an intercept mission is given.
        Player.task = 16;
        Travel(101);
        Assert.Equal(17, Player.task);
        Assert.True(Player.GetMissionsNum() > 0);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Exit_warns_at_sea_saves_and_loads_the_main_menu_and_leaves_port_at_once()
    {
        AtSea();
        ShipControl sc = ShipControl.Instance();
        // Exit at sea first shows a warning. Its text wraps with newlines, so they are replaced by
        // spaces before comparing with tExitWarning.
        Player.AddGold(77);
        Click(GameObject.Find("IngameUI/Exit"));
        Assert.True(sc.exitWarning.activeSelf);
        Assert.Equal(Trl.Get("tExitWarning"), sc.exitWarningText.text.Replace("\n", " "));
        // No stays at sea; Yes leaves.
        Click(sc.exitWarning.transform.Find("No").gameObject);
        Assert.False(sc.exitWarning.activeSelf);
        Click(GameObject.Find("IngameUI/Exit"));
        Assert.Null(GameObject.Find("MainMenu"));
        // Yes saves and loads the main menu within three frames and clears Player.initialized. The
        // next Init reads the 77 added gold back, which proves the save was written.
        Click(sc.exitWarning.transform.Find("Yes").gameObject);
        Engine.Run(3);
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.False(Player.initialized);
        Player.Init();
        Assert.Equal(77, Player.GetGold());

        // In port (area 101) Exit skips the warning and goes straight to the main menu.
        Travel(101);
        Click(GameObject.Find("IngameUI/Exit"));
        Assert.False(ShipControl.Instance().exitWarning.activeSelf);
        Engine.Run(3);
        Assert.NotNull(GameObject.Find("MainMenu"));

        Player.Init();
        Travel(200);
        // ClearSavegame is sent by message to ShipControl, and afterwards the player's gold reads
        // 0.
        ShipControl.Instance().gameObject.SendMessage("ClearSavegame");
        Assert.Equal(0, Player.GetGold());
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Night_ambience_weather_instruments_and_the_ship_rig()
    {
        Program.Start();
        Scenes.Register();
        Player.Init();
        // Hour 0 must pick the cloudy midnight setup, mark the weather dark, light the ship's
        // lantern and leave no SkyDome. The sun must face Weather.sunDir.
        Player.hour = 0;
        SceneManager.LoadScene(LoadingLevel.levelGame);
        Engine.Run(30);
        Ship ship = ShipControl.GetShip();
        Assert.Equal(eColorSetupMaterial.cloudy_midnight, Weather.colorSetupMaterial);
        Assert.True(Weather.dark);
        Assert.True(ship.GetComponentInChildren<Latern>().GetComponent<Light>().enabled);
        Assert.Null(GameObject.Find("Sky/SkyDome"));
        Assert.Equal(Weather.sunDir, GameObject.Find("Sky/Sun").transform.forward);
        // The ship is turned 30 degrees and two frames update the instruments. The compass must
        // read 30, and the wind arrow must read -windAngle + 30 + 180 wrapped to 0–360, each to
        // one decimal place. For example, windAngle 90 gives 120.
        ship.transform.Rotate(0, 30, 0);
        Engine.Run(2);
        Assert.Equal(30, GameObject.Find("IngameUI/Compass").transform.eulerAngles.z, 1);
        Assert.Equal(Mathf.Repeat(-Weather.windAngle + 30 + 180, 360), GameObject.Find("IngameUI/WindArrow").transform.localEulerAngles.z, 1);
        Assert.Equal(1f, MUI_Input.camera2ResolutionMul);

        // The rig: ropes built, the stay sail (an upgrade this ship lacks) gone, the fore sail
        // painted with the empty symbol.
        Assert.NotNull(ship.transform.Find("Model/Rig/Ropes"));
        Assert.Null(ship.transform.Find("Model/Rig/StaySail"));
        Renderer fore = ship.GetAllPaintSailElements().Find(e => e.rig.name == "x" || e.rig.name == "ForeSail").rig.GetComponent<Renderer>();
        Assert.Same(SailSymbolsData.Instance().materialEmptySymbolTexture, fore.material.GetTexture("_SymbolTex"));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void An_own_base_shows_its_fort_by_level_and_the_open_world_its_area()
    {
        Program.Start();
        Scenes.Register();
        Player.Init();
        // A level-2 fort owned in area 0 shows fort[1] and hides fort[0]. No lighthouse is shown,
        // and the camera's town is the island's TownCenter.
        Player.maxBaseArea = 0;
        Manifest fort = new Manifest();
        fort.Init(eManifest.building, (int)eBuilding.Fort);
        fort.area = 0;
        fort.b_level = 2;
        Player.AddManifest(fort);
        Travel(0);
        GameObject island = GameObject.Find("Island");
        Assert.NotNull(island);
        BaseFort forts = island.GetComponentInChildren<BaseFort>();
        Assert.False(forts.fort[0].activeSelf);
        Assert.True(forts.fort[1].activeSelf);
        Assert.All(island.GetComponentInChildren<BaseLighthouse>().lighthouse, l => Assert.False(l.activeSelf));
        Assert.Same(island.transform.Find("TownCenter"), CameraMovement.town);

        // In the open world no Island object exists, and the lighthouse shown is picked by area %
        // 3. For area 201 that is index 0, so index 1 stays off.
        Player.openWorld = true;
        Travel(201);
        Assert.Null(GameObject.Find("Island"));
        Assert.True(OpenWorld.Active());
        Lighthouse_OpenWorld lights = OpenWorld.instance.GetComponent<Lighthouse_OpenWorld>();
        Assert.True(lights.lighthouse[201 % 3].activeSelf);
        Assert.False(lights.lighthouse[1].activeSelf);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Ambience_storms_only_on_the_rule_days_and_a_forced_setup_is_used_once()
    {
        Program.Start();
        Scenes.Register();
        Player.Init();
        // With the ShipChadle check set, day 24 at noon in area 200 storms with dark_storm, while
        // day 25 in area 201 has no storm and rainy_midday.
        MUI_data.Set((int)eCheck.ShipChadle, true);
        Player.day = 24;
        Player.hour = 12;
        Travel(200);
        Assert.True(Weather.storm);
        Assert.Equal(eColorSetupMaterial.dark_storm, Weather.colorSetupMaterial);
        Player.day = 25;
        Travel(201);
        Assert.False(Weather.storm);
        Assert.Equal(eColorSetupMaterial.rainy_midday, Weather.colorSetupMaterial);

        // The forced setup applies to the next load only: red_sunset once, then rainy_midday
        // again. Setting the force to eColorSetupMaterial.num gives no forced setup, and the
        // result stays rainy_midday.
        SceneBuilder.forceNextLoadColorSetup = eColorSetupMaterial.red_sunset;
        Travel(200);
        Assert.Equal(eColorSetupMaterial.red_sunset, Weather.colorSetupMaterial);
        Travel(201);
        Assert.Equal(eColorSetupMaterial.rainy_midday, Weather.colorSetupMaterial);
        SceneBuilder.forceNextLoadColorSetup = eColorSetupMaterial.num;
        Travel(200);
        Assert.Equal(eColorSetupMaterial.rainy_midday, Weather.colorSetupMaterial);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void A_generated_mission_ends_with_one_victory_when_its_enemies_are_gone()
    {
        AtSea(601);
        Travel(101);
        // A fight mission generated in town 101 spawns ships of its party in its area. No message
        // shows during the first 100 frames.
        Mission mission = Player.GenerateMission(eMission.fight);
        int gold = Player.GetGold();
        Travel(mission.area);
        Ship[] enemies = ShipsManager.GetAllShipsOfParty(mission.party);
        Assert.NotEmpty(enemies);
        Mission_UI ui = Mission_UI.Instance();
        Engine.Run(100);
        Assert.False(ui.messageBox.activeSelf);
        // Sinking every mission ship shows the victory message within 600 frames, pays the reward
        // and clears the mission list. Gold is unchanged 100 frames after OK, so the reward is
        // paid once.
        foreach (Ship enemy in enemies)
            enemy.HitHull(100000, eParty.player);
        Engine.Run(600);
        Assert.True(ui.messageBox.activeSelf);
        Assert.Equal(Trl.Get("tMissionVictory"), ui.messageText.text);
        Assert.Equal(gold + mission.reward, Player.GetGold());
        Assert.Equal(0, Player.GetMissionsNum());
        Click(ui.buttonOK);
        Engine.Run(100);
        Assert.False(ui.messageBox.activeSelf);
        Assert.Equal(gold + mission.reward, Player.GetGold());
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Battery_choice_falls_back_to_a_side_and_ghost_ships_give_their_outcome_by_place()
    {
        Ship ship = AtSea(601);
        ShipControl sc = ShipControl.Instance();
        // With no target in gun mode, SetBattery(0, true) is refused, and SetAmmo(2) puts ball
        // shot on the right battery. In gun mode, SetBattery(2, false) is refused but
        // SetBattery(2, true) falls back to a side, and GetBatteryDir returns 0.
        Assert.False(sc.SetBattery(0, true));
        sc.SetAmmo(2);
        Assert.Equal(eCargo.ball, ship.GetBattery(batteryDirection.right).ammoType);
        sc.ChangeShipMode(-1);
        Assert.False(sc.SetBattery(2, false));
        Assert.True(sc.SetBattery(2, true));
        Assert.Equal(0, ShipControl.GetBatteryDir());

        // |x| % 5: 0 empty (white flag, hold cleared), 2 disease (the ghost burns, five of our
        // crew die), 3 pirates (its crew comes back and the fight starts).
        Player.upgrade.Add((int)eSkill.hooks);
        Ship_UI_Fight fight = Object.FindObjectsOfType<Ship_UI_Fight>()[0];
        int crew = ship.manifest.GetCrew();
        // Each ghost is placed at x 20, 17 and 13 and z 500, 1000 and 1500, with the player moved
        // to x 0 beside it. Traced through the rule above, 20 % 5 = 0 gives empty, 17 % 5 = 2
        // gives disease and 13 % 5 = 3 gives pirates.
        float[] places = { 20, 17, 13 };
        Ship[] ghosts = new Ship[3];
        for (int i = 0; i < 3; i++)
        {
            ship.transform.position = new Vector3(0, 0, 500 * (i + 1));
            ghosts[i] = Other(601, new Vector3(places[i], 0, 500 * (i + 1)), 0, eParty.pirate2, eAI.stay);
            ghosts[i].manifest.crew = (EncodedInt)0;
            // 260 frames bring the ghost into reach. After the fight click, OnMessageBoxAnswer(1)
            // answers the message box the outcome raises.
            Engine.Run(260);
            Click(fight.fightButton);
            Mission_UI.Instance().OnMessageBoxAnswer(1);
        }
        // The first ghost strikes with an empty hold. The second has burned and cost five crew.
        // The third has crew again and the fight screen is open.
        Assert.Equal(eParty.whiteFlag, ghosts[0].party);
        Assert.Equal(0, ghosts[0].manifest.hold.GetTotalWeight());
        Assert.False(ghosts[1].IsAlive());
        Assert.Equal(crew - 5, ship.manifest.GetCrew());
        Assert.True(ghosts[2].manifest.GetCrew() > 0);
        Assert.True(fight.fightScreen.activeSelf);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
