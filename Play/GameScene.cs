// The game scene (LoadingLevel.levelGame, "Game"): the sea, the sky and the ship's HUD, as the scene
// file holds them (ship.md §6). SceneBuilder makes the ambience and starts the mission (Player
// spawns the fleet); ShipControl takes command of it. Only the inspector values the code reads are
// set; art is blank.
using UnityEngine;

public static partial class Scenes
{
    // The scene's root objects are built inactive and woken together at the end, in this order,
    // as a loaded scene file wakes its objects.
    static GameObject Root(System.Collections.Generic.List<GameObject> roots, string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    public static GameObject Game()
    {
        var roots = new System.Collections.Generic.List<GameObject>();
        // The sky: the cubemap backdrop, the dome, the sun, the cloud and star templates.
        var sky = Root(roots, "Sky");
        GameObject cubemap = Child(sky, "Cubemap");
        cubemap.AddComponent<SkyCubemap>().sky = Quad(cubemap, "Backdrop");
        GameObject skyDome = Child(sky, "SkyDome");
        Renderer sunHalo = Quad(sky, "SunHalo");
        GameObject sun = Child(sky, "Sun");
        sun.AddComponent<Light>();
        Renderer specular = Quad(sky, "Specular");

        var builder = Root(roots, "SceneBuilder");
        SceneBuilder sb = builder.AddComponent<SceneBuilder>();
        sb.cubemap = cubemap;
        sb.skyDome = skyDome;
        sb.sunHalo = sunHalo.gameObject;
        sb.sunLight = sun.transform;
        sb.ambient = Ambients();
        sb.cloudsPrefab = Quad(sky, "Cloud").gameObject;
        sb.cirrusPrefab = Quad(sky, "Cirrus").gameObject;
        sb.starsPrefab = Quad(sky, "Stars").gameObject;
        sb.specular = specular;
        sb.Map_UI = BuildMap();

        Root(roots, "ShipsManager").AddComponent<ShipsManager>();

        // The game camera.
        var camera = Root(roots, "GameCamera");
        camera.AddComponent<Camera>().fieldOfView = 60;
        camera.AddComponent<CameraMovement>();
        ColorSetup color = camera.AddComponent<ColorSetup>();
        color.cam = camera.GetComponent<Camera>();
        color.quad = Quad(camera, "ColorQuad").gameObject;
        camera.AddComponent<SceneFogMove>();

        Sea(Root(roots, "Sea"));

        // ShipControl stays outside the HUD: hiding the HUD must not end its Start. It wakes first,
        // as the HUD's parts ask it whether they show.
        GameObject control = Root(roots, "ShipControl");
        // The HUD (IngameUI): hidden while a window or message box is open.
        var hud = Root(roots, "IngameUI");
        hud.AddComponent<IngameUI>();
        ShipControl sc = HudControl(hud, control);

        GameObject message = Child(hud, "Message");
        Message line = message.AddComponent<Message>();
        line.text = Text(message, "Line");
        line.scope = Child(message, "Scope");

        GameObject radar = Child(hud, "Radar");
        Radar_on_sea r = radar.AddComponent<Radar_on_sea>();
        r.marker = Quad(radar, "Marker").gameObject;
        r.colors = new Material[System.Enum.GetValues(typeof(eRadarColor)).Length];
        for (int i = 0; i < r.colors.Length; i++)
            r.colors[i] = new Material(Shader.Find("Unlit/Color"));

        Child(hud, "Compass").AddComponent<Compass>();
        Child(hud, "WindArrow").AddComponent<Wind_Arrow>();
        ShowGameCondition wheel = Steering(hud, control);
        HpBar(hud, "PlayerHP").playerShip = true;
        sc.enemyHPbar = HpBar(hud, "EnemyHP");
        sc.enemyHPbar.enemyShip = true;
        Status(hud);

        // Time: the speed button (TimeManager on its renderer) and the pause button.
        Renderer speed = Quad(hud, "SpeedButton");
        TimeManager time = speed.gameObject.AddComponent<TimeManager>();
        time.x1 = new Material(Shader.Find("Unlit/Transparent"));
        time.x2 = new Material(Shader.Find("Unlit/Transparent"));
        time.pauseOn = new Material(Shader.Find("Unlit/Transparent"));
        time.pauseOff = new Material(Shader.Find("Unlit/Transparent"));
        time.pauseButton = Quad(hud, "PauseButton").gameObject;
        speed.transform.localPosition = new Vector3(-7.1f, 4.4f, 0);
        time.pauseButton.transform.localPosition = new Vector3(-5.9f, 4.4f, 0);
        time.updateGameConditions = new[] { wheel };
        Button(speed.gameObject, "Click", speed.gameObject, "ChangeTime");
        Button(time.pauseButton, "Click", speed.gameObject, "Pause");

        // Windows outside the HUD: the mission interface with its message box and the quest
        // window, the boarding window, the fleet window, the pause window, the tutorial.
        var windows = Root(roots, "Windows");
        MissionUI(windows, sc);
        Boarding(windows, hud);
        Fleet(windows);
        // The premium shop window; ShipControl asks it about offers.
        sc.iapShopScript = ShopWindow(windows);
        PortWindows(hud, windows, sc.iapShopScript.gameObject);
        GiftWindows(windows);
        GameObject pause = Child(windows, "PauseWindow");
        pause.SetActive(false);
        pause.AddComponent<Pause>();
        // The tutorial: the task window that a new task opens (its hint for each task), and the
        // windows that it closes.
        TaskManager tasks = control.AddComponent<TaskManager>();
        GameObject taskWindow = Child(windows, "TaskWindow");
        Quad(taskWindow, "HintSailBackToMaracaibo").gameObject.AddComponent<ShowWhenTask>().task = eTask.sailBackToMaracaibo;
        taskWindow.SetActive(false);
        tasks.windowToOpen = new GameObject[] { taskWindow };
        tasks.objectToHide = new GameObject[] { sc.exitWarning, windows.transform.Find("Ship_UI_AI").gameObject };
        HudOpeners(hud, windows, sc, sb.Map_UI, camera.GetComponent<Camera>());

        Island(Root(roots, "Island"));

        foreach (GameObject root in roots)
            root.SetActive(true);
        return builder;
    }

    // The player's base island (only in an own base): the town centre the camera turns around, the
    // fort and the lighthouse with one model per level.
    static void Island(GameObject island)
    {
        island.transform.position = new Vector3(0, 0, 250);
        island.AddComponent<HideNotInBase>();
        Child(island, "TownCenter");
        Quad(island, "Flag").gameObject.AddComponent<Flag>();
        GameObject fort = Child(island, "Fort");
        fort.AddComponent<BaseFort>().fort = new GameObject[] { Child(fort, "Fort1"), Child(fort, "Fort2"), Child(fort, "Fort3") };
        GameObject lighthouse = Child(island, "Lighthouse");
        lighthouse.AddComponent<BaseLighthouse>().lighthouse = new GameObject[] { Child(lighthouse, "Lighthouse1"), Child(lighthouse, "Lighthouse2"), Child(lighthouse, "Lighthouse3") };
        island.AddComponent<SetCameraPivot>();
    }

    // The ambience table: 0 midday, 1 afternoon, 2 sunrise, 3 night, 4 sunset, 5 storm, 6 misty
    // morning, 7 dawn, 8 rainy morning, 9 rainy midday, 10 midnight.
    static Ambient[] Ambients()
    {
        eColorSetupMaterial[] style = {
            eColorSetupMaterial.midday, eColorSetupMaterial.afternoon, eColorSetupMaterial.sunrise_on_the_horizon,
            eColorSetupMaterial.cloudy_night, eColorSetupMaterial.red_sunset, eColorSetupMaterial.dark_storm,
            eColorSetupMaterial.misty_morning, eColorSetupMaterial.starry_night, eColorSetupMaterial.rainy_morning,
            eColorSetupMaterial.rainy_midday, eColorSetupMaterial.cloudy_midnight };
        var ambient = new Ambient[style.Length];
        for (int i = 0; i < ambient.Length; i++)
        {
            bool night = i == 3 || i == 7 || i == 10;
            Ambient a = new Ambient();
            a.colorSetupMaterial = style[i];
            a.dark = night || i == 5;
            a.stars = night;
            a.moon = night;
            a.storm = i == 5;
            a.rain = i == 5 || i == 8 || i == 9;
            a.heavyClouds = i == 5;
            a.colorLight = night ? new Color(0.3f, 0.3f, 0.45f) : new Color(1f, 0.95f, 0.85f);
            a.colorAmbient = a.colorLight * 0.5f;
            a.colorSky = new Color(0.4f, 0.6f, 0.9f) * (night ? 0.2f : 1f);
            a.colorSkySun = a.colorSky;
            a.colorHorizon = new Color(0.7f, 0.8f, 0.9f) * (night ? 0.2f : 1f);
            a.colorHorizonSun = a.colorHorizon;
            a.colorClouds = Color.white;
            a.colorWater = new Color(0.1f, 0.3f, 0.4f);
            a.colorWaterNoSurf = a.colorWater;
            ambient[i] = a;
        }
        return ambient;
    }

    // The sea: the surface with its quality switch, the wave tiles, the bottom, the wave texture,
    // the ambient sounds and the gulls.
    static void Sea(GameObject sea)
    {
        Renderer surface = Quad(sea, "Surface");
        Quality q = sea.AddComponent<Quality>();
        q.sea = surface.gameObject;
        q.seaSpecular = Quad(sea, "Specular").gameObject;
        q.seaMeshLo = new Mesh();
        q.seaMeshHi = new Mesh();
        q.seaMatLo = new Material(Shader.Find("Unlit/Color"));
        q.seaMatHi = new Material(Shader.Find("Unlit/Color"));
        Renderer tile = Quad(sea, "Tile");
        tile.gameObject.AddComponent<SeaMove>();
        Child(sea, "Bottom").AddComponent<SeaBottom>();
        Child(sea, "Waves").AddComponent<WaveGenerator>().tex = new Texture2D(16, 16);

        GameObject audio = Child(sea, "Audio");
        audio.AddComponent<AudioSource>();
        ShipAudioAmbient amb = audio.AddComponent<ShipAudioAmbient>();
        amb.windAudio = Child(audio, "Wind").AddComponent<AudioSource>();
        amb.stormAudio = Child(audio, "Storm").AddComponent<AudioSource>();
        amb.waterAudio = Child(audio, "Water").AddComponent<AudioSource>();
        amb.seagullsAudio = Child(audio, "Seagulls").AddComponent<AudioSource>();
        amb.sailsOnAudio = Child(audio, "SailsOn").AddComponent<AudioSource>();
        amb.clipCreek = new AudioClip[] { new AudioClip() };
        amb.clipSeagulls = new AudioClip[] { new AudioClip() };
        amb.clipSailsOn = new AudioClip[] { new AudioClip() };

        GameObject gull = Child(sea, "Seagull");
        gull.transform.position = new Vector3(0, 20, 30);
        gull.AddComponent<Animation>();
        gull.AddComponent<Seagull>();
    }

    // ShipControl and the HUD parts it reads: exit warning, spyglass screens, range visuals, the
    // dead-angle wedge, batteries, fire panel, ammo and extra counters, barrel direction icons, the
    // spyglass panel and the sails panel with its buttons.
    static ShipControl HudControl(GameObject hud, GameObject control)
    {
        ShipControl sc = control.AddComponent<ShipControl>();
        sc.exitWarning = Child(hud, "ExitWarning");
        sc.exitWarning.transform.localPosition = new Vector3(0, 1.2f, -2);
        sc.exitWarningText = Text(sc.exitWarning, "Text");
        sc.exitWarningText.gameObject.AddComponent<MUI_setup_LineBreak>();
        Button(sc.exitWarning, "Yes", control, "ExitGameNow");
        sc.exitWarning.SetActive(false);
        Button(hud, "Exit", control, "ExitGame").transform.localPosition = new Vector3(8.3f, 4.4f, 0);
        // The spyglass's two buttons take turns in one place.
        sc.zoomOnOffScreen = new GameObject[] { Button(hud, "ZoomOn", control, "ZoomOnOff"), Button(hud, "ZoomOff", control, "ZoomOnOff") };
        sc.zoomOnOffScreen[0].transform.localPosition = sc.zoomOnOffScreen[1].transform.localPosition = new Vector3(7.1f, 4.4f, 0);
        sc.hideSpyglassButton = sc.zoomOnOffScreen[1];

        GameObject range = Child(hud, "Range");
        sc.rangeIcon = Quad(range, "RangeIcon").transform;
        Child(sc.rangeIcon.gameObject, "Follow");
        sc.rangeIcon2 = Quad(range, "RangeIcon2").transform;
        sc.rangeR = Quad(range, "RangeR").transform;
        sc.rangeL = Quad(range, "RangeL").transform;
        sc.mortarRange = Quad(range, "MortarRange").gameObject;
        sc.deadAngleMeter = new Transform[] { Quad(range, "DeadAngle0").transform, Quad(range, "DeadAngle1").transform, Quad(range, "DeadAngle2").transform };
        sc.deadAngleMaterial = new Material[] { new Material(Shader.Find("Unlit/Transparent")) };

        sc.fireUI = Child(hud, "FireUI");
        // The batteries turn with the view around their pivot, one each way; the fire buttons lie
        // below them, the ammunition below those.
        GameObject batteries = Child(sc.fireUI, "Batteries");
        batteries.transform.localPosition = new Vector3(-6.8f, 1.9f, 0);
        sc.batteryPivot = batteries.transform;
        sc.batteryPos = new Transform[4];
        sc.batteryInfo = new TextMesh[4];
        for (int i = 0; i < 4; i++)
        {
            sc.batteryPos[i] = Quad(batteries, "Battery" + i).transform;
            sc.batteryPos[i].localPosition = Quaternion.Euler(0, 0, -90 * i) * new Vector3(0, 1.2f, 0);
            Button(sc.batteryPos[i].gameObject, "Click", control, "SetBattery", i);
            sc.batteryInfo[i] = Text(sc.fireUI, "BatteryInfo" + i);
        }
        Button(sc.fireUI, "Fire", control, "FireAuto").transform.localPosition = new Vector3(-8.3f, -0.6f, 0);
        Button(sc.fireUI, "Mortar", control, "FireMortar");
        sc.showFireUIbutton = Button(hud, "ShowFireUI", control, "ChangeShipMode", -1);
        Button(sc.fireUI, "SailMode", control, "ChangeShipMode", 1);
        sc.ammoButton = Quad(sc.fireUI, "AmmoButton");
        sc.ammoButtonMaterial = Materials(5);
        sc.rangeIconMaterial = Materials(4);
        sc.ammoWindow = Child(sc.fireUI, "AmmoWindow");
        sc.ammoWindow.transform.localPosition = new Vector3(-8.3f, -1.8f, 0);
        sc.ammoText = new TextMesh[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject ammo = Button(sc.ammoWindow, "Ammo" + i, control, i < 4 ? "SetAmmo" : "FireMortar", i < 4 ? i : (int?)null);
            sc.ammoText[i] = Text(ammo, "Count");
        }
        sc.buttonAmmoBall = sc.ammoText[0].transform.parent.gameObject;
        sc.buttonAmmoDoubleBall = Button(sc.ammoWindow, "Double", control, "SetDouble");
        // The traps and the rum, in both modes: their counters are extraText 0, 1 and 5.
        GameObject extras = Child(hud, "Extras");
        extras.transform.localPosition = new Vector3(4.7f, 3.2f, 0);
        sc.extraText = new TextMesh[7];
        string[] extra = { "ThrowBarrel", "ThrowOil", null, null, null, "UseRum", null };
        for (int i = 0; i < 7; i++)
            sc.extraText[i] = Text(extra[i] != null ? Button(extras, extra[i], control, extra[i]) : sc.fireUI, "Extra" + i);
        sc.throwBarrelDirButton = Button(extras, "ThrowDir", control, "SetThrowDir");
        sc.throwBarrelDirIcons = new GameObject[] { Child(sc.throwBarrelDirButton, "Back"), Child(sc.throwBarrelDirButton, "Right"), Child(sc.throwBarrelDirButton, "Left") };

        sc.infoLuneta = Text(hud, "SpyglassInfo");
        sc.mapOffButtons = new GameObject[0];

        GameObject sails = Child(hud, "Sails");
        sails.transform.localPosition = new Vector3(2.5f, -2.2f, 0);
        sc.sailsRootObject = sails;
        sc.sailOnButton = Button(sails, "SailOn", control, "SetSail", 1);
        sc.sailOffButton = Button(sails, "SailOff", control, "SetSail", 0);
        sc.sailOnBackButton = Button(sails, "SailOnBack", control, "SetSailBack", 1);
        sc.sailOffBackButton = Button(sails, "SailOffBack", control, "SetSailBack", 0);
        Button(sails, "NextShip", control, "NextShip");
        return sc;
    }

    static Material[] Materials(int n)
    {
        var m = new Material[n];
        for (int i = 0; i < n; i++)
            m[i] = new Material(Shader.Find("Unlit/Transparent"));
        return m;
    }

    // The steering wheel of the HUD, shown as the keyboard-control setting wants it.
    static ShowGameCondition Steering(GameObject hud, GameObject control)
    {
        GameObject wheel = Child(hud, "Wheel");
        wheel.transform.localPosition = new Vector3(6.5f, 0.2f, 0);
        koloSterowe k = wheel.AddComponent<koloSterowe>();
        k.pCamera = GameObject.Find("MUI").GetComponent<Camera>();
        GameObject kolo = Box(Child(wheel, "Kolo"));
        k.kolo = kolo.transform;
        k.matGreenArrow = new Material(Shader.Find("Unlit/Transparent"));
        k.matGrayArrow = new Material(Shader.Find("Unlit/Transparent"));
        k.arrows = new Renderer[] { Quad(wheel, "ArrowLeft"), Quad(wheel, "ArrowRight") };
        k.arrows[0].transform.localPosition = new Vector3(-1.3f, 0, 0);
        k.arrows[1].transform.localPosition = new Vector3(1.3f, 0, 0);
        Button(k.arrows[0].gameObject, "Click", wheel, "KeepLeft");
        Button(k.arrows[1].gameObject, "Click", wheel, "KeepRight");
        k.accelerometer = Child(wheel, "Accelerometer");
        return Condition(wheel, control, "IsShowSteeringWheel");
    }

    static Ship_HP_bar HpBar(GameObject parent, string name)
    {
        Renderer plate = Quad(parent, name);
        Ship_HP_bar bar = plate.gameObject.AddComponent<Ship_HP_bar>();
        bar.barR = Quad(plate.gameObject, "HullRight");
        bar.barL = Quad(plate.gameObject, "HullLeft");
        bar.barC = Quad(plate.gameObject, "Crew");
        bar.barS = Quad(plate.gameObject, "Sail");
        bar.barSB = Quad(plate.gameObject, "SailBack");
        bar.flag = Quad(plate.gameObject, "Flag");
        bar.text = Text(plate.gameObject, "Text");
        // The plate's back, taller where the text has a ping line.
        Condition(Quad(plate.gameObject, "PlatePing").gameObject, plate.gameObject, "CanShowPlatePing", "1");
        Condition(Quad(plate.gameObject, "Plate").gameObject, plate.gameObject, "CanShowPlatePing", "0");
        return bar;
    }

    // The mission interface: its message box and the quest window.
    static void MissionUI(GameObject windows, ShipControl sc)
    {
        GameObject ui = Child(windows, "Mission_UI");
        Mission_UI m = ui.AddComponent<Mission_UI>();
        m.messageBox = Child(ui, "MessageBox");
        m.messageBox.transform.localPosition = new Vector3(-7.8f, 1.2f, -3);
        m.messageText = Text(m.messageBox, "Text");
        m.buttonOK = Button(m.messageBox, "OK", ui, "OnMessageBoxAnswer", 1);
        m.buttonYes = Button(m.messageBox, "Yes", ui, "OnMessageBoxAnswer", 1);
        m.buttonNo = Button(m.messageBox, "No", ui, "OnMessageBoxAnswer", 0);
        m.messageBox.SetActive(false);
        m.infoText = Text(ui, "Info");
        MultiplayerMatch(m, sc);

        GameObject quest = Child(windows, "Window_Quest");
        Window_Quest q = quest.AddComponent<Window_Quest>();
        q.text = Text(quest, "Text");
        q.charName = Text(quest, "Name");
        q.icon = Quad(quest, "Icon");
        q.buttonOK = Button(quest, "OK", quest, "OnAnswer", 1);
        q.buttonYes = Button(quest, "Yes", quest, "OnAnswer", 1);
        q.buttonNo = Button(quest, "No", quest, "OnAnswer", 0);
        q.buttonCancel = Button(quest, "Cancel", quest, "OnAnswer", 0);
        quest.SetActive(false);
        m.windowQuest = q;
    }

    // The boarding window (Ship_UI_Fight): the offer button on the HUD, the fight screen with its
    // five weapons.
    static void Boarding(GameObject windows, GameObject hud)
    {
        GameObject w = Child(windows, "Ship_UI_Fight");
        Ship_UI_Fight f = w.AddComponent<Ship_UI_Fight>();
        f.fightButton = Button(hud, "Abordage", w, "StartFight");
        f.fightButton.transform.localPosition = new Vector3(0, -2.2f, 0);
        f.mainScreen = hud;
        f.fightScreen = Child(w, "FightScreen");
        f.name1 = Text(f.fightScreen, "Name1");
        f.name2 = Text(f.fightScreen, "Name2");
        f.crew1 = Text(f.fightScreen, "Crew1");
        f.crew2 = Text(f.fightScreen, "Crew2");
        f.state = Text(f.fightScreen, "State");
        f.broadSideRatio = Text(f.fightScreen, "BroadsideRatio");
        f.fireButton = new GameObject[5];
        for (int i = 0; i < 5; i++)
            f.fireButton[i] = Button(f.fightScreen, "Weapon" + i, w, "Fight", i);
    }

    // The fleet window (Ship_UI_AI): one line per own ship, made from the template line.
    static void Fleet(GameObject windows)
    {
        GameObject w = Child(windows, "Ship_UI_AI");
        w.SetActive(false);
        GameObject template = Child(w, "Line");
        template.transform.localPosition = new Vector3(-7.8f, 4, 0);
        Ship_UI_AI_ShipLine line = template.AddComponent<Ship_UI_AI_ShipLine>();
        line.text = new TextMesh[5];
        for (int i = 0; i < 5; i++)
            line.text[i] = Text(template, "Text" + i);
        // An order button each, with its mark shown while that order stands (button[]).
        line.button = new GameObject[4];
        string[] orders = { "Stay", "Escape", "Attack", "Follow" };
        eAI[] ai = { eAI.stay, eAI.escape, eAI.attack, eAI.follow };
        for (int i = 0; i < 4; i++)
            line.button[i] = Child(Button(template, orders[i], template, "SetAIType", (int)ai[i]), "Active");
        line.ammoButton = new GameObject[5];
        for (int i = 0; i < 5; i++)
            line.ammoButton[i] = Button(template, "Ammo" + i, template, "SetAmmo", i);
        line.bkg = Quad(template, "Background");
        line.shipHP = HpBar(template, "HP");
        Button(template, "Center", template, "Center");
        w.AddComponent<Ship_UI_AI>().line = line;
    }
}
