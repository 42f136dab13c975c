/*
 * Shows the renderer and box collider while Player.task and subTask match the set values, checking
 * every half second, optionally only in base or town and never during a screen fade. While shown,
 * the object can pulse in scale.
 */
using System;

[Serializable]
public class ShowWhenTask : UnityEngine.MonoBehaviour
{
    public eTask task;

    public int subTask;

    public bool townOnly;

    public bool pulse = true;

    private float time;

    private UnityEngine.Vector3 scale;

    private UnityEngine.BoxCollider box;

    private float timer;

    private bool visible;

    private UnityEngine.Renderer r;

    public override void Awake()
    {
        scale = transform.localScale;
        box = (UnityEngine.BoxCollider)GetComponent(typeof(UnityEngine.BoxCollider));
        r = GetComponent<UnityEngine.Renderer>();
        // Stays hidden until the first check, which comes after half a second of game time because
        // time starts at 0.
        r.enabled = false;
        if (box)
        {
            box.enabled = false;
        }
    }

    public override void Update()
    {
        if (time + 0.5f < UnityEngine.Time.time)
        {
            time = UnityEngine.Time.time;
            visible = Player.task == (int)task && Player.subTask == subTask;
            if (townOnly && !Player.IsInBaseOrTown())
            {
                visible = false;
            }
            if (MUI_Fade.IsFading())
            {
                visible = false;
            }
            r.enabled = visible;
            // The collider follows the renderer, so a hidden object takes no collider hits.
            if (box)
            {
                box.enabled = visible;
            }
        }
        if (pulse && visible)
        {
            if (UnityEngine.Time.timeScale > 0)
            {
                timer += UnityEngine.Time.deltaTime * 3f / UnityEngine.Time.timeScale;
            }
            transform.localScale = scale * (1.1f + 0.2f * UnityEngine.Mathf.Sin(timer));
        }
    }

    public override void Main()
    {
    }
}
