/*
 * Keeps a gold text field and a slider in sync, with the slider storing a 0..1 fraction of the
 * player's gold in shared MUI_data, and hands the rounded amount to the gift giver window.
 */
using UnityEngine;

[System.Serializable]
public class Window_Gift_SelectGold : MonoBehaviour {
	
	public MUI_InputText inputValue;
	public MUI_Slider sliderValue;
	public GameObject buttonClose;

	public Window_GiftGiver windowGiftGiver;
	protected string prevInputValue;
	
    public virtual void OnEnable()
    {
		sliderValue.SetValChangedCallback ( OnSliderChangedVal );

		// Starts at half the balance, or zero when there is no gold.
		if(Player.GetGold() > 0)
			MUI_data.SetFloat(eSlider.GIFT_GOLD_SELECT,0.5f);
		else
			MUI_data.SetFloat(eSlider.GIFT_GOLD_SELECT,0);

		sliderValue.gameObject.SendMessage("UpdateSquarePos", SendMessageOptions.DontRequireReceiver);
		UpdateInputFromSlider();
    }

    public virtual int UpdateInputFromSlider()
    {
		// Rounds to the nearest coin, so a typed amount comes back as typed; the value never
		// exceeds the balance while the slider stays in 0..1.
		int iVal = Mathf.RoundToInt(MUI_data.GetFloat(eSlider.GIFT_GOLD_SELECT)*(float)Player.GetGold());
		inputValue.text = iVal.ToString();
		prevInputValue = inputValue.text;

		return iVal;
    }

	
	public virtual void OnSliderChangedVal ( MUI_Slider sl, float oldVal, float val )
    {
		UpdateInputFromSlider();
    }
	
	public virtual void UpdateSliderFromInput()
	{
		int iVal;
		// Empty text is left alone so the field can be cleared while typing; unparsable text is
		// reset from the slider.
		if (inputValue.text.Length == 0) return;
		
		if (int.TryParse(inputValue.text, out iVal))
		{
			if (iVal < 0)
			{
				iVal = 0;
				inputValue.text = iVal.ToString();
				prevInputValue = inputValue.text;
			}
			else if (iVal > Player.GetGold())
			{
				iVal = Player.GetGold();
				
				inputValue.text = iVal.ToString();
				prevInputValue = inputValue.text;
			}

			float fVal = (float)iVal;
			// Skipped at zero gold to avoid dividing by zero; e.g. 30 typed with 120 gold sets the
			// slider to 0.25.
			if(Player.GetGold() > 0)
			{
				MUI_data.SetFloat( eSlider.GIFT_GOLD_SELECT, fVal / Player.GetGold() ); 
				sliderValue.gameObject.SendMessage("UpdateSquarePos", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
			UpdateInputFromSlider();
	}

	public virtual void Update()
	{
		// Polls the text each frame, since no edit callback is registered for the input field.
		if (inputValue.text != prevInputValue)
		{
			prevInputValue = inputValue.text;
			UpdateSliderFromInput();
		}
	}


	public virtual void OnShowGiftGiverWindow()
	{
		int iGold = UpdateInputFromSlider();
		windowGiftGiver.SetGivingGold( iGold );
	}
}
