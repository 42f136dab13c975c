/*
 * Each frame, turns this object so its forward axis points at the position of CameraMovement.t,
 * keeping it facing that target as either one moves.
 */
using UnityEngine; using System; using System.Collections; using System.Collections.Generic; using System.Linq; using System.IO; using System.Text; using UnityEngine.SceneManagement; using UnityEngine.Events; using System.Security.Cryptography; using UnityEngine.Purchasing;
using Object = UnityEngine.Object;
[Serializable]
public class LookAtCamera : MonoBehaviour
{
    public LookAtCamera()
    { }
    public virtual void Update()
    {
        this.transform.LookAt(CameraMovement.t.position);
    }
    public virtual void Main()
    { }
}
