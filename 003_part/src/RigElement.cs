/*
 * Describes one rig part by segment, level, type and sail type with indexed hook transforms, and
 * attaches it to the RigBuilder above it. Start climbs the hierarchy to find that builder. It
 * removes itself if no builder is found, or destroys its object if a required upgrade is absent.
 * Otherwise it hides its hooks and registers, then one frame later reparents under the element
 * that GetParent picks. The Is methods are the matching rules the builder uses for parenting and
 * for finding rope ends.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RigElement : MonoBehaviour
{
	public RigSegment segment;
	public RigLevel level;
	public RigType type;
	public SailType sailType;	
    /// <summary>
    /// Indexed by casting a RopeHook to int; entries may be null or the array shorter than the
    /// enum, which GetHook and IsEqualHook check.
    /// </summary>
    public Transform[] hook;
	public eUpgrade upgrade = eUpgrade.none;	
	private RigBuilder rb;	
	/// <summary>
	/// Captured in Awake, before Start may rename the object to x, so GetOrgName keeps returning
	/// the first name.
	/// </summary>
	private string orgName = string.Empty;

	
    public virtual void Awake()
    {
        orgName = gameObject.name;

    }
	public virtual IEnumerator Start()
	{
		// find rb
		Transform parent = transform;

		// The search starts at the parent, so a RigBuilder on this same object is not found.
		while (parent && !rb){
			parent = parent.parent;
			if (parent)
				rb = (RigBuilder)parent.GetComponent(typeof(RigBuilder));
		}

        if (!parent || !rb)
		{
			Destroy(this);
			yield break;
		}

		if (upgrade != eUpgrade.none){
			// find Ship and manifest
			Ship ship = null;
			parent = rb.transform;
			while (parent && !ship){
				parent = parent.parent;
				if (parent)
					ship = (Ship)parent.GetComponent(typeof(Ship));
			}
			
			// The Ship search starts above the builder, and the element is kept only if that
			// ship's manifest lists this upgrade.
			if (!ship || !ship.manifest.upgrade.Has((int)upgrade))
			{				
                Destroy(gameObject);
				yield break;
			}			
		}				
		if (hook !=null)
		foreach(Transform t in hook) if (t) t.gameObject.SetActive(false);
			
		rb.Register(this);		
		// Waits one frame so the builder's table holds the other parts before a parent is looked
		// up.
		yield return null;
		RigElement parentRE = rb.GetParent(this);		
		if (parentRE)
		{	
			if (transform.parent != parentRE.transform)	
				transform.parent = parentRE.transform;			
		}
		
		switch (type)
		{
		case RigType.yard:
		case RigType.sail:
		case RigType.backyard:
		case RigType.frontsail:
		case RigType.flag:
            gameObject.name = "x";
                break;
		}
        
	}



    public Transform GetHook(RopeHook i)
    {
        return ((int)i < hook.Length) ? hook[(int)i] : null;
    }
    // is child
	public virtual bool  IsParentOf(RigElement r)
	{
		// Parts with a sail type are never parents. A mast parents the next-level mast of its
		// segment, a fok sail at its own level, and any other non-sail part at its level. A yard
		// parents square or trapez sails at its level, and a backyard parents gafel or latin
		// sails.
		if (sailType != SailType.none)
			return false;			
		if (segment != r.segment) return false;
		bool b = false;
		switch (type)
		{
		case RigType.mast:
			if (r.type == RigType.mast){		// find neighbor
				if (r.level == level + 1) b = true;
			} else {
				if (level != r.level) break;			// different levels
				if (r.type == RigType.sail){			// sail
					if (r.sailType == SailType.fok) b = true;		// for fok
				} else
					b = (level == r.level);											// element
			}							
			break;			
		case RigType.yard:	// parent of sail
			if (r.type == RigType.sail) if (level == r.level) if (r.sailType == SailType.square || r.sailType == SailType.trapez) b = true;
			break;
		case RigType.backyard:	// parent of sail
			if (r.type == RigType.sail) if (level == r.level) if (r.sailType == SailType.gafel || r.sailType == SailType.latin) b = true;
			break;
						
		}
		return b;
	}

	public virtual bool  IsEqualHook(RigSegment s1, RigLevel l1, RigType t1, RopeHook h1)
	{
		return (s1 == segment && l1 == level && t1 == type && hook != null && hook.Length > (int)h1 && hook[(int)h1] != null);
	}
	
	public virtual bool IsEqual(RigSegment s1, RigLevel l1, RigType t1, SailType st)
	{
		if (s1 == segment)
			if (l1 == level)
				if (t1 == type)
					if (st == sailType)
						return true;
		return false;		
	}
	
	public virtual string GetOrgName()
	{
		return orgName;
	}
	

}
