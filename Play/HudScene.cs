// The game scene's HUD openers and the windows they lead to, as the scene holds them (ShipControl's
// show*/hide* fields, Mission_UI's map and shop buttons). An opener shows its window and hides the
// HUD (IngameUI); the window's close button shows the HUD again; ShipControl's keys click the same
// buttons. The openers stand in two rows at the bottom of the HUD, each with its tooltip. The markers
// that show or hide HUD parts by the player's place, task and rules sit on the parts they name;
// HideInPauseMode hides the wheel and the extras while the game is paused. The settings window
// holds a checkbox per check and a slider per setting that the game reads, the keyboard and colour
// style windows and the clear-save button. The sounds (SoundManager) and the tooltips
// (TooltipManager) are the scene's.
using UnityEngine;

public static partial class Scenes
{
    static int hudSlot;

    // A button of the HUD's rows with its tooltip and the key that clicks it.
    static GameObject HudButton(GameObject button, string tooltip, KbdShortcut key = KbdShortcut.None)
    {
        button.transform.localPosition = new Vector3(-8.3f + 1.1f * (hudSlot % 15), -4.5f + 1.1f * (hudSlot++ / 15), 0);
        TooltipText tip = button.AddComponent<TooltipText>();
        tip.text = tooltip;
        tip.kbdShortcut = key;
        return button;
    }

    static GameObject Opener(GameObject hud, string name, GameObject window, string tooltip, KbdShortcut key = KbdShortcut.None)
    {
        return HudButton(ShowHide(hud, name, new[] { window }, hud), tooltip, key);
    }

    static T Marker<T>(GameObject parent, string name) where T : Component
    {
        return Quad(parent, name).gameObject.AddComponent<T>();
    }

    static GameObject Find(GameObject parent, string path)
    {
        return parent.transform.Find(path).gameObject;
    }

