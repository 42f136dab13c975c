// The port's part of the game scene (port.md §6): the windows of the port and the base, each closed
// until its opener shows it, with the text lines and buttons the code reads; the HUD's buttons that
// are the port's (buy a ship, the job, the side quest icons, the crew's pay); the mission board and
// the side quests' manager; the base's houses; the premium items' shop is the scene's. The
// buildings button (InitBuildings) opens the building window once at its start: its first OnEnable
// registers it and closes it. Each window's close button shows the HUD again; the HUD's openers are
// in HudScene.cs.
using UnityEngine;

public static partial class Scenes
{
    public static void PortWindows(GameObject hud, GameObject windows, GameObject premiumShop)
    {
        Ship_UI_Shop shop = CargoShop(windows);
        BuyMap(windows);
        BuyShip(windows, hud);
        Rename(windows, hud);
        Upgrades(windows, premiumShop);
        Payment(windows, hud);
        GameObject mission = IndependentMission(windows);
        ShipInfo(windows, mission, shop.gameObject);
        Buildings(windows, shop, hud, premiumShop);
        Politics(windows);

        // The job and the side quests' icons stand at the top of the HUD.
        GameObject job = Effect(hud, "Job");
        job.transform.localPosition = new Vector3(-4.7f, 4.4f, 0);
        job.AddComponent<Job_Button>().jobButton = job;
        GameObject quests = Child(windows, "SideQuestsManager");
        SideQuestsManager sq = quests.AddComponent<SideQuestsManager>();
        sq.questIngameIcons = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            sq.questIngameIcons[i] = QuadButton(hud, "Quest" + i, quests, "OnClickSideQuest", i);
            sq.questIngameIcons[i].transform.localPosition = new Vector3(-3.5f + 1.2f * i, 4.4f, 0);
        }
        Child(windows, "MissionManagerNew").AddComponent<MissionManagerNew>();
        QuestChoice(windows.transform.Find("Window_Quest").GetComponent<Window_Quest>());
    }

    // A button that is a picture of its own (its Renderer is the one the code changes).
    static GameObject QuadButton(GameObject parent, string name, GameObject target, string function, int param)
    {
        GameObject b = Box(Quad(parent, name).gameObject);
        var call = b.AddComponent<MUI_click_CallFunction_Int>();
        call.objectToCall = target;
        call.functionToCall = function;
        call.param = param;
        return b;
    }

    // A button with the kit's click effect (it takes SetEnabled and Click), calling the function
    // when one is given.
    static GameObject Effect(GameObject parent, string name, GameObject target = null, string function = null, int? param = null)
    {
        GameObject b;
        if (function != null)
            b = Button(parent, name, target, function, param);
        else
            b = Box(Child(parent, name));
        b.AddComponent<MeshRenderer>();
        b.AddComponent<MUI_click_Effect>();
        return b;
    }

    static Ship_UI_Shop CargoShop(GameObject windows)
    {
        GameObject w = Window(windows, "Ship_UI_Shop");
        Ship_UI_Shop s = w.AddComponent<Ship_UI_Shop>();
        // The goods in two blocks of rows at the top, the buttons in rows below them.
        s.shipAnchor = Child(w, "ShipCargo").transform;
        s.shipAnchor.localPosition = new Vector3(-7.8f, 3.6f, 0);
        s.otherAnchor = Child(w, "OtherCargo").transform;
        s.otherAnchor.localPosition = new Vector3(0.6f, 3.6f, 0);
        s.shipText = Text(w, "ShipText");
        s.otherText = Text(w, "OtherText");
        s.infoText = Text(w, "Info");
        s.amountText = Text(w, "Amount");
        foreach (int n in new[] { 1, 10, 100 })
            Button(w, "Amount" + n, w, "OnSetAmount", n);
        s.buttonShop = Button(w, "Shop", w, "OnShop");
        s.buttonWarehouse = Button(w, "Warehouse", w, "OnWarehouse");
        s.buttonRepair = Button(w, "Repair", w, "OnRepair");
        s.repairText = Text(s.buttonRepair, "Text");
        s.buttonCannon = Button(w, "Cannon", w, "OnMountCannon");
        s.cannonText = Text(s.buttonCannon, "Text");
        return s;
    }

    static void BuyMap(GameObject windows)
    {
        GameObject w = Window(windows, "Ship_UI_BuyMap");
        Ship_UI_BuyMap m = w.AddComponent<Ship_UI_BuyMap>();
        m.status = Text(w, "Status");
        m.price = Text(w, "Price");
        m.button = new[] { Button(w, "Buy", w, "BuyMap") };
    }

    // Three offers, each with its description lines and its Buy button.
    static void BuyShip(GameObject windows, GameObject hud)
    {
        GameObject w = Window(windows, "Ship_UI_BuyShip");
        Ship_UI_BuyShip b = w.AddComponent<Ship_UI_BuyShip>();
        b.shipSlot = new GameObject[3];
        b.buttonBuy = new GameObject[3];
        var texts = new TextMesh[12][];
        for (int t = 0; t < 12; t++)
            texts[t] = new TextMesh[3];
        string[] names = { "Name", "Type", "Hull", "Sails", "Crew", "Cargo", "Speed", "Speed2", "DeadAngle", "Cannons", "Broadside", "Price" };
        for (int i = 0; i < 3; i++)
        {
            b.shipSlot[i] = Child(w, "Slot" + i);
            b.shipSlot[i].transform.localPosition = new Vector3(3.6f * (i - 1), 1.2f, 0);
            for (int t = 0; t < 12; t++)
                texts[t][i] = Text(b.shipSlot[i], names[t]);
            b.buttonBuy[i] = Effect(b.shipSlot[i], "Buy", w, "OnBuyShip", i);
        }
        b.textName = texts[0];
        b.textType = texts[1];
        b.textHull = texts[2];
        b.textSails = texts[3];
        b.textCrew = texts[4];
        b.textCargo = texts[5];
        b.textSpeed = texts[6];
        b.textSpeed2 = texts[7];
        b.textDeadAngle = texts[8];
        b.textCannons = texts[9];
        b.textBroadside = texts[10];
        b.textPrice = texts[11];
        b.buttonClose = Close(w, hud);
        b.buttonOpenWindow = ShowHide(hud, "BuyShip", new[] { w }, hud);
        b.buttonOpenWindow.AddComponent<BuyShipButton>();
    }

    static void Rename(GameObject windows, GameObject hud)
    {
        GameObject w = Window(windows, "Ship_UI_Rename");
        Ship_UI_Rename r = w.AddComponent<Ship_UI_Rename>();
        r.infoText = Line(w, "Info");
        r.inputName = Box(Text(w, "Name").gameObject).AddComponent<MUI_InputText>();
        r.buttonRename = Effect(w, "Rename", w, "OnRename");
        r.buttonClose = Close(w, hud);
        Button(w, "Generate", w, "OnGenerateShipName");
    }

    // The upgrade list, a button per upgrade with its prerequisite, price and icon, and the
    // description of one, whose Back shows the list again. Get gold opens the premium shop.
    static void Upgrades(GameObject windows, GameObject premiumShop)
    {
        GameObject w = Window(windows, "Ship_UI_Upgrades");
        Ship_UI_Upgrades u = w.AddComponent<Ship_UI_Upgrades>();
        u.title = Text(w, "Title");
        // The list in rows at the top, the description's and the window's buttons below it.
        u.buttons = Child(w, "Buttons");
        u.buttons.transform.localPosition = new Vector3(-7.8f, 3.6f, 0);
        u.descriptionWindow = Child(w, "Description");
        u.descriptionWindow.transform.localPosition = new Vector3(0, -1.2f, 0);
        u.descriptionTitle = Text(u.descriptionWindow, "Title");
        u.descriptionText = Line(u.descriptionWindow, "Text");
        u.upgradeButton = Button(u.descriptionWindow, "Upgrade", w, "UpgradeNow");
        u.getGoldButton = ShowHide(u.descriptionWindow, "GetGold", new[] { premiumShop }, w);
        u.icon = Quad(u.descriptionWindow, "Icon");
        ShowHide(u.descriptionWindow, "Back", new[] { u.buttons }, u.descriptionWindow);
        Condition(Button(u.descriptionWindow, "FreeForVideo", w, "OnFreeUpgradeForVideoAd"), w, "CanShowFreeUpgradeForVideo");
        // upgrade, prerequisite, price
        int[,] list = {
            { (int)eUpgrade.hp1, 0, 500 }, { (int)eUpgrade.hp2, (int)eUpgrade.hp1, 1000 },
            { (int)eUpgrade.cargo1, 0, 400 }, { (int)eUpgrade.cargo2, (int)eUpgrade.cargo1, 800 },
            { (int)eUpgrade.crew1, 0, 400 }, { (int)eUpgrade.crew2, (int)eUpgrade.crew1, 800 },
            { (int)eUpgrade.sail1, 0, 400 }, { (int)eUpgrade.sail2, (int)eUpgrade.sail1, 800 },
            { (int)eUpgrade.fold, 0, 300 }, { (int)eUpgrade.yard_Sail, 0, 600 }, { (int)eUpgrade.stay_Sail, 0, 600 },
            { (int)eUpgrade.speed, 0, 500 }, { (int)eUpgrade.steer, 0, 500 }, { (int)eUpgrade.stop, 0, 300 },
            { (int)eUpgrade.dam1, 0, 700 }, { (int)eUpgrade.dam2, (int)eUpgrade.dam1, 1400 },
            { (int)eUpgrade.reload, 0, 800 }, { (int)eUpgrade.ram, 0, 600 },
            { (int)eUpgrade.weapon1, 0, 700 }, { (int)eUpgrade.weapon2, (int)eUpgrade.weapon1, 1400 },
            { (int)eUpgrade.falconet1, 0, 500 }, { (int)eUpgrade.falconet2, (int)eUpgrade.falconet1, 1000 },
            { (int)eUpgrade.mortar1, 0, 2000 }, { (int)eUpgrade.mortar2, (int)eUpgrade.mortar1, 4000 },
            { (int)eUpgrade.cannonFront, 0, 600 }, { (int)eUpgrade.cannonBack, 0, 600 },
            { (int)eUpgrade.deadAngle1, 0, 600 }, { (int)eUpgrade.deadAngle2, (int)eUpgrade.deadAngle1, 1200 } };
        for (int i = 0; i < list.GetLength(0); i++)
        {
            GameObject b = Box(Child(u.buttons, ((eUpgrade)list[i, 0]).ToString()));
            Ship_UI_UpgradeButton item = b.AddComponent<Ship_UI_UpgradeButton>();
            item.window = u;
            item.upgrade = (eUpgrade)list[i, 0];
            item.prev = (eUpgrade)list[i, 1];
            item.price = list[i, 2];
            item.icon = new Material(Shader.Find("Unlit/Transparent"));
        }
    }

    // The crew's pay: the component on an object of its own, which starts with the scene and
    // shows the HUD's reminder button only when pay is due; the pay window with pay and wait,
    // closed until that button opens it and asks for the sum; and the box in front of it that
    // tells of the unpaid crew.
    static void Payment(GameObject windows, GameObject hud)
    {
        GameObject payment = Child(windows, "Payment");
        Ship_UI_Payment pay = payment.AddComponent<Ship_UI_Payment>();
        GameObject w = Window(payment, "PaymentWindow");
        pay.textPay = Line(w, "Text");
        pay.buttonPay = Button(w, "Pay", payment, "PaymentPay");
        GameObject wait = Button(w, "Wait", payment, "PaymentWait");
        pay.textInfoButton = new[] { Text(pay.buttonPay, "Info"), Text(wait, "Info") };
        Close(w, hud);
        pay.buttonPayOnMap = ShowHide(hud, "PayCrew", new[] { w });
        var sum = pay.buttonPayOnMap.AddComponent<MUI_click_CallFunction>();
        sum.objectToCall = payment;
        sum.functionToCall = "UpdatePaymentText";
        ShowHideAlso(pay.buttonPayOnMap, false, hud);
        pay.windowInfo = Window(windows, "PaymentInfo");
        pay.windowInfo.transform.localPosition = new Vector3(0, 1.2f, -1);
        pay.textInfo = Text(pay.windowInfo, "Text");
        Close(pay.windowInfo);
    }

    static GameObject IndependentMission(GameObject windows)
    {
        GameObject w = Window(windows, "Ship_UI_IndependentMission");
        Ship_UI_IndependentMission m = w.AddComponent<Ship_UI_IndependentMission>();
        m.infoWindow = Child(w, "Info");
        m.infoText = Text(m.infoWindow, "Text");
        foreach (string type in new[] { "SafeTrade", "RiskyTrade", "Piracy" })
        {
            Button(w, type, w, "OnSendTo" + type);
            Button(w, type + "Info", w, "OnShow" + type + "Info");
        }
        return w;
    }

    // The ship panel: the ship's lines, its cargo, next and previous, stay and sail, the repair
    // button and the way to an independent mission.
    static void ShipInfo(GameObject windows, GameObject mission, GameObject shop)
    {
        GameObject w = Window(windows, "Ship_Info");
        Ship_Info s = w.AddComponent<Ship_Info>();
        s.nextButton = Button(w, "Next", w, "NextManifest");
        s.prevButton = Button(w, "Prev", w, "PrevManifest");
        s.cargoAnchor = Quad(w, "Cargo").transform;
        s.cargoAnchor.localPosition = new Vector3(-7.8f, -2.4f, 0);
        s.title = Line(w, "Title");
        s.textType = Text(w, "Type");
        s.weight = Text(w, "Weight");
        s.text = Text(w, "Text");
        s.text2 = Text(w, "Text2");
        s.text3 = Text(w, "Text3");
        s.text3b = Text(w, "Text3b");
        s.text4 = Text(w, "Text4");
        s.text4b = Text(w, "Text4b");
        s.text5 = Text(w, "Text5");
        s.text5b = Text(w, "Text5b");
        s.textOpis = Line(w, "Description");
        s.textHelpDeadAngle = Line(Child(w, "Help"), "DeadAngle");
        // The button shows the ship's state (in port, sailing); its click changes it.
        s.stayButton = Button(w, "Stay", w, "SetSail");
        s.sailButton = Button(w, "Sail", w, "StayInPort");
        s.noCrewInfo = Text(w, "NoCrew").gameObject;
        // The repair is done in the cargo shop, which shows the HUD again when closed.
        s.repairButton = ShowHide(w, "Repair", new[] { shop }, w);
        s.windowIndependentMission = mission;
        Condition(Button(w, "SendToMission", w, "OnClickSendShipToMission"), w, "CanShowSendShipToMission");
    }

    // The base: the overview with one button per building (named after it, with its level and
    // production bars), the building window, the houses of the base.
    static void Buildings(GameObject windows, Ship_UI_Shop shop, GameObject hud, GameObject premiumShop)
    {
        GameObject w = Window(windows, "Ship_UI_Buildings");
        Ship_UI_Buildings b = w.AddComponent<Ship_UI_Buildings>();
        b.colorDisabled = new Color(0.5f, 0.5f, 0.5f, 1f);
        b.buildingButtons = new GameObject[(int)eBuilding.num];
        for (int i = 0; i < b.buildingButtons.Length; i++)
        {
            GameObject button = Box(Quad(w, ((eBuilding)i).ToString()).gameObject);
            var call = button.AddComponent<MUI_click_CallFunction_SelfName>();
            call.objectToCall = w;
            call.functionToCall = "OnClickBuilding";
            foreach (string bar in new[] { "ProgressEmpty", "Progress", "ProductionProgressEmpty", "ProductionProgress" })
                Quad(button, bar);
            b.buildingButtons[i] = button;
        }

        GameObject d = Window(windows, "Ship_UI_Building");
        Ship_UI_Building u = d.AddComponent<Ship_UI_Building>();
        u.bName = Text(d, "Name");
        u.bDescr = Line(d, "Description");
        u.bPrice = Text(d, "Price");
        u.bLevel = Text(d, "Level");
        u.button = Button(d, "Build", d, "OnBuild");
        u.buttonText = Text(u.button, "Text");
        u.buttonDemolish = Button(d, "Demolish", d, "OnDemolish");
        u.goldValue = Text(d, "Gold");
        u.rubyValue = Text(d, "Rubies");
        u.hideWindow = w;
        u.windowShopPremium = premiumShop;
        u.buttonOpenShop = ShowHide(hud, "CargoShop", new[] { shop.gameObject }, hud);
        u.windowShopCargo = shop;
        Condition(Button(d, "AutoMerchant", d, "OnSwitchToConfigAutoMerchant"), d, "CanShowSwitchToConfigAutoMerchant");
        b.buildingWindow = u;
        Close(d, w);
        d.transform.localPosition = new Vector3(0, 0, -1);
        Close(w, hud);
        ShowHide(hud, "Buildings", new[] { w }, hud).AddComponent<InitBuildings>().window = d;

        GameObject houses = Child(windows, "BaseHouses");
        BuildingsManager m = houses.AddComponent<BuildingsManager>();
        m.building = new GameObject[(int)eBuilding.num];
        for (int i = 0; i < m.building.Length; i++)
            m.building[i] = Child(houses, ((eBuilding)i).ToString());
    }

    // The letter of marque window and the flag window.
    static void Politics(GameObject windows)
    {
        GameObject w = Window(windows, "ChooseParty");
        ChooseParty p = w.AddComponent<ChooseParty>();
        p.text = Line(w, "Text");
        p.buttonBuy = Button(w, "Buy", w, "BuyLetter");
        p.buttonFree = Button(w, "Freelancer", w, "Freelancer");
        p.flag = Quad(w, "Flag");

        GameObject f = Window(windows, "ChooseFlag");
        ChooseFlag c = f.AddComponent<ChooseFlag>();
        c.flag = Quad(f, "Flag");
        Button(f, "Own", f, "SetFlag", 0);
        c.flags = new GameObject[22];
        for (int i = 0; i < c.flags.Length; i++)
            c.flags[i] = Button(f, "Flag" + i, f, "SetFlag", i + 1);
    }
}
