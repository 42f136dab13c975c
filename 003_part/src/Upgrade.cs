/*
 * Holds 32 on/off upgrade slots as EncodedInt values of 0 or 1, and packs them into one decimal
 * integer string where bit i is slot i. Has treats slot 0 as always owned, and the flag methods
 * address slots by id minus 22.
 */
using System;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class Upgrade
{
	protected EncodedInt[] u;

	
	protected virtual bool GetVal(int i) {
		return u[i].getValue() != 0;
	}

	protected virtual void SetVal(int i, bool val) {
		u[i] = (EncodedInt)(val ? 1 : 0);
	}

	public virtual void Init() {
		u = new EncodedInt[32];
		for(int i = 0;i < 32;i ++)
			SetVal(i, false);

		Print("Upg init");
   }

	public virtual String GetSaveString() 
	{ 
		// Slots 1 and 3 set give 2+8=10, saved as "10". Slot 31 makes the sum negative, which
		// Int32.Parse reads back.
		int sum = 0;
		for(int i = 0;i < 32;i ++)
			if (GetVal(i))
				sum |= 1 << (i & 31);
		Print("Upg save ["+sum+"] ");
		return ""+sum;
	}


	public virtual void LoadFromString(String str) 
	{
		if (u == null)
			Init();
			
		// Throws a FormatException on text that is not an integer.
		int val = Int32.Parse(str);
		for(int i = 0;i < 32;i ++)
			SetVal(i, ((val >> (i & 31)) & 1) > 0);

		Print("Upg Load ["+str+"] ");
	}

	public virtual bool Has(int i) {
		// Returns true for slot 0 even before Init or a load.
		if (i == 0) return true;
		if (i < 0 || i > 31) return false;
		if (u == null || u.Length < 32) return false;
		return GetVal(i);
	}


	public virtual void Add(int i) {
		SetVal(i, true);
	}

	public virtual void Remove(int i) {
		SetVal(i, false);
	}


	public virtual void Print(String t) {
	}


	public static int Num() {
		return 30-1;
	}

	public static int SkillNum() {
		return 30-1;
	}

	public virtual int Count() {
		int c = 0;
		for(int i = 0;i < 32;i ++)
			if (GetVal(i))
				c ++;
		return c;
	}


	public virtual bool HasFlag(int i) {
		// Flag id 22 maps to slot 0 and 53 to slot 31; ids outside that range are ignored.
		int offset = 22;
		i -= offset;
		if (i < 0 || i > 31) return false;
		if (u == null || u.Length < 32) return false;
		return GetVal(i);
	}

    public virtual void AddFlag(int i)
    {
		int offset = 22;
        i -= offset;
        if (i < 0 || i > 31) return;
        SetVal(i, true);
    }
}
