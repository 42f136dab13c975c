using UnityEngine;

[System.Serializable]
// show port names on north. Requires mesh at origin with it's center at -Y
public class PortName : MonoBehaviour {
	public TextMesh text;
	public Transform bkg;
	private string[] monthText = {"I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII"};

	public void Start() {
		
		//fix date to 126 beginning of day day
		int d = Player.day + 78;//78=timeYear/2+timeMonth
		int y = 1768 + d / 360; //1768 - год основания порта Нью Провиденс
		int m = (d / 30) % 12;
		d = (d % 30) + 1;
		text.text = d+" "+monthText[m]+" "+y+"\n";
					
        Location l = Map.GetLocation(Player.area);
        if(!l) Debug.LogError("Cant find area "+Player.area);
        // A hidden town is shown as a hidden port only when its minTask is not unavailable.
        if(l) if(l.hiddenTown && l.minTask!=eTask.unavailable) text.text += Trl.Get("tHiddenPort")+" "+l.GetName();
        	else if(l.type == eLoc.town) text.text += Trl.Get("tPortOf")+" "+l.GetName();
        	else text.text += l.GetName();
        
		// resize bkg
        Vector3 size = text.GetComponent<Renderer>().bounds.size / MUI_data.scale;
		// Pads the text bounds, converted out of UI scale, by 0.5 in width and 0.2 in height.
		bkg.localScale = new Vector3(size.x + 0.5f , size.y + 0.2f, 1);
		Vector3 pos = bkg.position;
		pos.x = transform.position.x + text.GetComponent<Renderer>().bounds.size.x /2;
		bkg.position = pos;
	}
}
