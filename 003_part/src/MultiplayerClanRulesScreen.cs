/*
 * Shows the clan rules text, built once in Start by formatting a localized template with the clan
 * limits from MultiplayerConfig, and returns to the clan screen on back.
 */
using UnityEngine;

[System.Serializable]
public class MultiplayerClanRulesScreen : MonoBehaviour 
{
	public MultiplayerSession session;
    public TextMesh infoText;

    public virtual void Start()
    {
        // The values go in this fixed order, so reordering them changes which value fills which
        // placeholder of tNetClanInformations.
        infoText.text = Trl.GetFormat("tNetClanInformations", 
                                       MultiplayerConfig.freeCreateClanExpLevel.ToString(),
                                       MultiplayerConfig.clanTagLengthMin.ToString(),
                                       MultiplayerConfig.clanTagLengthMax.ToString(),
                                       MultiplayerConfig.clanTagMarkBeg,
                                       MultiplayerConfig.clanTagMarkEnd,
                                       MultiplayerConfig.clanNameLengthMin.ToString(),
                                       MultiplayerConfig.clanNameLengthMax.ToString(),
                                       MultiplayerConfig.clanWWWLengthMax.ToString(),
                                       MultiplayerConfig.GetMaxClanMembersCount().ToString());

        // Since this runs only in Start, the text is not rebuilt on later enables.
        infoText.gameObject.SendMessage("TextChanged");
    }
    
    public virtual void OnBack()
    {
		session.OnShowClanScreen();
    }
}
