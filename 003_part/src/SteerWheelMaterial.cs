/*
 * Each frame it shows the second material in mat on a mobile platform with mobile controls
 * switched on, and the first material otherwise, so mat needs at least two entries.
 */
using System;

[Serializable]
public class SteerWheelMaterial : UnityEngine.MonoBehaviour
{
    public UnityEngine.Material[] mat;
    private UnityEngine.Renderer r;

    public SteerWheelMaterial()
    {
    }

    public virtual void Awake()
    {
        r = GetComponent<UnityEngine.Renderer>();
        return;
    }

    public virtual void Update()
    {
        int index;
        if (Platform.mobile && MUI_data.Get(eCheck.mobile_controls)) index = 1; else index = 0;
        // Comparing first means the shared material is written only when the choice changes.
        if (r.sharedMaterial != mat[index])
        {
            r.sharedMaterial = mat[index];
        }
        return;
    }

    public virtual void Main()
    {
    }
}
