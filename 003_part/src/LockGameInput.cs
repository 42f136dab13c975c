/*
 * Counts how many enabled components currently ask for input keys or the camera to be locked, in
 * static counters shared across all instances. OnEnable adds one to each counter whose flag is set
 * and OnDisable takes one away, so the two static queries report a lock while any such component
 * is enabled. A shared click flag can override both locks at once. Flags should stay unchanged
 * while enabled, or OnDisable subtracts from a different counter than OnEnable added to.
 */
using UnityEngine; using System; using System.Collections; using System.Collections.Generic; using System.Linq; using System.IO; using System.Text; using UnityEngine.SceneManagement; using UnityEngine.Events; using System.Security.Cryptography; using UnityEngine.Purchasing;
using Object = UnityEngine.Object;
[Serializable]
public class LockGameInput : MonoBehaviour
{
    public bool lockInputKeys;
    public bool lockCamera;
    [NonSerialized]
    protected static int lockedInputKeysCounter;
    [NonSerialized]
    protected static int lockedCameraCounter;
    /// <summary>
    /// While true, both queries report unlocked even if the counters are above zero.
    /// </summary>
    [NonSerialized]
    protected static bool unlockedByClick;
    /// <summary>
    /// Both locks default on; values saved in the Inspector replace these.
    /// </summary>
    public LockGameInput()
    {
        this.lockInputKeys = true;
        this.lockCamera = true;
    }
    static LockGameInput()
    {
    }
    public static bool IsLockedInputKeys()
    {
        bool locked = LockGameInput.lockedInputKeysCounter > 0;
        if (locked)
        {
            locked = !LockGameInput.unlockedByClick;
        }
        return locked;
    }
    public static bool IsLockedCamera()
    {
        bool locked = LockGameInput.lockedCameraCounter > 0;
        if (locked)
        {
            locked = !LockGameInput.unlockedByClick;
        }
        return locked;
    }
    public static void SetUnlockedByClick(bool unlocked)
    {
        LockGameInput.unlockedByClick = unlocked;
    }
    public virtual void OnEnable()
    {
        if (this.lockInputKeys)
        {
            LockGameInput.lockedInputKeysCounter++;
        }
        if (this.lockCamera)
        {
            LockGameInput.lockedCameraCounter++;
        }
    }
    public virtual void OnDisable()
    {
        if (this.lockInputKeys)
        {
            LockGameInput.lockedInputKeysCounter--;
            // Clamps at zero so an unmatched disable cannot leave the lock stuck off, for example
            // a count of 0 becoming -1 is reset to 0 and logged.
            if (LockGameInput.lockedInputKeysCounter < 0)
            {
                LockGameInput.lockedInputKeysCounter = 0;
                Debug.LogError("lockedInputKeysCounter - Something wrong");
            }
        }
        if (this.lockCamera)
        {
            LockGameInput.lockedCameraCounter--;
            if (LockGameInput.lockedCameraCounter < 0)
            {
                LockGameInput.lockedCameraCounter = 0;
                Debug.LogError("lockedCameraCounter - Something wrong");
            }
        }
    }
    public virtual void Main()
    { }
}
