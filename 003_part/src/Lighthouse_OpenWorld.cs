[System.Serializable]
public class Lighthouse_OpenWorld : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject[] lighthouse;
    public Lighthouse_OpenWorld()
    {
    }

    public virtual void OnEnable()
    {
        Location towntype = OpenWorldGenerator.townLocation;
        int thistown;
        for (int index = 0; index < lighthouse.Length; index++) lighthouse[index].SetActive(false);
        // Area modulo lighthouse count picks one entry, e.g. area 7 with 3 lighthouses shows index
        // 1. An empty array throws.
        if (towntype) thistown = towntype.area % UnityScript.Lang.Extensions.get_length((System.Array)(lighthouse));
                      else thistown = Player.area % UnityScript.Lang.Extensions.get_length((System.Array)(lighthouse));
        lighthouse[thistown].SetActive(true);
    }
}
