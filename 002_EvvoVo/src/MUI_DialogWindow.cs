using UnityEngine;

	/// <summary>
	/// << LAST CHANGE >> : v1.0
	/// </summary>
	
	/// Attach this script to a gameObject and call the public functions to show or hide new parts of your message box.
	
	/// For example, on call (!) ShowButton(1), the button number 1 will pop up in your message box.
	
	/// If you want to use different Dialog Windows in your scene (several dialogs at the same time),
	/// do not make your object "DontDestroyOnLoad" type.
	
	
public class MUI_DialogWindow : MonoBehaviour
{
	public TextMesh[] textMesh;
	public GameObject[] button;
	public GameObject picture;
	
	// ###################################################################################################
	
	void Start(){	
	}
	
	// ###################################################################################################
	
	void SetText0 (string text){ SetText(0, text); }
	void SetText1 (string text){ SetText(1, text); }
	void SetText2 (string text){ SetText(2, text); }
	void SetText3 (string text){ SetText(3, text); }
	
	void SetText (int index, string text){
		// An index out of range is ignored without any error.
		if (index >= 0 && index < textMesh.Length){
			textMesh[index].text = text;
			// DontRequireReceiver keeps text meshes that have no BreakNow handler from logging
			// errors.
			textMesh[index].gameObject.SendMessage("BreakNow", SendMessageOptions.DontRequireReceiver);		// automatic height
		}
	}
	
	void ShowButton (int index){
		if (index >= 0 && index < button.Length) {
			button[index].SetActive(true); }
	}     
	
	void HideButton (int index){
		if (index >= 0 && index < button.Length){
			button[index].SetActive(false);
		}
	}
	
	void SetPictureMaterial (Material mat){
		// The picture is optional; with none assigned this does nothing.
		if(picture){
			picture.GetComponent<Renderer>().material = mat;
		}
	}
}
