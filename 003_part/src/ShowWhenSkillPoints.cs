/*
 * Every half second, shows the renderer only while the player is in base or town with at least one
 * skill point, and keeps it hidden for the first half second.
 */
using System;

[Serializable]
public class ShowWhenSkillPoints : UnityEngine.MonoBehaviour
{
    public float time;

    private UnityEngine.Renderer r;

    public override void Awake()
    {
        time = UnityEngine.Time.time + 0.5f;
        r = GetComponent<UnityEngine.Renderer>();
        r.enabled = false;
    }

    public override void Update()
    {
        if (time <= UnityEngine.Time.time)
        {
            time = UnityEngine.Time.time + 0.5f;
            if (!Player.IsInBaseOrTown() || Player.GetSkillPoints() < 1)
            {
                r.enabled = false;
            }
            else
            {
                r.enabled = true;
            }
        }
    }

    public override void Main()
    {
    }
}
