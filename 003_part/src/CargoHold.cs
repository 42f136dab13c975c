using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The goods and ammunition of one ship or warehouse: a count per eCargo and a size in weight
/// units (Cargo.weight per unit). The save string is the counts and then the auto-merchant mask,
/// each followed by a comma, so the field after it starts cleanly.
/// </summary>
[System.Serializable]
public class CargoHold
{
	public int size;
	public int[] count = new int[(int)eCargo.num];
	/// <summary>
	/// Goods the auto-merchant of the base sells from this warehouse every week (see BData.Process).
	/// </summary>
	public bool[] autoSell = new bool[(int)eCargo.num];

	/// <summary>
	/// Guns on board, set right after Init; the Fill methods load ammunition for them.
	/// </summary>
	[System.NonSerialized]
	private int guns;

	[System.NonSerialized]
	private List<GameObject> icons = new List<GameObject>();

	public virtual void Init (int s)
	{
		size = s;
		guns = 0;
		Clear();
		for (int i = 0; i < autoSell.Length; ++i)
			autoSell[i] = false;
	}

	public virtual void SetSize (int s)
	{
		size = s;
	}

	public virtual int GetSize ()
	{
		return size;
	}

	public virtual void SetGuns (int total)
	{
		guns = total;
	}

	/// <summary>
	/// A merchant's load: the month's wanted good, two other trade goods and the ammunition for its
	/// guns. Goods lost with the ship float, so these are what can be picked up.
	/// </summary>
	public virtual void FillFloatingCargo ()
	{
		FillAmmo();
		eCargo c = Cargo.GetFloatingExpensiveCargo();
		Add(c, GetFreeSpaceFor(c) / 3);
		c = Cargo.GetRandomCivilCargo();
		Add(c, GetFreeSpaceFor(c) / 2);
		c = Cargo.GetRandomCivilCargo();
		Add(c, GetFreeSpaceFor(c));
	}

	/// <summary>
	/// A whaler's load: its ammunition and whale oil in half of the rest of the hold.
	/// </summary>
	public virtual void FillWhalerCargo ()
	{
		FillAmmo();
		Add(eCargo.oil, GetFreeSpaceFor(eCargo.oil) / 2);
	}

	/// <summary>
	/// A warship's load: ammunition only.
	/// </summary>
	public virtual void FillMilitary ()
	{
		FillAmmo();
	}

	/// <summary>
	/// Three round balls and one chain and one grape shot per gun, as far as the hold takes them.
	/// </summary>
	private void FillAmmo ()
	{
		Add(eCargo.ball, Mathf.Min(guns * 3, GetFreeSpaceFor(eCargo.ball)));
		Add(eCargo.chainball, Mathf.Min(guns, GetFreeSpaceFor(eCargo.chainball)));
		Add(eCargo.crewball, Mathf.Min(guns, GetFreeSpaceFor(eCargo.crewball)));
	}

	public virtual int GetCount (eCargo c)
	{
		return count[(int)c];
	}

	/// <summary>
	/// Adds n units (takes them when n is negative). The callers check the space and the stock.
	/// </summary>
	public virtual void Add (eCargo c, int n)
	{
		count[(int)c] += n;
	}

	public virtual void ClearSlot (int i)
	{
		count[i] = 0;
	}

	public virtual void ClearCargo (eCargo c)
	{
		count[(int)c] = 0;
	}

	public virtual void Clear ()
	{
		for (int i = 0; i < count.Length; ++i)
			count[i] = 0;
	}

	public virtual int GetTotalWeight ()
	{
		int w = 0;
		for (int i = 0; i < count.Length; ++i)
			w += Cargo.weight[i] * count[i];
		return w;
	}

	/// <summary>
	/// Weight units still free, never below 0.
	/// </summary>
	public virtual int GetFreeSpace ()
	{
		return Mathf.Max(0, size - GetTotalWeight());
	}

	/// <summary>
	/// How many units of the good still fit.
	/// </summary>
	public virtual int GetFreeSpaceFor (eCargo c)
	{
		return GetFreeSpace() / Cargo.weight[(int)c];
	}

	/// <summary>
	/// What the whole load sells for in the port the player is in.
	/// </summary>
	public virtual int GetTotalSellCargoValue ()
	{
		int v = 0;
		for (int i = 0; i < count.Length; ++i)
			if (count[i] > 0)
				v += count[i] * Cargo.SellPrice(i);
		return v;
	}

	/// <summary>
	/// Shows one clickable icon per good under the receiver, from pos on, seven to a row: the
	/// good's icon, a collider on the interface layer and its count. A click sends msg with the
	/// good (int) to the receiver. With all, goods that are not on board are shown too.
	/// </summary>
	public virtual void Show (Vector3 pos, GameObject receiver, string msg, bool all)
	{
		Hide();
		int n = 0;
		for (eCargo c = eCargo.ball; c < eCargo.num; c++)
		{
			if (!all && count[(int)c] <= 0)
				continue;

			GameObject icon = new GameObject("Cargo_" + c);
			icon.layer = 5;
			icon.transform.parent = receiver.transform;
			icon.transform.position = pos;
			icon.transform.localPosition += new Vector3(n % 7, -(n / 7), 0);
			icon.AddComponent<MeshRenderer>().sharedMaterial = Cargo.GetIcon(c);
			icon.AddComponent<BoxCollider>();
			MUI_click_CallFunction_Int click = icon.AddComponent<MUI_click_CallFunction_Int>();
			click.objectToCall = receiver;
			click.functionToCall = msg;
			click.param = (int)c;

			GameObject label = new GameObject("Count");
			label.layer = 5;
			label.transform.parent = icon.transform;
			label.transform.localPosition = new Vector3(0, -0.4f, -0.1f);
			TextMesh text = label.AddComponent<TextMesh>();
			text.anchor = TextAnchor.UpperCenter;
			text.characterSize = 0.1f;
			text.text = string.Empty + count[(int)c];

			icons.Add(icon);
			n++;
		}
	}

	public virtual void Hide ()
	{
		if (icons == null)
			icons = new List<GameObject>();
		foreach (GameObject icon in icons)
			if (icon)
				Object.Destroy(icon);
		icons.Clear();
	}

	public virtual string GetSaveString ()
	{
		string str = string.Empty;
		int mask = 0;
		for (int i = 0; i < count.Length; ++i)
		{
			str += count[i] + ",";
			if (autoSell[i])
				mask |= 1 << i;
		}
		return str + mask + ",";
	}

	/// <summary>
	/// Reads the fields GetSaveString wrote, from s[start] on, and returns the index after them.
	/// </summary>
	public virtual int LoadFromStringTable (string[] s, int start)
	{
		int c = start;
		for (int i = 0; i < count.Length; ++i)
			count[i] = int.Parse(s[c++]);
		int mask = int.Parse(s[c++]);
		for (int i = 0; i < autoSell.Length; ++i)
			autoSell[i] = (mask & (1 << i)) != 0;
		return c;
	}
}
