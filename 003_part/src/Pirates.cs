/*
 * Fills seven text labels and flag renderers with each pirate's name and either its operating area
 * or a dead marker. GetText resets the shared state field, and GetPirateLocation or the dead
 * branch raise it, so PrintOverview must call GetText before reading state for that row's flag.
 */
using UnityEngine;
using System;

using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class Pirates : MonoBehaviour
{
	[NonSerialized] public static float pirate = 0.01f;
	[NonSerialized] public static float smuggler = 0.2f;
	[NonSerialized] public static float sailor = 0.4f;
	[NonSerialized] public static float merchant = 0.75f;
	[NonSerialized] public static float nobleMerchant = 0.93f;
	public TextMesh[] text;
	public Renderer[] flag;
	private int state = 0;
	
	public virtual void OnEnable()
	{
		PrintOverview();
	}
	
	public virtual void PrintOverview()
	{
		for (int i = 0; i < 7; i++)
		{
			text[i].text = GetText(i);
			// state picks a quarter-width horizontal column of the alpha texture: 0, 0.25, 0.5 or
			// 0.75.
			flag[i].material.SetTextureOffset("_AlphaTex", new Vector2(state * (0.25f), -0.01f));
		}
	}
	
	public virtual string GetText(int i)
	{
		string s = RuntimeServices.op_Addition(Trl.Get(RuntimeServices.op_Addition("tName_pirate", i + 1)), " - ");
		state = 0;
		if (Party.IsPirateAlive(eParty.pirate1 + i))
		{
			s = RuntimeServices.op_Addition(s, RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tOperatesFrom"), ": "), Map.GetLocationName(GetPirateLocation(i))));
		}
		else
		{
			s = RuntimeServices.op_Addition(s, Trl.Get("tDead"));
			state = 3;
		}
		return s;
	}
	
	/// <summary>
	/// Indices 2 to 5 move to a later area once Player.maxBaseArea reaches a threshold; e.g. i = 3
	/// with maxBaseArea 5 fails the first check and returns 8 with state 1.
	/// </summary>
	public virtual int GetPirateLocation(int i)
	{
		if (i == 2)
		{
			if (Player.maxBaseArea >= 2)
			{
				state = 1;
				return 5;
			}
			return 2;
		}
		if (i == 3)
		{
			if (Player.maxBaseArea >= 8)
			{
				state = 2;
				return 10;
			}
			if (Player.maxBaseArea >= 3)
			{
				state = 1;
				return 8;
			}
			return 3;
		}
		if (i == 4)
		{
			if (Player.maxBaseArea >= 4)
			{
				state = 1;
				return 6;
			}
			return 4;
		}
		if (i == 5)
		{
			if (Player.maxBaseArea >= 7)
			{
				state = 1;
				return 9;
			}
			return 7;
		}
		if (i == 6)
		{
			return 11;
		}
		return i;
	}
	
	public virtual void Main()
	{
	}
}
