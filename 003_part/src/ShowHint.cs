/*
 * Shows a random translated hint in the attached TextMesh when the object wakes, and fills hint 6
 * with the town-attack gold reward.
 */
using System;

[Serializable]
public class ShowHint : UnityEngine.MonoBehaviour
{
    public static string GetHintText(int num)
    {
        return (num != 6) ? Trl.Get("tHint" + num) : Trl.GetFormat("tHint" + num, Player.attackTownGoldReward.ToString());
    }
    
    public override void Awake()
    {
        int num = UnityEngine.Random.Range(0, 33);
        // The roll runs from 0 to 32, and on the listed platforms a 25 becomes 26.
        if (num == 25)
        {
            if (Platform.iOS || (Platform.macOsStandalone && !Platform.steam))
            {
                num++;
            }
        }
        ((UnityEngine.TextMesh)GetComponent(typeof(UnityEngine.TextMesh))).text = GetHintText(num);
    }

    public override void Main()
    {
    }
}
