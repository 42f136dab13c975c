using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SeaTests : GameTest
{
    // The game as the start runs it, loaded into the game scene with the fleet given (the new
    // game's own when none); frames run until ShipControl has taken command and chosen a battery.
    static Ship AtSea(params int[] fleet)
    {
        Program.Start();
        Scenes.Register();
        Player.Init();
        if (fleet.Length > 0)
        {
            foreach (Manifest old in Player.manifest)
                Player.RemoveShip(old);
            foreach (int type in fleet)
                Player.AddShip(type).area = Player.area;
        }
        SceneManager.LoadScene(LoadingLevel.levelGame);
        Engine.Run(30);
        return ShipControl.GetShip();
    }

    // A ship of another party, as the missions spawn them.
    static Ship Other(int type, Vector3 pos, float heading, eParty party, eAI ai)
    {
        Manifest m = new Manifest();
        m.Init(eManifest.ship, type);
        m.SpawnShip(pos, heading);
        m.ship.SetParty(party);
        m.ship.gameObject.SendMessage("SetBehaviour", ai);
        return m.ship;
    }

    static void Click(GameObject button)
    {
        button.SendMessage("Click");
        Engine.Frame();
    }

    [Fact]
    public void Scene_start_spawns_the_fleet_and_ShipControl_takes_command()
    {
        Ship ship = AtSea();
        Assert.NotNull(ship);
        Assert.Equal(eParty.player, ship.party);
        Assert.Same(Player.manifest[0], ship.manifest);
        Assert.Equal(Player.GetSpawnedShipsInThisArea(), ShipControl.GetShips());
        Assert.Equal(eColorSetupMaterial.sunrise_on_the_horizon, Weather.colorSetupMaterial);
        Assert.Empty(errors);
    }

    [Fact]
    public void Sails_and_wheel_move_and_turn_the_ship_and_the_dead_angle_stops_it()
    {
        Ship ship = AtSea(601);
        ShipControl sc = ShipControl.Instance();
        Weather.SetWindDirection(Vector3.forward);
        Click(sc.sailOnButton);
        Assert.Equal(eSailState.front, ship.sailState);
        Click(sc.sailOnBackButton);
        Assert.Equal(eSailState.full, ship.sailState);
        Vector3 start = ship.transform.position;
        Engine.Run(300);
        Assert.True(ship.GetSpeedKN() > 3, "speed " + ship.GetSpeedKN() + " crew " + ship.manifest.GetCrew() + " area " + ship.GetSailArea() + " " + ship.sailState + " ts " + Time.timeScale + " t " + Time.time + " wind " + Weather.windDir + " fwd " + ship.transform.forward);
        Assert.True(ship.transform.position.z > start.z + 3);

        Input.SetKey(KeyCode.A, true);
        Engine.Run(100);
        Input.SetKey(KeyCode.A, false);
        Assert.True(ship.stern < 0);
        float heading = ship.transform.eulerAngles.y;
        Assert.True(heading > 180 && heading < 350, "heading " + heading);

        Weather.SetWindDirection(-ship.transform.forward);
        Engine.Run(600);
        Assert.True(ship.GetSpeed() < 0.01f, "speed " + ship.GetSpeed());
        Click(sc.sailOffButton);
        Click(sc.sailOffBackButton);
        Assert.Equal(eSailState.none, ship.sailState);
        Assert.Empty(errors);
    }

    [Fact]
    public void Guns_fire_at_an_enemy_reload_autofire_and_the_hit_ship_sinks()
    {
        Ship ship = AtSea(601);
        ShipControl sc = ShipControl.Instance();
        Ship enemy = Other(601, ship.transform.position + ship.transform.right * 60, 0, eParty.pirate1, eAI.stay);
        MUI_data.Set((int)eCheck.autofire, false);
        sc.ChangeShipMode(-1);
        Assert.Equal(eShipMode.guns, ship.mode);
        Assert.True(sc.SetBattery(0, true));
        CannonBattery right = ship.GetActiveBattery(batteryDirection.right);
        sc.SetAmmo(1);
        Assert.Equal(eCargo.chainball, right.ammoType);
        sc.SetAmmo(0);
        Assert.False(right.Ready());
        Engine.Run(500);
        int balls = ship.GetCargoCount(0);
        int hull = enemy.manifest.GetHull() + enemy.manifest.GetHullLeft();
        sc.FireAuto();
        Assert.False(right.Ready());
        Assert.True(ship.GetCargoCount(0) < balls);
        Engine.Run(200);
        Assert.True(enemy.manifest.GetHull() + enemy.manifest.GetHullLeft() < hull, "hull");

        balls = ship.GetCargoCount(0);
        MUI_data.Set((int)eCheck.autofire, true);
        for (int i = 0; i < 2000 && !right.Ready(); i++)
            Engine.Frame();
        Engine.Run(3);
        Assert.True(ship.GetCargoCount(0) < balls, "autofire");

        enemy.HitHull(100000, eParty.player);
        Assert.False(enemy.IsAlive());
        Engine.Run(600);
        Assert.False(enemy);
        Assert.Empty(errors);
    }
}
