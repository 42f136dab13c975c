// Test host for the interface kit: an orthographic interface camera with the kit's MUI_Input, as
// the start holds it, and the player's pointer and keys.
using UnityEngine;

public abstract class InterfaceTest : GameTest
{
    protected readonly Camera camera;

    protected InterfaceTest()
    {
        var mui = new GameObject("MUI");
        camera = mui.AddComponent<Camera>();
        camera.orthographic = true;
        mui.transform.position = new Vector3(0, 0, -10);
        mui.AddComponent<MUI_Input>();
    }

    // An object on the kit's layer with a unit box collider, as the kit's buttons are.
    protected static GameObject Button(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.layer = 5;
        go.AddComponent<BoxCollider>();
        go.transform.position = position;
        return go;
    }

    protected void Press(Vector3 world)
    {
        PointAt(world);
        Input.SetMouseButton(0, true);
        Engine.Frame();
    }

    protected void Release(Vector3 world)
    {
        PointAt(world);
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    protected void Click(Vector3 world)
    {
        Press(world);
        Release(world);
    }

    protected void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
        Engine.Frame();
    }
}

// The object a button calls: it records what it received.
public class Receiver : MonoBehaviour
{
    public System.Collections.Generic.List<object> calls = new System.Collections.Generic.List<object>();

    void Pressed() { calls.Add("Pressed"); }
    void Received(object value) { calls.Add(value); }
}
