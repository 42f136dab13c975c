/// <summary>
/// Makes sure the parent object of each active SteerWheel found in the scene carries a CrewManager
/// component, then logs how many it added and how many already had one.
/// </summary>
[System.Serializable]
public class AddSteerWheel : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject prefab;
    public AddSteerWheel()
    {
    }

    public virtual void Work()
    {
    }

    public virtual void Work2()
    {
        UnityEngine.Debug.Log("Work Started");
        SteerWheel[] allWheels = (SteerWheel[])UnityEngine.Object.FindObjectsOfType(typeof(SteerWheel));
        UnityEngine.Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("Found: ", allWheels.Length));
        int count = 0;
        int alreadycount = 0;
        int index = 0;
        SteerWheel[] wheels = allWheels;
        int wheelCount = wheels.Length;
        for (; (index < wheelCount); index++)
        {
            // The check is on the wheel's parent, not the wheel. A component is added only when
            // absent, so running this again never stacks a second CrewManager. For example, 3
            // wheels where one parent is already equipped logs "added CrewMan: 2  already has: 1".
            if (null == ((CrewManager)wheels[index].transform.parent.gameObject.GetComponent(typeof(CrewManager))))
            {
                wheels[index].transform.parent.gameObject.AddComponent(typeof(CrewManager));
                count += 1;
            }
            else
            {
                alreadycount += 1;
            }
        }
        UnityEngine.Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("added CrewMan: ", count), "  already has: "), alreadycount));
    }
}
