using UnityEngine;

/// <summary>
/// Pokud splněnu uroveň detailu, tak se schovají sousední "buchty" pro optimalizaci
/// </summary>
[System.Serializable]
public class LOD : MonoBehaviour
{
	private bool hidden;
	private Renderer r;

	// Use this for initialization
	public virtual void Start()
	{

		// MergeMesh must exist before the message is sent, or SendMessage finds no receiver.
		if (!this.GetComponent(typeof(MergeMesh))) this.gameObject.AddComponent(typeof(MergeMesh));
		this.gameObject.SendMessage("MergeMeshNow");
		
		//destroy all childs
		foreach (Transform child in this.transform)
		{
			Destroy(child.gameObject, 0.1f);
		}

		r = GetComponent<Renderer>();
	}    

	public virtual void HideChilds()
	{        
		hidden = true;

		r.enabled = false;
		
	}

	public virtual void ShowChilds()
	{        
		hidden = false;

		r.enabled = true;
		
	}

	// Update is called once per frame
	public virtual void Update()
	{                
		// True means hide; the checks below act only when this differs from the current state.
		bool state = CameraMovement.LOD2(transform.position);

		if (hidden == true && state == false) ShowChilds();

		if (hidden == false && state == true) HideChilds();
		
	}

	public virtual void Main()
	{

	}
}
