// The main menu scene (LoadingLevel.levelMainMenu): the sea behind it, the cloud status line, the
// daily reward and the buttons that lead on.
using UnityEngine;

public static partial class Scenes
{
    public static GameObject MainMenu()
    {
        var menu = new GameObject("MainMenu");
        var sea = Child(menu, "Sea");
        GameObject sun = Child(sea, "Sun");
        sun.AddComponent<Light>();
        sea.AddComponent<MainMenuSeaSetup>().sunLight = sun;

        Text(menu, "CloudStatusLine");
        GameObject reward = Child(menu, "DailyReward");
        reward.transform.localPosition = new Vector3(0, -2, 0);
        reward.AddComponent<DailyReward>().rewardInfoText = Text(reward, "Info");
        Button(reward, "Button", reward, "OnClickDailyReward");

        SceneButton(menu, "Play", LoadingLevel.levelGame);
        SceneButton(menu, "CloudSave", cloudScene);
        MultiplayerButton(menu);
        return menu;
    }
}
