/*
 * Shows the player's flag, toggles flag choices from pirate party state, and applies a picked
 * flag, raising Flag.updateFlags.
 */
using UnityEngine;

[System.Serializable]
public class ChooseFlag : MonoBehaviour 
{
  private const int FirstPirateParty = 22;

  public Renderer flag;
  public GameObject[] flags;

  public void OnEnable()
  {
    flag.material = Party.GetFlagMaterial(eParty.player);
    // Choices 0 to 6 appear only when pirate parties 22 to 28 are not alive.
    for (int i = 0; i < 7; i++) flags[i].SetActive(!Party.IsPirateAlive((eParty)(i + FirstPirateParty)));
    for (int i = 8; i < flags.Length; i++) flags[i].SetActive(Player.pirateFlags.HasFlag(FirstPirateParty + i));
  }
  
  public void SetFlag(int i)
  {
    // Choice 0 passes through unchanged; choice 1 becomes party 22.
    if (i > 0) i += (FirstPirateParty - 1);
    Player.SetMyFlag(i);
    Flag.updateFlags = true;
    flag.material = Party.GetFlagMaterial(eParty.player);
  }
  
  public void UpdateFlags()
  {
    Flag.updateFlags = true;
  }
}
