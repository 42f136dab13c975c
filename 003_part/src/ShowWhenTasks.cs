/*
 * Shows the renderer and optional box collider when Player.task equals any entry in the task
 * array, and an empty array never shows them. Both are updated together every half second, then
 * the scale pulses while shown.
 */
using System;

[Serializable]
public class ShowWhenTasks : UnityEngine.MonoBehaviour
{
    public eTask[] task;

    public bool townOnly;

    public bool pulse = true;

    private float time;

    private UnityEngine.Vector3 scale;

    private UnityEngine.BoxCollider box;

    private float timer;

    private UnityEngine.Renderer r;

    private bool show;

    public override void Awake()
    {
        scale = transform.localScale;
        box = (UnityEngine.BoxCollider)GetComponent(typeof(UnityEngine.BoxCollider));
        r = GetComponent<UnityEngine.Renderer>();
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
            show = false;
            int i = 0;
            eTask[] tasks = task;
            int count = tasks.Length;
            while (i < count)
            {
                if (Player.task == (int)tasks[i])
                {
                    show = true;
                    break;
                }
                i++;
            }
            // With task 16, a parent object named CargoShop and Player.area 0, the object stays
            // hidden even though the task matched.
            if (show && Player.task == 16 && transform.parent && transform.parent.gameObject.name == "CargoShop" && Player.area == 0)
            {
                show = false;
            }
            if (townOnly && !Player.IsInBaseOrTown())
            {
                show = false;
            }
            // A fade hides the object whatever the checks above decided.
            if (MUI_Fade.IsFading())
            {
                show = false;
            }
            r.enabled = show;
            if (box)
            {
                box.enabled = show;
            }
        }
        if (!pulse || !show)
        {
            return;
        }
        if (UnityEngine.Time.timeScale > 0)
        {
            // Dividing by timeScale keeps the pulse speed independent of game speed, and the scale
            // ranges from 0.9 to 1.3 of the original.
            timer += UnityEngine.Time.deltaTime * 3f / UnityEngine.Time.timeScale;
        }
        transform.localScale = scale * (1.1f + 0.2f * UnityEngine.Mathf.Sin(timer));
    }

    public override void Main()
    {
    }
}
