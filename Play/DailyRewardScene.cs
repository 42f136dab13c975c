// The daily reward scene, which the main menu's daily reward loads when the player claims it: the
// draw of the reward, which stores it for the next game and goes back to the main menu.
using UnityEngine;

public static partial class Scenes
{
    public const string dailyRewardScene = "DailyReward";

    public static GameObject DailyRewardScene()
    {
        var go = new GameObject("DailyReward");
        go.AddComponent<DailyRewardDraw>();
        return go;
    }
}
