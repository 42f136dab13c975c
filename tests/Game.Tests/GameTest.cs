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

    // The player's click on an object of the interface, through its camera (MUI_Input).
    protected static void ClickOn(GameObject go)
    {
        PointAt(go.transform.position);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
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