    public static void HudOpeners(GameObject hud, GameObject windows, ShipControl sc, GameObject map, Camera camera)
    {
        Mission_UI mission = Find(windows, "Mission_UI").GetComponent<Mission_UI>();
        GameObject shop = Find(windows, "Ship_UI_Shop");
        GameObject premium = Find(windows, "IAPShop");
        GameObject fleet = Find(windows, "Ship_UI_AI");

        // The map: its opener, the cover over it while enemies are close, its close button and
        // what attacking a town needs. Only the places the player's charts and task show can be
        // clicked (Map).
        map.AddComponent<LockGameInput>();
        sc.showMapButton = Opener(hud, "Map", map, "tTooltipMap", KbdShortcut.ShowMap);
        mission.mapButton = sc.showMapButton;
        mission.mapOffButton = Quad(sc.showMapButton, "MapOff").gameObject;
        mission.mapOffButton.layer = 5;
        mission.mapOffButton.AddComponent<BoxCollider>();
        mission.mapOffButton.transform.localPosition = new Vector3(0, 0, -0.1f);
        sc.mapOffButtons = new[] { mission.mapOffButton };
        Marker<ShowWhenTask>(sc.showMapButton, "Hint").task = eTask.sailToCargo2;
        sc.hideMapButton = Close(map, hud);
        sc.hideMapButton.transform.localPosition = new Vector3(8.3f, 4.4f, -1);
        GameObject noAttack = Child(map, "NoAttackTownInfo");
        noAttack.AddComponent<UpdateNoAttackTownInfo>().description = Line(noAttack, "Description");

        // The ship panel and its sub-window of the independent mission; the fleet window opens
        // from the HUD at sea and in port, and the cargo shop; the premium shop closes with the
        // shop key too.
        sc.showShipInfoButton = Opener(hud, "ShipInfo", Find(windows, "Ship_Info"), "tTooltipShipInfo", KbdShortcut.ShowShipInfo);
        sc.hideShipInfoButton1 = Close(Find(windows, "Ship_Info"), hud);
        sc.hideShipInfoButton2 = Close(Find(windows, "Ship_UI_IndependentMission"), hud);
        fleet.AddComponent<LockGameInput>();
        sc.showAIManageButton = Opener(hud, "Fleet", fleet, "tTooltipFleet", KbdShortcut.ShowShipsList);
        sc.showAIManageButton.AddComponent<HideInBaseOrTown>();
        sc.showShipsManageButton = Opener(hud, "Ships", fleet, "tTooltipFleet", KbdShortcut.ShowShipsList);
        sc.showShipsManageButton.AddComponent<HideOnMission>();
        sc.hideAIManageButton = sc.hideShipsManageButton = Close(fleet, hud);
        sc.hideAIManageButton.transform.localPosition = new Vector3(7.2f, -4.4f, 0);
        sc.showCargoShopButton = HudButton(Find(hud, "CargoShop"), "tTooltipCargoShop", KbdShortcut.ShowCargoShop);
        sc.showCargoShopButton.AddComponent<HideOnMission>();
        Marker<ShowWhenTasks>(sc.showCargoShopButton, "Hint").task = new[] { eTask.sellAllCargo, eTask.repairYourShip, eTask.equipYourShip, eTask.moveFromWarehouse, eTask.towns };
        sc.hideCargoShopButton1 = Close(shop, hud);
        premium.AddComponent<LockGameInput>();
        mission.buttonOpenIAPShop = Opener(hud, "IAPShop", premium, "tTooltipIAPShop");
        sc.hideCargoShopButton2 = Close(premium, hud);
        sc.showTavernButton = Find(hud, "Quest0");

        // The port's windows.
        HudButton(Find(hud, "BuyShip"), "tTooltipBuyShip");
        Opener(hud, "BuyMap", Find(windows, "Ship_UI_BuyMap"), "tTooltipBuyMap").AddComponent<HideNotInTown>();
        Close(Find(windows, "Ship_UI_BuyMap"), hud);
        Opener(hud, "Rename", Find(windows, "Ship_UI_Rename"), "tTooltipRename").AddComponent<HideOnMission>();
        GameObject upgrades = Opener(hud, "Upgrades", Find(windows, "Ship_UI_Upgrades"), "tShipUpgrades");
        upgrades.AddComponent<HideOnMission>();
        Marker<ShowWhenNoMortar>(upgrades, "Hint");
        Close(Find(windows, "Ship_UI_Upgrades"), hud);
        HudButton(Find(hud, "PayCrew"), "tTooltipPayCrew");
        HudButton(Find(hud, "Buildings"), "tTooltipBuildings").AddComponent<HideNotInBase>();
        Opener(hud, "LetterOfMarque", Find(windows, "ChooseParty"), "tTooltipLetterOfMarque").AddComponent<HideNotInTown>();
        Close(Find(windows, "ChooseParty"), hud);
        Opener(hud, "Flag", Find(windows, "ChooseFlag"), "tTooltipFlag");
        Close(Find(windows, "ChooseFlag"), hud);

        // The gifts: the gold gift window opens from the ship panel beside the ship's gift.
        GameObject gold = Find(windows, "Window_Gift_SelectGold");
        gold.AddComponent<LockGameInput>();
        Find(windows, "Window_GiftGiver").AddComponent<LockGameInput>();
        ShowHide(Find(windows, "Ship_Info"), "GiftGold", new[] { gold });
        gold.GetComponent<Window_Gift_SelectGold>().buttonClose = Close(gold);

        // Guns mode, the batteries panel and the compass, each shown and hidden by a pair of buttons.
        HudButton(sc.showFireUIbutton, "tTooltipGuns");
        Toggle(sc.fireUI, sc.batteryPivot.gameObject, out sc.showBatteriesButton, out sc.hideBatteriesButton, "Batteries");
        GameObject compass = Find(hud, "Compass");
        Toggle(hud, compass, out sc.showCompassButton, out sc.hideCompassButton, "Compass");
        HudButton(sc.hideCompassButton, "tTooltipCompass", KbdShortcut.ShowCompass);
        sc.showCompassButton.transform.localPosition = sc.hideCompassButton.transform.localPosition;
        TextMesh hint = Text(sc.hideCompassButton, "Hint");
        hint.text = Trl.Get("tTooltipShowCompass");
        hint.gameObject.AddComponent<TooltipShowCompass>();

        // The sails panel sits beside the wheel when it shows, lower without it and lower still
        // in pause.
        sc.sailsPosForWheelVisible = Child(hud, "SailsPosWheel");
        sc.sailsPosForWheelVisible.transform.localPosition = new Vector3(2.5f, -1, 0);
        sc.sailsPosForWheelInvisible = Child(hud, "SailsPosNoWheel");
        sc.sailsPosForWheelInvisible.transform.localPosition = new Vector3(2.5f, -2.2f, 0);
        sc.sailsPosForWheelInvisiblePause = Child(hud, "SailsPosPause");
        sc.sailsPosForWheelInvisiblePause.transform.localPosition = new Vector3(2.5f, -3.4f, 0);
        foreach (string part in new[] { "Wheel", "Extras" })
            hud.AddComponent<HideInPauseMode>().objectToHide = Find(hud, part);

        // Hints: a random one in port, the repair kits' at sea.
        Text(hud, "Hint").gameObject.AddComponent<ShowHint>().gameObject.AddComponent<HideOnMission>();
        TextMesh kits = Text(hud, "RepairKitHint");
        kits.text = Trl.Get("tHint11");
        kits.gameObject.AddComponent<HideWhenNoRepairKit>();

        // The exit warning's No, the task window's close, the keyboard window (its key), the
        // settings.
        ShowHide(sc.exitWarning, "No", new GameObject[0], sc.exitWarning);
        // The task window stays behind the windows opened over it.
        Find(windows, "TaskWindow").transform.localPosition = new Vector3(2.4f, 1.2f, 0.5f);
        Close(Find(windows, "TaskWindow"));
        sc.keyboardHelpScreen = Settings(hud, windows, sc, mission, camera);
        Sounds(Child(windows, "SoundManager"));
        Tooltips(Child(windows, "Tooltips"));
    }

