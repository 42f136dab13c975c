using UnityEngine;

[System.Serializable]
public class MultiplayerGameRulesScreen : MonoBehaviour {

	// How to use:
	// This script allows a screen to accept the multiplayer mode game rules to continue multiplayer mode
	// It contains just the screens related functions
	public MultiplayerSession session;
	public TextMesh infoText;

	// Use this for initialization
	public virtual void Start () {
		// The five config values fill the placeholders of the rules text in the order listed, so
		// reordering them swaps the numbers shown.
		infoText.text = Trl.GetFormat("tNetGameRules",
			GameConfig.GetConfigValue("MultiplayerNoTournamentPointsForRecentPlayerTimeMin"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingMaxVal"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingMinVal"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingLowLimit"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingRaiseLowLimitTimeMin"));
		// Without a receiver on the text object this SendMessage logs an error, unlike the call in
		// the info screen.
		infoText.gameObject.SendMessage("TextChanged");
	}
	
	public virtual void OnBack () {
		session.OnBackToStartScreen();
	}
}
