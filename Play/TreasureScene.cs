// The treasure island scene (LoadingLevel.levelTreasureIsland), loaded when the map sails to a
// treasure island: the island (TreasureIsland) with its rocks, the sailor who walks it (IslandSailor
// with the animated character and the path arrow), the compass, the buttons that turn, walk, dig and
// start over, the side quests' manager (whose treasure quest the dig solves or fails) and the quest
// window that shows the treasure map and the quest's dialogs.
using UnityEngine;

public static partial class Scenes
{
    public static GameObject TreasureIslandScene()
    {
        var scene = new GameObject("TreasureIsland");
        GameObject ui = Child(scene, "UI");
        Window_Quest window = QuestWindow(ui);
        scene.AddComponent<TreasureIsland>().windowQuest = window;
        for (int i = 0; i < 4; i++)
        {
            GameObject rock = Child(scene, "Rock" + i);
            rock.transform.position = new Vector3(-20 + i * 30, 0, 70);
            rock.AddComponent<RandomIsland>();
        }

        GameObject sailor = Child(scene, "Sailor");
        GameObject character = Child(sailor, "Character");
        character.AddComponent<Animation>();
        character.AddComponent<AnimatedSailor>();
        IslandSailor walker = sailor.AddComponent<IslandSailor>();
        walker.character = character;
        walker.arrowPrefab = Child(sailor, "Arrow");
        Child(ui, "Compass").AddComponent<Compass_Island>().target = sailor.transform;

        string[] names = { "North", "East", "South", "West" };
        Vector3[] dirs = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
        for (int i = 0; i < 4; i++)
        {
            GameObject b = Box(Child(ui, names[i]));
            // The buttons in a row at the bottom, below the quest window.
            if (i == 0)
                b.transform.localPosition = new Vector3(-7.8f, -4.4f, 0);
            var call = b.AddComponent<MUI_click_CallFunction_V3>();
            call.objectToCall = sailor;
            call.functionToCall = "UpdateDir";
            call.param = dirs[i];
        }
        GameObject go = Box(Child(ui, "Go"));
        var move = go.AddComponent<MUI_click_CallFunction_V3>();
        move.objectToCall = sailor;
        move.functionToCall = "Move";
        Button(ui, "Dig", sailor, "Dig");
        Button(ui, "Restart", sailor, "Restart");

        new GameObject("SideQuestsManager").AddComponent<SideQuestsManager>().questIngameIcons = new GameObject[0];
        return scene;
    }

    // The side quest dialog (Window_Quest), closed: the giver's name and picture, the text, the
    // answer buttons and the template of a choice button.
    public static Window_Quest QuestWindow(GameObject parent)
    {
        GameObject go = Child(parent, "WindowQuest");
        Window_Quest w = go.AddComponent<Window_Quest>();
        w.text = Text(go, "Text");
        w.charName = Text(go, "Name");
        w.icon = Quad(go, "Icon");
        w.buttonOK = Button(go, "OK", go, "OnAnswer", 1);
        w.buttonYes = Button(go, "Yes", go, "OnAnswer", 1);
        w.buttonNo = Button(go, "No", go, "OnAnswer", 0);
        w.buttonCancel = Button(go, "Cancel", go, "OnAnswer", 0);
        QuestChoice(w);
        go.SetActive(false);
        return w;
    }

    // The template of the quest window's choice buttons (a side quest's custom choices).
    static void QuestChoice(Window_Quest w)
    {
        w.choice = Button(w.gameObject, "Choice", w.gameObject, "OnChoice", 0);
        Text(w.choice, "Text");
    }
}
