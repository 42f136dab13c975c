// The game scene's views of the player's state: the gold line and the port's date and name on the
// HUD, and the windows that open from it (reputation, ship classes, news, skill-point exchange),
// built inactive as the scene holds them. Texts that the code tells of a change (TextChanged) carry
// the kit's line breaker. Each window opens from its button on the HUD.
using UnityEngine;

public static partial class Scenes
{
    public static void Status(GameObject hud)
    {
        Text(hud, "Gold").gameObject.AddComponent<Gold>();
        GameObject port = Child(hud, "PortName");
        PortName name = port.AddComponent<PortName>();
        name.text = Text(port, "Text");
        name.bkg = Quad(port, "Bkg").transform;

        ReputationWindow(hud);
        ShipTypesWindow(hud);
        NewsWindow(hud);
        SkillPointsWindow(hud);

        // The openers, on the HUD itself: these windows leave it shown, in front of the windows
        // beside it, each with its buttons off the others'.
        hudSlot = 0;
        foreach (string window in new[] { "Reputation", "ShipTypes", "News", "UI_change_SP" })
        {
            GameObject w = hud.transform.Find("Window_" + window).gameObject;
            w.transform.localPosition = new Vector3(-3.6f + 1.2f * hudSlot, 0, -1.5f);
            HudButton(ShowHide(hud, window, new[] { w }), "tTooltip" + window);
            Close(w);
        }
        hud.transform.Find("News").gameObject.AddComponent<HideInBase>();
        GameObject points = hud.transform.Find("UI_change_SP").gameObject;
        points.AddComponent<DeleteWhenRulesBelow>();
        Marker<ShowWhenSkillPoints>(points, "Hint");
    }

    // A window, closed until its opener shows it; it locks the game's keys while open.
    static GameObject Window(GameObject parent, string name)
    {
        GameObject window = Child(parent, name);
        window.SetActive(false);
        window.AddComponent<LockGameInput>();
        return window;
    }

    // A text line that takes TextChanged.
    static TextMesh Line(GameObject parent, string name)
    {
        TextMesh text = Text(parent, name);
        text.gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 40;
        return text;
    }

    public static Reputation ReputationWindow(GameObject parent)
    {
        Reputation r = Window(parent, "Window_Reputation").AddComponent<Reputation>();
        r.text = new TextMesh[16];
        r.progress = new Renderer[16];
        for (int i = 0; i < 16; i++)
        {
            r.text[i] = Line(r.gameObject, "Text" + i);
            r.progress[i] = Quad(r.gameObject, "Progress" + i);
        }
        return r;
    }

    // The table of ship classes, with an icon per class that shows how many the player owns.
    public static Window_ShipTypes ShipTypesWindow(GameObject parent)
    {
        Window_ShipTypes w = Window(parent, "Window_ShipTypes").AddComponent<Window_ShipTypes>();
        w.sailText = Text(w.gameObject, "Sail");
        w.hullText = Text(w.gameObject, "Hull");
        w.crewText = Text(w.gameObject, "Crew");
        w.cannonText = Text(w.gameObject, "Cannon");
        w.cargoText = Text(w.gameObject, "Cargo");
        w.broadsideText = Text(w.gameObject, "Broadside");
        w.nameText = Text(w.gameObject, "Name");
        w.shipsText = Text(w.gameObject, "Ships");
        for (eShipType t = eShipType.sloop; t < eShipType.num; t++)
        {
            Renderer icon = Quad(w.gameObject, "Icon_" + t);
            ShipTypeIcon s = icon.gameObject.AddComponent<ShipTypeIcon>();
            s.type = t;
            s.materialOK = new Material(Shader.Find("Unlit/Transparent"));
            s.text = Text(icon.gameObject, "Text");
        }
        return w;
    }

    public static Window_News NewsWindow(GameObject parent)
    {
        Window_News w = Window(parent, "Window_News").AddComponent<Window_News>();
        w.text = Line(w.gameObject, "Text");
        return w;
    }

    // Skill points for repair kits, gold or a ruby: the counts and rates, and a button for each.
    public static Window_UI_change_SP SkillPointsWindow(GameObject parent)
    {
        Window_UI_change_SP w = Window(parent, "Window_UI_change_SP").AddComponent<Window_UI_change_SP>();
        w.groupRubinExchange = Child(w.gameObject, "RubinExchange");
        w.groupRubinExchange.transform.localPosition = new Vector3(0, -1.2f, 0);
        w.text = new TextMesh[7];
        for (int i = 0; i < 7; i++)
            w.text[i] = Text(i == 5 ? w.groupRubinExchange : w.gameObject, "Text" + i);
        Button(w.gameObject, "ChangeForRK", w.gameObject, "ChangeForRK");
        Button(w.gameObject, "ChangeForGold", w.gameObject, "ChangeForGold");
        Button(w.groupRubinExchange, "ChangeForRubin", w.gameObject, "ChangeForRubin");
        return w;
    }
}
