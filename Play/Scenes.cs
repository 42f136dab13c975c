// The scenes the game loads by name, composed as their scene files would hold them: the game's own
// components with the inspector values the code reads. Register hands each to the stand-in engine,
// which builds it when the game loads that scene. The helpers below make the kit's plain parts.
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.scenes[LoadingLevel.levelMainMenu] = () => MainMenu();
        Engine.scenes[LoadingLevel.levelGame] = () => Game();
        Engine.scenes[cloudScene] = () => Cloud();
        Engine.scenes[MultiplayerDescriptionScene] = () => MultiplayerDescription();
        Engine.scenes[MultiplayerMenuScene] = () => MultiplayerMenu();
        Engine.scenes[LoadingLevel.levelTreasureIsland] = () => TreasureIslandScene();
        Engine.scenes[dailyRewardScene] = () => DailyRewardScene();
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        if (parent)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }

    // A text line of the interface.
    public static TextMesh Text(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<TextMesh>();
    }

    // A plain quad with its own material.
    public static Renderer Quad(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<MeshFilter>();
        Renderer r = go.AddComponent<MeshRenderer>();
        r.material = new Material(Shader.Find("Unlit/Transparent"));
        return r;
    }

    // A button of the interface kit: a unit box collider on the kit's layer whose click calls the
    // function on the target (with an int when param is given).
    public static GameObject Button(GameObject parent, string name, GameObject target, string function, int? param = null)
    {
        GameObject go = Child(parent, name);
        go.layer = 5;
        go.AddComponent<BoxCollider>();
        if (param.HasValue)
        {
            var call = go.AddComponent<MUI_click_CallFunction_Int>();
            call.objectToCall = target;
            call.functionToCall = function;
            call.param = param.Value;
        }
        else
        {
            var call = go.AddComponent<MUI_click_CallFunction>();
            call.objectToCall = target;
            call.functionToCall = function;
        }
        return go;
    }

    // A button that loads a scene.
    public static GameObject SceneButton(GameObject parent, string name, string scene)
    {
        GameObject go = Child(parent, name);
        go.layer = 5;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MUI_click_LoadScene>().sceneName = scene;
        return go;
    }
}
