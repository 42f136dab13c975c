/// <summary>
/// Switches a legacy Animation between idle and walk clips. Awake caches the component so that
/// Start can double walk playback speed and settle into idle.
/// </summary>
[System.Serializable]
public class AnimatedSailor : UnityEngine.MonoBehaviour
{
    private UnityEngine.Animation anim;
    public AnimatedSailor()
    {
    }

    public virtual void Awake()
    {
        anim = this.GetComponent<UnityEngine.Animation>();
    }

    public virtual void Start()
    {
        anim["walk"].speed = 2.0f;
        Stop();
    }

    public virtual void Stop()
    {
        anim.CrossFade("idle", 0.3f);
    }

    public virtual void Walk()
    {
        anim.CrossFade("walk", 0.1f);
    }
}
