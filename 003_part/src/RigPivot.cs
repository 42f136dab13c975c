/*
 * Declares no fields or methods; a GameObject only gains this component type.
 */
using UnityEngine;

public class RigPivot : MonoBehaviour
{
}
