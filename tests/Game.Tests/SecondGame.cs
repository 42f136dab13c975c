// The second game of a multiplayer test: the engine's stand-in, the plugins, the game and the start
// loaded once more, in a load context of their own, so that this game has its own state, as a
// second process would. The test does the host's part for it by reflection: its frames, its
// clicks and keys, reading what it shows. Its PlayerPrefs are kept in a folder of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Loader;

public sealed class SecondGame : IDisposable
{
    sealed class Context : AssemblyLoadContext
    {
        public static readonly string[] own = { "UnityEngine", "Plugins", "Assembly-CSharp", "Play" };

        public Context() : base("SecondGame", true) { }

        protected override Assembly Load(AssemblyName name)
        {
            return own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    readonly Context context = new Context();
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly List<string> errors = new List<string>();

    // The game started as Play starts it, its errors collected.
    public SecondGame()
    {
        foreach (string name in Context.own)
        {
            context.LoadFromAssemblyName(new AssemblyName(name));
        }
        Do(() =>
        {
            Call("UnityEngine.Engine", "Reset");
            Call("Scenes", "Register");
            Call("Program", "Start");
        });
        EventInfo log = Type("UnityEngine.Application").GetEvent("logMessageReceived");
        ParameterInfo[] p = log.EventHandlerType.GetMethod("Invoke").GetParameters();
        var args = p.Select(a => Expression.Parameter(a.ParameterType)).ToArray();
        Action<string, object> onLog = (text, type) =>
        {
            if (type.ToString() == "Error" || type.ToString() == "Exception")
            {
                errors.Add(text);
            }
        };
        log.AddEventHandler(null, Expression.Lambda(log.EventHandlerType,
            Expression.Invoke(Expression.Constant(onLog), args[0], Expression.Convert(args[2], typeof(object))), args).Compile());
    }

    public Type Type(string name)
    {
        return context.Assemblies.Select(a => a.GetType(name)).First(t => t != null);
    }

    // Runs the game's code with its own PlayerPrefs folder.
    public T Do<T>(Func<T> action)
    {
        string other = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        try
        {
            return action();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", other);
        }
    }

    public void Do(Action action)
    {
        Do(() => { action(); return 0; });
    }

    public dynamic Call(string type, string method, params object[] args)
    {
        MethodInfo m = Type(type).GetMethod(method, args.Select(a => a.GetType()).ToArray());
        return Do(() => m.Invoke(null, args));
    }

    public void Set(string type, string field, object value)
    {
        Type(type).GetField(field).SetValue(null, value);
    }

    public void Frame()
    {
        Call("UnityEngine.Engine", "Frame");
    }

    // The player's click on the button through this game's interface camera, as GameTest.ClickOn
    // does it: the button must be the box that the pointer presses.
    public void Click(dynamic button)
    {
        dynamic camera = Call("MUI_Input", "GetCamera");
        dynamic p = button.transform.position - camera.transform.position;
        float half = camera.orthographicSize;
        int width = (int)Type("UnityEngine.Screen").GetProperty("width").GetValue(null);
        int height = (int)Type("UnityEngine.Screen").GetProperty("height").GetValue(null);
        float x = (p.x / (half * camera.aspect) + 1) * width / 2, y = (p.y / half + 1) * height / 2;
        Xunit.Assert.True(x >= 0 && x <= width && y >= 0 && y <= height, button.name + " is not on the screen");
        Call("UnityEngine.Input", "SetMousePosition", Vector3(x, y, 0));
        Call("UnityEngine.Input", "SetMouseButton", 0, true);
        Frame();
        dynamic hit = Type("MUI_Input").GetField("pressed").GetValue(null);
        Xunit.Assert.True(ReferenceEquals(hit, button), button.name + " is covered by " + (hit == null ? "nothing" : hit.name));
        Call("UnityEngine.Input", "SetMouseButton", 0, false);
        Frame();
        Frame();
    }

    public dynamic Vector3(float x, float y, float z)
    {
        return Activator.CreateInstance(Type("UnityEngine.Vector3"), x, y, z);
    }

    public void Dispose()
    {
        Do(() => Call("UnityEngine.Engine", "Reset"));
        context.Unload();
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }
}