    // Two buttons in one place: one shows the target and gives way to the other, which hides it.
    static void Toggle(GameObject parent, GameObject target, out GameObject show, out GameObject hide, string name)
    {
        show = Child(parent, "Show" + name);
        hide = Child(parent, "Hide" + name);
        Box(show);
        Box(hide).transform.localPosition = show.transform.localPosition;
        ShowHideAlso(show, true, target);
        ShowHideAlso(show, true, hide);
        ShowHideAlso(show, false, show);
        ShowHideAlso(hide, true, show);
        ShowHideAlso(hide, false, target);
        ShowHideAlso(hide, false, hide);
        show.SetActive(false);
    }

    // The settings window; returns the keyboard window, which its button and key open.
    static GameObject Settings(GameObject hud, GameObject windows, ShipControl sc, Mission_UI mission, Camera camera)
    {
        GameObject w = Window(windows, "Settings");
        Opener(hud, "Settings", w, "tTooltipSettings");
        Close(w, hud).transform.localPosition = new Vector3(6, -4.4f, 0);
        int n = 0;
        foreach (eCheck c in System.Enum.GetValues(typeof(eCheck)))
        {
            GameObject box = Box(Quad(w, c.ToString()).gameObject);
            box.GetComponent<BoxCollider>().size = new Vector3(1, 0.7f, 1);
            box.transform.localPosition = new Vector3(-6 + 4 * (n % 4), 4 - 0.8f * (n / 4), 0);
            MUI_Checkbox check = box.AddComponent<MUI_Checkbox>();
            check.stateNum = c;
            check.materialOff = new Material(Shader.Find("Unlit/Transparent"));
            n++;
        }
        n = 0;
        foreach (eSlider v in new[] { eSlider.volumeInterface, eSlider.EFFECTS, eSlider.ES_AMBIENT_SOUND, eSlider.ES_SEAGULLS_SOUND, eSlider.difficult, eSlider.quality, eSlider.colorSetupQuality, eSlider.resHigh })
        {
            GameObject bar = Box(Child(w, v.ToString()));
            bar.GetComponent<BoxCollider>().size = new Vector3(4, 0.5f, 1);
            bar.transform.localPosition = new Vector3(-4 + 8 * (n % 2), -0.8f - 0.8f * (n / 2), 0);
            MUI_Slider slider = bar.AddComponent<MUI_Slider>();
            slider.slider = v;
            slider.width = 4;
            slider.square = Quad(bar, "Square").transform;
            n++;
            if (v != eSlider.resHigh)
                continue;
            // The resolution: the game camera draws into a texture shown on a quad in front of it.
            ChangeResolution res = bar.AddComponent<ChangeResolution>();
            res.cam = camera;
            res.quad = Quad(camera.gameObject, "ResolutionQuad").gameObject;
            res.quad.SetActive(false);
            res.material = res.quad.GetComponent<Renderer>().material;
            Text(bar, "Text").gameObject.AddComponent<ResolutionText>();
        }
        Button(w, "ClearSave", sc.gameObject, "ClearSavegame").transform.localPosition = new Vector3(-6, -4.4f, 0);

        GameObject keys = Window(windows, "Window_KeyboardCustomization");
        keys.AddComponent<Window_KeyboardCustomization>();
        keys.transform.localPosition = new Vector3(0, 0, -1);
        Close(keys);
        ShowHide(w, "Keyboard", new[] { keys }).transform.localPosition = new Vector3(-2, -4.4f, 0);

        GameObject color = Window(windows, "Window_CustomColorFX");
        Window_CustomColorFX fx = color.AddComponent<Window_CustomColorFX>();
        color.transform.localPosition = new Vector3(0, 0, -1);
        foreach (eColorSetupMaterial style in System.Enum.GetValues(typeof(eColorSetupMaterial)))
            if (style > eColorSetupMaterial._none_ && style < eColorSetupMaterial.num)
                Button(color, style.ToString(), color, "ShowColorStyle", (int)style);
        Close(color, w);
        mission.windowSettingsCustomColorFX = color;
        ShowHide(w, "ColorStyle", new[] { color }, w).transform.localPosition = new Vector3(2, -4.4f, 0);
        return keys;
    }

