/*
 * Keeps one lazily created instance, loaded from the SailSymbolsData resource prefab, and flattens
 * its symbol packs into a uid-keyed table for static lookup. Every static accessor that reads inst
 * calls Init first, so the first such call pays for loading. The other static helpers search save
 * records by sail uid and gather a ship's square and trapezoid sail rigs into ordered lists,
 * marking at most two for automatic painting.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SailSymbolsData : MonoBehaviour
{

  public SailSymbolsPack[] sailPacks;

  /// <summary>
  /// Material for square sail
  /// </summary>
  public Material materialSymbolSquare;

  /// <summary>
  /// Material for trapezius sail
  /// </summary>
  public Material materialSymbolTrapez;

  /// <summary>
  /// Material for square sail without symbol
  /// </summary>
  public Material materialDefaultSquare;

  /// <summary>
  /// Material for trapezius sail without symbol
  /// </summary>
  public Material materialDefaultTrapez;

  /// <summary>
  /// Texture for empty symbols
  /// </summary>
  public Texture materialEmptySymbolTexture;

  /// <summary>
  /// Colors for symbol customization
  /// </summary>
  public Color[] customizeSymbolsColors;

  [System.NonSerialized]
  protected static SailSymbolsData inst;

  protected SailSymbol[] allSymbols;

  /// <summary>
  /// The first call instantiates the prefab, keeps it across scene loads and builds the symbol
  /// table; later calls return at once.
  /// </summary>
  static protected void Init()
  {
    if (inst != null)
      return;
    GameObject obj = Instantiate(Resources.Load("SailSymbolsData")) as GameObject;
    inst = obj.GetComponent(typeof(SailSymbolsData)) as SailSymbolsData;
    DontDestroyOnLoad(obj);
    inst.InitiateData();
  }

  protected virtual void InitiateData()
  {
    List<SailSymbol> symbols = new List<SailSymbol>();
    for (int i = 0; i < sailPacks.Length; i++)
    {
      for (int j = 0; j < sailPacks[i].symbols.Length; j++)
      {
        // Symbols without a texture get no uid and are left out of allSymbols, but j still counts
        // them, so uids within a pack can have gaps.
        if (!sailPacks[i].symbols[j].texture)
          continue;
        int type = (int)sailPacks[i].type;
        // Low 16 bits hold the index in the pack and higher bits the pack type: pack type 2, j = 5
        // gives 5 + 131072 = 131077. Two packs of the same type would produce equal uids.
        sailPacks[i].symbols[j].uid = j + (type << 16);
        sailPacks[i].symbols[j].pack = sailPacks[i];
        symbols.Add(sailPacks[i].symbols[j]);
      }
    }
    allSymbols = symbols.ToArray();
  }

  static public SailSymbolsData Instance()
  {
    Init();
    return inst;
  }

  static public SailSymbol[] GetSymbols()
  {
    Init();
    return inst.allSymbols;
  }

  /// <summary>
  /// Linear search that returns the first symbol with this uid, or null.
  /// </summary>
  static public SailSymbol FindSymbol(int uid)
  {
    Init();
    for (int i = 0; i < inst.allSymbols.Length; i++)
      if (inst.allSymbols[i].uid == uid)
        return inst.allSymbols[i];
    return null;
  }

  /// <summary>
  /// Returns the first record whose sailUID matches, or null for a null or unmatched collection;
  /// the index overloads return -1 instead.
  /// </summary>
  static public SaveSailSymbol FindSailSave(int sailUID, SaveSailSymbol[] saveSymbols)
  {
    if (saveSymbols == null)
      return null;
    for (int i = 0; i < saveSymbols.Length; i++)
      if (saveSymbols[i].sailUID == sailUID)
        return saveSymbols[i];
    return null;
  }

  static public SaveSailSymbol FindSailSave(int sailUID, List<SaveSailSymbol> saveSymbols)
  {
    if (saveSymbols == null)
      return null;
    for (int i = 0; i < saveSymbols.Count; i++)
      if (saveSymbols[i].sailUID == sailUID)
        return saveSymbols[i];
    return null;
  }

  static public int FindSailSaveIndex(int sailUID, SaveSailSymbol[] saveSymbols)
  {
    if (saveSymbols == null)
      return -1;
    for (int i = 0; i < saveSymbols.Length; i++)
      if (saveSymbols[i].sailUID == sailUID)
        return i;
    return -1;
  }

  static public int FindSailSaveIndex(int sailUID, List<SaveSailSymbol> saveSymbols)
  {
    if (saveSymbols == null)
      return -1;
    for (int i = 0; i < saveSymbols.Count; i++)
      if (saveSymbols[i].sailUID == sailUID)
        return i;
    return -1;
  }

  /// <summary>
  /// Walks from go up to the ship and joins names with "/", root side first, leaving out the ship's
  /// own name. go must be the ship or lie beneath it; the ship itself gives an empty string. A
  /// RigElement node is named as its original name, then "|segment|level" using the enum names.
  /// </summary>
  static public string GetChildNamePath(Ship ship, GameObject go)
  {
    string path = string.Empty;
    for (Transform xform = go.transform; xform != ship.transform; xform = xform.parent)
    {
      string pname = null;
      RigElement element = xform.gameObject.GetComponent(typeof(RigElement)) as RigElement;
      if (element)
      {
        pname = element.GetOrgName();
        pname += ("|" + element.segment.ToString() + "|" + element.level.ToString());
      }
      else
        pname = xform.gameObject.name;
      if (path.Length > 0)
        path = pname + "/" + path;
      else
        path = pname;
    }
    return path;
  }

  static public List<SailElementInfo> InitPaintSailsElements(Ship ship)
  {
    int i = 0;
    List<SailElementInfo> list = new List<SailElementInfo>();
    // Passing true includes inactive children.
    Component[] rigElements = ship.gameObject.GetComponentsInChildren(typeof(RigElement), true);
    foreach (RigElement element in rigElements)
    {
      // A frontsail is only logged; the type check below then skips it.
      if (element.type == RigType.frontsail)
        Debug.LogError("frontsail");
      if (element.type != RigType.sail)
        continue;
      if (element.sailType != SailType.square && element.sailType != SailType.trapez)
        continue;
      SailElementInfo sailinfo = new SailElementInfo();
      sailinfo.rig = element;
      sailinfo.path = GetChildNamePath(ship, element.gameObject);
      // prior = (segment << 8) + level, so segment 2 with level 1 gives 513;
      // FillPaintSailsElements sorts by this key.
      sailinfo.prior = (int)element.segment;
      sailinfo.prior <<= 8;
      sailinfo.prior += (int)element.level;
      sailinfo.uid = -1;
      sailinfo.canAutoPaint = false;
      // Insertion by path, ignoring case; an entry goes before the first greater path, so equal
      // paths keep discovery order.
      for (i = 0; i < list.Count; i++)
        if (string.Compare(sailinfo.path, list[i].path, System.StringComparison.OrdinalIgnoreCase) < 0)
          break;
      if (i < list.Count)
        list.Insert(i, sailinfo);
      else
        list.Add(sailinfo);
    }

    // uid becomes the position in path order.
    for (i = 0; i < list.Count; i++)
      list[i].uid = i;
    return list;
  }

  /// <summary>
  /// Changes canAutoPaint and uid on the objects returned by the ship and returns a new list of
  /// them.
  /// </summary>
  static public List<SailElementInfo> FillPaintSailsElements(Ship ship, bool all)
  {
    int i = 0;
    List<SailElementInfo> src = ship.GetAllPaintSailElements();
    if (src.Count == 0)
      return src;
    int count = 0;

    for (i = 0; i < src.Count; i++)
      src[i].canAutoPaint = false;

    // Stages pick fore-mast deck sails, then main-mast deck sails, then fore-mast first-level
    // sails only if nothing was picked. The cap of two spans all stages, so two fore deck sails
    // leave the main mast unpicked. uid is reset to the index before the cap check, so every entry
    // gets one.
    for (int stage = 0; stage < 3; stage++)
    {
      for (i = 0; i < src.Count; i++)
      {
        src[i].uid = i;
        if (count >= 2)
          continue;
        if (src[i].canAutoPaint)
          continue;
        switch (stage)
        {
          case 0:
            if (src[i].rig.segment == RigSegment.fore_mast && src[i].rig.level == RigLevel.deck)
            {
              src[i].canAutoPaint = true;
              count++;
            }
            break;

          case 1:
            if (src[i].rig.segment == RigSegment.grot_mast && src[i].rig.level == RigLevel.deck)
            {
              src[i].canAutoPaint = true;
              count++;
            }
            break;

          case 2:  // front if not
            if (count == 0 && src[i].rig.segment == RigSegment.fore_mast && src[i].rig.level == RigLevel.first)
            {
              src[i].canAutoPaint = true;
              count++;
            }
            break;
        }
      }
      if (count >= 2)
        break;
    }

    // if fail
    if (count == 0)
      src[0].canAutoPaint = true;

    // Entries without a rig are dropped; the rest, or only the marked ones, are insertion-sorted
    // by prior ascending, and ties keep src order.
    List<SailElementInfo> dest = new List<SailElementInfo>();
    for (i = 0; i < src.Count; i++)
    {
      if (src[i].rig == null)
        continue;

      if (all || src[i].canAutoPaint)
      {
        int j;
        for (j = 0; j < dest.Count; j++)
          if (src[i].prior < dest[j].prior)
            break;
        if (j < dest.Count)
          dest.Insert(j, src[i]);
        else
          dest.Add(src[i]);
      }
    }
    src = dest;

    return src;
  }

  /// <summary>
  /// Linear search by uid; returns null if none matches.
  /// </summary>
  static public SailElementInfo FindPaintSailsElement(int sailUID, List<SailElementInfo> list)
  {
    for (int i = 0; i < list.Count; i++)
      if (sailUID == list[i].uid)
        return list[i];
    return null;
  }

}
