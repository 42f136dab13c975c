using UnityEngine;
using System;

/// <summary>
/// One ship type of the table ShipData reads from Resources/ShipData.txt. id is
/// type * 100 + variant. Guns are per battery (right, left, front, back); the front and back
/// counts are the room for guns that the cannonFront and cannonBack upgrades open.
/// </summary>
[Serializable]
public class ShipDataElement : MonoBehaviour
{
	public int id;
	public eShipType type;
	public eShipPurpose purpose;
	/// <summary>
	/// The first map (Player.maxMap) whose shops and missions offer this type.
	/// </summary>
	public int map;
	public int tier;
	public int hull;
	public int sail;
	public int crew;
	public int minCrew;
	public int cargo;
	public int[] guns = new int[4];
	/// <summary>
	/// x: knots with the wind behind, y: knots across it.
	/// </summary>
	public Vector2 speed;
	/// <summary>
	/// Knots under steam; 0 for a ship without an engine.
	/// </summary>
	public float steamSpeed;
	/// <summary>
	/// Half the angle around the wind's eye that the ship cannot sail into, in degrees.
	/// </summary>
	public float deadAngle;
	public float broadside;
	/// <summary>
	/// Upgrades every new ship of the type comes with.
	/// </summary>
	public eUpgrade[] upgrades = new eUpgrade[0];
	/// <summary>
	/// Upgrades the type cannot take.
	/// </summary>
	public eUpgrade[] blockedUpgrades = new eUpgrade[0];

	/// <summary>
	/// The dead angle with the ship's deadAngle1 and deadAngle2 upgrades, each a tenth less.
	/// </summary>
	public virtual float GetDeadAngle (Manifest m)
	{
		float mul = 1f;
		if (m.upgrade.Has((int)eUpgrade.deadAngle1))
			mul -= 0.1f;
		if (m.upgrade.Has((int)eUpgrade.deadAngle2))
			mul -= 0.1f;
		return deadAngle * mul;
	}

	public virtual int GetGuns (int battery)
	{
		return guns[battery];
	}

	public virtual int GetGunsCount (int battery)
	{
		return guns[battery];
	}

	public virtual int GetTotalGunsCount (bool front, bool back)
	{
		return guns[0] + guns[1] + (front ? guns[2] : 0) + (back ? guns[3] : 0);
	}

	public virtual bool HasUpgrade (eUpgrade u)
	{
		return Array.IndexOf(upgrades, u) >= 0;
	}

	public virtual bool HasBlockedUpgrade (eUpgrade u)
	{
		return Array.IndexOf(blockedUpgrades, u) >= 0;
	}

	/// <summary>
	/// How well the type fights alongside: 1 (a small trader) to 7 (a three-decker). Boarding
	/// compares two types by it.
	/// </summary>
	public virtual float GetBroadsideRatioFloat ()
	{
		return broadside;
	}
}
