/*
 * On Start, passes the configured value for key to each SetUrl method on this GameObject.
 */
using System;

[Serializable]
public class SetUrlFromGameConfig : UnityEngine.MonoBehaviour
{
    public string key;
    
    public virtual void Start()
    {
        gameObject.SendMessage("SetUrl", GameConfig.GetConfigValue(key));
    }
}
