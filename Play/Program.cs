// The start: does the engine's part and no more. It creates the objects that start the game, with
// the game's own start-up components, loads the first scene (the cloud save's, or the scene named as an
// argument, as the editor can), runs frames and prints the log. An argument that is a number is the
// count of frames. At the end it lists the ships afloat, as the view would show them.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 100;
        string scene = Scenes.cloudScene;
        foreach (string arg in args)
        {
            int n;
            if (int.TryParse(arg, out n))
            {
                frames = n;
            }
            else
            {
                scene = arg;
            }
        }
        Engine.Reset();
        // Each launch draws other numbers, as Unity seeds Random at each launch.
        UnityEngine.Random.InitState(Environment.TickCount);
        Scenes.Register();
        Start();
        SceneManager.LoadScene(scene);
        Debug.Log("Language: " + Trl.GetLanguage());
        Debug.Log("Target frame rate: " + Application.targetFrameRate);
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            Engine.Frame();
        }
        Debug.Log("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s of game time");
        Debug.Log("Scene: " + Engine.sceneName);
        // What the view would show of the sea: each ship afloat, the one in command marked.
        foreach (Ship ship in UnityEngine.Object.FindObjectsOfType<Ship>())
        {
            Debug.Log((ship == ShipControl.GetShip() ? "In command: " : "Ship: ") + ship.manifest.myName + " (" + ShipData.GetTypeName(ship.manifest.typeID) + "), " + ship.party + ", at " + ship.transform.position + ", sails " + ship.sailState);
        }
        Engine.Quit();
        return 0;
    }

    // The objects of the start-up scene, as the scene holds them; all of them stay for the whole run.
    public static GameObject Start()
    {
        var app = new GameObject("App");
        app.AddComponent<DontDestroyOnLoad>();
        app.AddComponent<ApplicationSetup>();
        app.AddComponent<MUI_Init>();
        app.AddComponent<CloudSave_GameInterface>();
        new GameObject("GameAnalytics").AddComponent<GameAnalytics>();

        // The interface kit: its camera and input, the fade overlay, its sound player, the Reign
        // input service.
        var mui = new GameObject("MUI");
        Camera camera = mui.AddComponent<Camera>();
        camera.orthographic = true;
        mui.transform.position = new Vector3(0, 0, -10);
        mui.AddComponent<MUI_Input>();
        mui.AddComponent<DontDestroyOnLoad>();
        GameObject fade = Scenes.Child(mui, "Fade");
        fade.transform.localPosition = new Vector3(0, 0, 1);
        MUI_Fade fader = fade.AddComponent<MUI_Fade>();
        fader.screen = Scenes.Quad(fade, "Screen");
        fader.text = Scenes.Text(fade, "Hint");
        var sound = Scenes.Child(mui, "MUI_Sound");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<MUI_Sound>().soundParam = new MUI_Sound.SoundParameters[0];
        Scenes.Child(mui, "InputExService").AddComponent<InputExService>();
        return app;
    }
}
