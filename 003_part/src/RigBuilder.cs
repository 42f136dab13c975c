/*
 * Collects rig parts that register themselves at startup, then connects their hook points with
 * ropes through a RopesBuilder on the same object and finally merges the meshes. Awake allocates a
 * 256-slot table, and each RigElement fills the first free slot from its own Start. This Start
 * waits two frames so those registrations land before the table is trimmed to its filled prefix.
 * BuildRopes then finds each rope end by segment, level, type and hook index, skips any rope whose
 * two ends are not both found, and moves fore sails onto the ropes it adds. After one more frame a
 * MergeMesh component is ensured and told to merge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable]
public class RigBuilder : MonoBehaviour
{
	/// <summary>
	/// Multiplies every rope width passed to AddLine and AddLineAndFok before it reaches
	/// RopesBuilder.
	/// </summary>
	public float ropeWidthScale = 1;
	/// <summary>
	/// Registration table, filled from the front by Register and then replaced in Start by an array
	/// holding only the leading non-null entries, so its length equals the number of parts
	/// registered before the trim.
	/// </summary>
	public RigElement[] part;
	private RopesBuilder ropesBuilder;
	
	    public virtual void Awake()
	{		
            // Fixed capacity: once all 256 slots are taken, a further Register call finds no empty
            // slot and is only logged.
            part = new RigElement[256];
	}

    public virtual IEnumerator Start()
    {
	 	// Two frames give every RigElement's Start time to find this builder and call Register
	 	// before the table is trimmed.
	 	yield return null;
		yield return null;
				
						{
				RigElement[] registered = part;
				
			
							
						int i = 0;
						for(;
						i < part.Length;
						++i)
						{
							// The count stops at the first empty slot; Register fills slots in
							// order, so with five parts registered i ends at 5.
							if(part[i] == null)
							{							
								break;							
							}	
						}
						// The new array of length i then receives the first i references from the
						// old table.
						part = new RigElement[i];						
						
						
						
							
						int j = 0;
						for(;
						j < part.Length;
						++j)
						{
							part[j] = registered[j];							
						}
								}
		
		// Looked up before BuildRopes, which uses it without a check, so a RopesBuilder must be on
		// this same GameObject.
		ropesBuilder = (RopesBuilder)gameObject.GetComponent(typeof(RopesBuilder));
		
		BuildRopes();
		
		// Waits one frame after the ropes are added and before the mesh merge.
		yield return null;
		if (!GetComponent(typeof(MergeMesh)))
			gameObject.AddComponent(typeof(MergeMesh));
		// SendMessage reaches the MergeMesh added above, along with any other component on this
		// object that has a MergeMeshNow method.
		gameObject.SendMessage("MergeMeshNow");
	
	
	}

    public virtual void  Register(RigElement r)
    {
        if (part == null)
        {
            Debug.Log("part==null");
        }
        else
        {
						// Takes the first slot that is null or holds a destroyed object, since
						// Unity's bool conversion treats both as false.
						for (int i = 0; i < part.Length; i++)
						{
								if (!part[i])
								{
									part[i] = r;
									return;
								}
						}
                Debug.Log("part not registered "+r);
            }
    }

	
    /// <summary>
    /// Linear scan returning the first registered element whose IsParentOf accepts r, or null if
    /// none does; empty or destroyed slots are skipped.
    /// </summary>
    public virtual RigElement GetParent(RigElement r)
    {
        foreach (RigElement o in part){
            if (o) if(o.IsParentOf(r)) return o;
        }
        return null;
    }
	

	public virtual void AddLine(RigSegment s1, RigLevel l1, RigType t1, RopeHook h1,
			RigSegment s2, RigLevel l2, RigType t2, RopeHook h2, float width, bool dynamic)
	{
		Transform r1 = FindHook(s1, l1, t1, h1);
		Transform r2 = FindHook(s2, l2, t2, h2);
		// A missing end, such as a part destroyed by its upgrade check, drops this rope without
		// any message.
		if (!r1 || !r2) return;		
		ropesBuilder.AddRope(r1, r2, width*ropeWidthScale, dynamic);
	}
	
	public virtual void AddLineAndFok(
			RigSegment s1, RigLevel l1, RigType t1, RopeHook h1,
			RigSegment s2, RigLevel l2, RigType t2, RopeHook h2, 
			float width, float pos)
	{
		Transform r1 = FindHook(s1, l1, t1, h1);		
		Transform r2 = FindHook(s2, l2, t2, h2);		
		if (!r1 || !r2) return;		
		ropesBuilder.AddRope(r1, r2, width*ropeWidthScale, false);
		// After the rope is added, the fok sail at the first end's segment and level is moved onto
		// it.
		RigElement re = FindElement(s1, l1, RigType.sail, SailType.fok);
		if (!re) return;
		// Interpolates between the two ends with pos as the weight of r1: with pos 0.052 the sail
		// sits 5.2% of the way from r2 toward r1.
		Vector3 v1 = r1.position*pos + r2.position*(1-pos);		
		re.transform.position = v1;
		// Turns the sail to face the first hook.
		re.transform.LookAt(r1);
	}
	
	public virtual Transform FindHook(RigSegment s1, RigLevel l1, RigType t1, RopeHook h1)
	{
		foreach (RigElement o in part){
				// The first matching element wins; IsEqualHook has already checked that hook index
				// h1 exists and is not null.
				if(o && o.IsEqualHook(s1, l1, t1, h1))return o.hook[(int)h1].transform;
		}
        return null;
	}
	
	public virtual RigElement FindElement(RigSegment s1, RigLevel l1, RigType t1, SailType st)
	{
		foreach (RigElement o in part)
		{
            if (o && o.IsEqual(s1, l1, t1, st)) return o;
		}
        return null;
	}
	
	public virtual void BuildRopes()
	{
            // Every rope below is added between RegisterStart and RegisterEnd.
            ropesBuilder.RegisterStart();
            
            // fore mast
            AddLineAndFok(RigSegment.fore_mast, RigLevel.first, RigType.mast, RopeHook.bottom,
					RigSegment.bow, RigLevel.deck, RigType.mast, RopeHook.center, 0.06f, 0.052f);                                        
                   
            AddLineAndFok(RigSegment.fore_mast, RigLevel.second, RigType.mast, RopeHook.bottom,
					RigSegment.bow, RigLevel.deck, RigType.mast, RopeHook.top, 0.05f, 0.1f);                                        
                                                           
            AddLineAndFok(RigSegment.fore_mast, RigLevel.third, RigType.mast, RopeHook.bottom,
					RigSegment.bow, RigLevel.first, RigType.mast, RopeHook.center, 0.04f, 0.2f);
            
            AddLineAndFok(RigSegment.fore_mast, RigLevel.fourth, RigType.mast, RopeHook.bottom,
					RigSegment.bow, RigLevel.first, RigType.mast, RopeHook.top, 0.03f, 0.3f);
            
            // The Ship is looked up on this builder's grandparent; without it, or without its
            // manifest, the extra fore line below is not added.
            Ship htmp = null;
            if (transform.parent)
                if (transform.parent.parent)
                { 
                    htmp = (Ship)transform.parent.parent.gameObject.GetComponent(typeof(Ship));
                    if (htmp)
                        if (htmp.manifest != null)
                        {
                            // Only a manifest with typeID 2781 gets this extra fore line.
                            if(htmp.manifest.typeID == 2781)
                                AddLineAndFok(RigSegment.fore_mast, RigLevel.first, RigType.mast, RopeHook.top,
					                    RigSegment.bow, RigLevel.first, RigType.mast, RopeHook.center, 0.06f, 0.15f);
                        }
                }

            
            // Links segment i+1 to segment i for i from 0 to 2; the inner sail lines run for j
            // from 1 to 3, at levels deck+1 to deck+3, with widths 0.05, 0.04 and 0.03.
            for (int i=0; i<3; i++)
            {
                // shrouds 
                AddLineAndFok(RigSegment.bow +i + 1, RigLevel.deck, RigType.mast, RopeHook.top,
					RigSegment.bow +i, RigLevel.deck, RigType.mast, RopeHook.center, 0.06f, 0.15f);                                        
            

                // sails
                for (int j=1; j<4; j++)
					AddLineAndFok(RigSegment.bow +i + 1, RigLevel.deck +j, RigType.mast, RopeHook.top,
						RigSegment.bow +i, RigLevel.deck +j, RigType.mast, RopeHook.bottom, 0.06f-j*(0.01f), 0.15f);                                        			
			}
			
            // Dynamic lines from the mast to the deck-level sail, here on bow+2 and next on the
            // fore mast segment.
            AddLine(RigSegment.bow + 2, RigLevel.deck, RigType.mast, RopeHook.bottom,
					RigSegment.bow + 2, RigLevel.deck, RigType.sail, RopeHook.center, 0.03f, true);
					

			AddLine(RigSegment.fore_mast, RigLevel.deck, RigType.mast, RopeHook.center,
					RigSegment.fore_mast, RigLevel.deck, RigType.sail, RopeHook.center, 0.03f, true);


            
			// other           
            for (int i=0; i<4; i++)
            {            
             // For each segment from bow to bow+3, both first-level yard ends and the mast top are
             // tied to the top of the deck-level backyard.
             AddLine(RigSegment.bow + i, RigLevel.first, RigType.yard, RopeHook.right,
					RigSegment.bow + i, RigLevel.deck, RigType.backyard, RopeHook.top, 0.03f, true);                    
             AddLine(RigSegment.bow + i, RigLevel.first, RigType.yard, RopeHook.left,
					RigSegment.bow + i, RigLevel.deck, RigType.backyard, RopeHook.top, 0.03f, true);                                         
             AddLine(RigSegment.bow + i, RigLevel.first, RigType.mast, RopeHook.top,
					RigSegment.bow + i, RigLevel.deck, RigType.backyard, RopeHook.top, 0.04f, true);                
             // This line ties the backyard's top hook to its own bottom hook.
             AddLine(RigSegment.bow + i, RigLevel.deck, RigType.backyard, RopeHook.top,
					RigSegment.bow + i, RigLevel.deck, RigType.backyard, RopeHook.bottom, 0.04f, true);

            // shrouds || backyard
            for (int j=0; j<4; j++)
            {
                // Yard ends at each level j run to the mast bottom of the next segment at the same
                // level; for i=3 that is bow+4, and if no element matches, the rope is skipped.
                AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.yard, RopeHook.right,
					RigSegment.bow + i + 1, RigLevel.deck +j, RigType.mast, RopeHook.bottom, 0.03f, true);

                AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.yard, RopeHook.left,
					RigSegment.bow + i + 1, RigLevel.deck +j, RigType.mast, RopeHook.bottom, 0.03f, true);

                        // Static lines run from the deck-level shrouds' side hooks to the mast top
                        // at each level j.
                        AddLine(RigSegment.bow + i, RigLevel.deck, RigType.shrouds, RopeHook.right,
						    RigSegment.bow + i, RigLevel.deck +j, RigType.mast, RopeHook.top, 0.03f, false);

					AddLine(RigSegment.bow + i, RigLevel.deck, RigType.shrouds, RopeHook.left,
						    RigSegment.bow + i, RigLevel.deck +j, RigType.mast, RopeHook.top, 0.03f, false);
          

               // hard balestron lina
                if (j > 0)
                if (i>0)
                { 
                    // Each else pairs with the nearest if: j>0 and i>0 runs this pair, j>0 and i=0
                    // runs the single line after it, and the outer else covers j=0.
                    AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.sail, RopeHook.bottom,
						RigSegment.bow + i -1, RigLevel.deck +j -1, RigType.mast, RopeHook.center, 0.03f, true);

               // Sail top goes to the centre of its own segment's mast one level lower, so j=2
               // ties to deck+1.
               AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.sail, RopeHook.top,
						RigSegment.bow + i, RigLevel.deck +j -1, RigType.mast, RopeHook.center, 0.03f, true);
                }
                else
                    AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.sail, RopeHook.top,
						RigSegment.bow + i, RigLevel.deck, RigType.mast, RopeHook.bottom, 0.03f, true);
                else
                if (i > 0)
                {
                    // With j=0 and i>0 the sail's ends go to mast bottoms at the same level; j=0
                    // and i=0 gives the same single line as the i=0 case above.
                    AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.sail, RopeHook.bottom,
						RigSegment.bow + i -1, RigLevel.deck +j, RigType.mast, RopeHook.bottom, 0.03f, true);

                    AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.sail, RopeHook.top,
						RigSegment.bow + i, RigLevel.deck +j, RigType.mast, RopeHook.bottom, 0.03f, true);
                }
                else
                    AddLine(RigSegment.bow + i, RigLevel.deck +j, RigType.sail, RopeHook.top,
						RigSegment.bow + i, RigLevel.deck, RigType.mast, RopeHook.bottom, 0.03f, true);
            }
            }

            // Closes the batch opened by RegisterStart.
            ropesBuilder.RegisterEnd();
	}
	

}
