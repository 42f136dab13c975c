// The scenes the game loads by name, composed as their scene files would hold them: the game's own
// components with the inspector values the code reads. Register hands each to the stand-in engine,
// which builds it when the game loads that scene. The helpers below make the kit's plain parts.
using System.Linq;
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

    // A box of the interface kit (a unit box collider on the kit's layer), laid out after the boxes
    // its parent holds: the first on the parent's origin, each next one beside the one made before
    // it, and where the screen ends, a row lower from the first one's x.
    public static GameObject Box(GameObject go)
    {
        Transform parent = go.transform.parent, first = null, last = null;
        for (int i = 0; parent && i < parent.childCount; i++)
        {
            Transform t = parent.GetChild(i);
            if (t.gameObject.layer == 5 && t.GetComponent<Collider>())
            {
                first = first ? first : t;
                last = t;
            }
        }
        go.layer = 5;
        go.AddComponent<BoxCollider>();
        if (!last)
            return go;
        Vector3 p = last.localPosition + new Vector3(1.2f, 0, 0);
        if (parent.TransformPoint(p).x > 8.3f)
            p = new Vector3(first.localPosition.x, p.y - 1.2f, p.z);
        go.transform.localPosition = p;
        return go;
    }

    // A button of the interface kit whose click calls the function on the target (with an int when
    // param is given).
    public static GameObject Button(GameObject parent, string name, GameObject target, string function, int? param = null)
    {
        GameObject go = Box(Child(parent, name));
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

    // A button that shows and hides objects with the kit's dialog window: one click sends
    // ShowButton for each shown object, then HideButton for each hidden one (so a button that
    // hides its own window or the HUD it sits on hides it last).
    public static GameObject ShowHide(GameObject parent, string name, GameObject[] show, params GameObject[] hide)
    {
        GameObject go = Box(Child(parent, name));
        foreach (GameObject target in show)
            ShowHideAlso(go, true, target);
        foreach (GameObject target in hide)
            ShowHideAlso(go, false, target);
        return go;
    }

    // One more object that the button's click shows or hides, after what it did before.
    public static void ShowHideAlso(GameObject button, bool show, GameObject target)
    {
        MUI_DialogWindow d = button.GetComponent<MUI_DialogWindow>();
        if (!d)
        {
            d = button.AddComponent<MUI_DialogWindow>();
            d.textMesh = new TextMesh[0];
            d.button = new GameObject[0];
        }
        var call = button.AddComponent<MUI_click_CallFunction_Int>();
        call.objectToCall = button;
        call.functionToCall = show ? "ShowButton" : "HideButton";
        call.param = d.button.Length;
        d.button = d.button.Concat(new[] { target }).ToArray();
    }

    // A window's close button: it shows what the window covered and hides the window; the back
    // key clicks the front-most one.
    public static GameObject Close(GameObject window, params GameObject[] show)
    {
        GameObject go = ShowHide(window, "Close", show, window);
        go.AddComponent<MUI_backButton>();
        return go;
    }

    // A part that shows (its renderers and colliders) while the game's condition holds, as the
    // handler GameCondition_<condition> on the object answers.
    public static ShowGameCondition Condition(GameObject part, GameObject conditionObject, string condition, string param = null)
    {
        ShowGameCondition show = part.AddComponent<ShowGameCondition>();
        show.conditionObject = conditionObject;
        show.condition = condition;
        show.param = param;
        return show;
    }

    // A button that loads a scene.
    public static GameObject SceneButton(GameObject parent, string name, string scene)
    {
        GameObject go = Box(Child(parent, name));
        go.AddComponent<MUI_click_LoadScene>().sceneName = scene;
        return go;
    }
}
