/*
 * Sells map upgrades for gold in a port and shows status, price and a buy button. BuyMap charges
 * the gold, raises Player.maxMap and stores the current area in static lastPort, after which
 * UpdateButtons blocks another purchase in that port.
 */
using UnityEngine;

[System.Serializable]
public class Ship_UI_BuyMap : MonoBehaviour
{
    public UnityEngine.TextMesh status;
    public UnityEngine.TextMesh price;
    public UnityEngine.GameObject[] button;
    private bool manage;
    private Manifest[] m;

    [System.NonSerialized]
    public static int lastPort = -1;

    public virtual void OnEnable() { UpdateButtons(); }

    public virtual int MapPrice()
    {
        int maxMap = Player.maxMap;

        // The price grows with the square of the maps owned: with maxMap 2 it is (1 + 4) * 200 =
        // 1000.
        return (1 + maxMap*maxMap)*200;
    }

    public virtual void BuyMap()
    {
        if (Player.GetGold() >= MapPrice())
        {
            Player.AddGold(-MapPrice());
            Player.maxMap++;
            lastPort = Player.area;
            Player.RaiseChangesCounter();
            UpdateButtons();
        }
    }

    public virtual void UpdateButtons()
    {
        int gold = Player.GetGold();

        status.text = string.Empty;
        price.text = string.Empty;
        button[0].SetActive(false);

        // The port check runs first, so buying again in the same port shows the block message even
        // below the cap of 7.
        if (Player.area == lastPort) status.text = Trl.Get("tCantBuyMapInThisPort");
        else if (Player.maxMap < 7)
        {
            status.text = Trl.Get("tBuyMap");
            price.text = Trl.Get("tPrice") + " " + MapPrice() + " " + Trl.Get("tcoins");
            if (Player.GetGold() >= MapPrice()) button[0].SetActive(true);
        } else status.text = Trl.Get("tCantBuyMapNoMore");
    }

    public virtual void Main()
    {
    }
}
