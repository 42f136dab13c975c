/// <summary>
/// At Start, deactivates its own object if PlayerPrefs already holds the key named by keyID.
/// </summary>
[System.Serializable]
public class MUI_HideWhenKeyPresent : UnityEngine.MonoBehaviour
{
    public string keyID = "Offer3";
    public MUI_HideWhenKeyPresent()
    {
    }

    public virtual void Start()
    {
        if (UnityEngine.PlayerPrefs.HasKey(keyID)) this.gameObject.SetActive(false);
    }
}