    // The effects' clips, each named after its sound, on two sources.
    static void Sounds(GameObject go)
    {
        SoundManager s = go.AddComponent<SoundManager>();
        s.source = go.AddComponent<AudioSource>();
        s.sourceOver = Child(go, "Over").AddComponent<AudioSource>();
        string[] names = System.Enum.GetNames(typeof(eSoundFX));
        s.clips = new AudioClip[names.Length];
        for (int i = 0; i < names.Length; i++)
            s.clips[i] = new AudioClip { name = names[i] };
    }

    // The tooltip: its box and text, shown within the screen's corners after half a second.
    static void Tooltips(GameObject go)
    {
        TooltipManager t = go.AddComponent<TooltipManager>();
        t.tooltipObject = Child(go, "Tooltip");
        t.tooltipBkg = Child(t.tooltipObject, "Bkg");
        t.tooltipBkg.AddComponent<MeshFilter>();
        t.tooltipBkg.AddComponent<MUI_setup_SliceCorners>();
        t.tooltipText = Text(t.tooltipObject, "Text");
        t.tooltipText.characterSize = 0.1f;
        t.showDelay = 0.5f;
        t.upperLeftAnchor = Child(go, "UpperLeft");
        t.upperLeftAnchor.transform.localPosition = new Vector3(-8.8f, 5, 0);
        t.lowerRightAnchor = Child(go, "LowerRight");
        t.lowerRightAnchor.transform.localPosition = new Vector3(8.8f, -5, 0);
    }
}
