using UnityEngine;
/// <summary>
/// num must stay last since it counts the parties.
/// </summary>
[System.Serializable]
public enum eParty {
	/// <summary>
	/// No party; it lies before player, so every party keeps its number.
	/// </summary>
	none = -1,
	player, british, spain, french, denmark, netherland, portugal, usa, haiti, venezuela, colombia, mexico, panama, dominican, whiteFlag,
	smugglers, freelancer, netPlayer1, netPlayer2, netPlayer3, netPlayer4, wic, pirate1, pirate2, pirate3, pirate4, pirate5, pirate6, pirate7,
/// <summary>
/// netPlayer5 to netPlayer10 follow lastPirate, so lastPirate does not end the enum.
/// </summary>
p8,p9,p10,p11,p12,p13,p14,p15,p16,p17,p18,p19,p20,p21,p22,lastPirate, netPlayer5, netPlayer6, netPlayer7, netPlayer8, netPlayer9, netPlayer10
	,num
}
