/// <summary>
/// Each time the object is enabled, hides all lighthouse variants and then shows one, picked by the
/// town's area, or by the player's area when there is no town.
/// </summary>
[System.Serializable]
public class Lighthouse_OpenWorld : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject[] lighthouse;
    public Lighthouse_OpenWorld()
    {
    }

    public virtual void OnEnable()
    {
        Location town = OpenWorldGenerator.townLocation;
        int shown;
        for (int index = 0; index < lighthouse.Length; index++) lighthouse[index].SetActive(false);
        // The area wraps by the array length, so area 7 with 3 variants shows index 1.
        if (town) shown = town.area % UnityScript.Lang.Extensions.get_length(lighthouse);
                      else shown = Player.area % UnityScript.Lang.Extensions.get_length(lighthouse);
        lighthouse[shown].SetActive(true);
    }
}
