using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SeaTests : GameTest
{
    // The game as the start runs it, loaded into the game scene; frames run until ShipControl
    // has taken command of the fleet.
    static Ship AtSea()
    {
        Program.Start();
        Scenes.Register();
        SceneManager.LoadScene(LoadingLevel.levelGame);
        for (int i = 0; i < 200 && !(ShipControl.GetShip() && ShipControl.GetBatteryDir() >= 0 && Time.frameCount > 20); i++)
            Engine.Frame();
        return ShipControl.GetShip();
    }

    [Fact]
    public void Scene_start_spawns_the_fleet_and_ShipControl_takes_command()
    {
        Ship ship = AtSea();
        Assert.NotNull(ship);
        Assert.Equal(eParty.player, ship.party);
        Assert.Same(Player.manifest[0], ship.manifest);
        Assert.Equal(Player.GetSpawnedShipsInThisArea(), ShipControl.GetShips());
        Assert.Empty(errors);
    }
}
