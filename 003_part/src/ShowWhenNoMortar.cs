/*
 * Shows the renderer while Player.task is 27, the player is in base or town, and a ship exists
 * without the mortar1 upgrade, checking every 1.5 seconds and optionally pulsing its scale.
 */
using System;

[Serializable]
public class ShowWhenNoMortar : UnityEngine.MonoBehaviour
{
    public bool pulse = true;

    private float time;

    private UnityEngine.Vector3 scale;

    private float timer;

    private UnityEngine.Renderer r;

    private bool show;

    public override void Awake()
    {
        scale = transform.localScale;
        r = GetComponent<UnityEngine.Renderer>();
        r.enabled = false;
        time = UnityEngine.Time.time;
    }

    public override void Update()
    {
        if (time + 1.5f < UnityEngine.Time.time)
        {
            time = UnityEngine.Time.time;
            show = false;
            if (Player.task == 27 && Player.IsInBaseOrTown() && ShipControl.GetShip() && !ShipControl.GetShip().manifest.upgrade.Has((int)eUpgrade.mortar1))
            {
                show = true;
            }
            r.enabled = show;
        }
        if (pulse && show)
        {
            if (UnityEngine.Time.timeScale > 0)
            {
                // Dividing by timeScale cancels the game speed, so the pulse keeps one pace, and
                // at timeScale 0 it freezes.
                timer += UnityEngine.Time.deltaTime * 3f / UnityEngine.Time.timeScale;
            }
            // The scale swings between 0.9 and 1.3 times the original.
            transform.localScale = scale * (1.1f + 0.2f * UnityEngine.Mathf.Sin(timer));
        }
    }

    public override void Main()
    {
    }
}
