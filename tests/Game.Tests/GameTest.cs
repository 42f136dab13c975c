// Test host: each test starts the game fresh, with its own PlayerPrefs folder, and can restart it
// as a new process would (the game's static fields back at their start values, PlayerPrefs read
// again from the file). Errors the game logs are collected.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    static Dictionary<FieldInfo, object> startValues;
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> errors = new List<string>();

    protected GameTest()
    {
        if (startValues == null)
        {
            startValues = new Dictionary<FieldInfo, object>();
            foreach (FieldInfo f in StaticFields())
            {
                startValues[f] = Copy(f.GetValue(null));
            }
        }
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Restart();
        Application.logMessageReceived += OnLog;
    }

    static IEnumerable<FieldInfo> StaticFields()
    {
        foreach (Type t in typeof(Trl).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    yield return f;
                }
            }
        }
    }

    static object Copy(object value)
    {
        if (value is ICollection && !(value is Array) && value.GetType().GetConstructor(Type.EmptyTypes) != null)
        {
            object copy = Activator.CreateInstance(value.GetType());
            if (copy is IDictionary)
            {
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    ((IDictionary)copy)[e.Key] = e.Value;
                }
            }
            else if (copy is IList)
            {
                foreach (object o in (IList)value)
                {
                    ((IList)copy).Add(o);
                }
            }
            return copy;
        }
        return value is Array ? ((Array)value).Clone() : value;
    }

    // The game as after a restart of its process: the old objects end, then the statics start over.
    protected void Restart()
    {
        Engine.Reset();
        foreach (var pair in startValues)
        {
            pair.Key.SetValue(null, Copy(pair.Value));
        }
    }

    // The pointer over a point of the interface (the kit's orthographic camera).
    protected static void PointAt(Vector3 world)
    {
        Camera camera = MUI_Input.GetCamera();
        Vector3 p = world - camera.transform.position;
        float halfWidth = camera.orthographicSize * camera.aspect;
        Input.SetMousePosition(new Vector3((p.x / halfWidth + 1) * Screen.width / 2, (p.y / camera.orthographicSize + 1) * Screen.height / 2, 0));
    }

    // The player's click on an object of the interface, through its camera (MUI_Input): it must
    // lie on the screen and be the box the pointer presses there.
    protected static void ClickOn(GameObject go)
    {
        PointAt(go.transform.position);
        Vector3 mouse = Input.mousePosition;
        Xunit.Assert.True(go.activeInHierarchy && mouse.x >= 0 && mouse.x <= Screen.width && mouse.y >= 0 && mouse.y <= Screen.height, go.name + " is not on the screen");
        Input.SetMouseButton(0, true);
        Engine.Frame();
        GameObject hit = MUI_Input.pressed;
        Xunit.Assert.True(ReferenceEquals(hit, go), go.name + " is covered by " + (hit ? hit.transform.root.name + "/../" + hit.name : "nothing"));
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    // The content that the target lies in dragged by the pointer on its grip (a part of it off its
    // buttons) until the target lies near the middle of the screen.
    protected static void DragIntoView(GameObject target, GameObject grip)
    {
        for (int i = 0; i < 50 && (Mathf.Abs(target.transform.position.x) > 6 || Mathf.Abs(target.transform.position.y) > 3); i++)
        {
            Vector3 step = new Vector3(Mathf.Clamp(-target.transform.position.x, -4, 4), Mathf.Clamp(-target.transform.position.y, -3, 3), 0);
            Vector3 from = -step / 2;
            RaycastHit hit;
            for (int k = 0; k < 50 && (!Physics.Raycast(new Ray(from + new Vector3(0, 0, -10), Vector3.forward), out hit, 100, 1 << 5) || hit.collider.gameObject != grip); k++)
                from += new Vector3(0.3f, 0.2f, 0);
            PointAt(from);
            Input.SetMouseButton(0, true);
            Engine.Frame();
            Xunit.Assert.True(ReferenceEquals(MUI_Input.pressed, grip), grip.name + " can not be dragged");
            PointAt(from + step);
            Engine.Run(2);
            Input.SetMouseButton(0, false);
            Engine.Frame();
        }
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            errors.Add(condition);
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Engine.Reset();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }
}
