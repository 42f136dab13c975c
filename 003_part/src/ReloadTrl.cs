/*
 * An empty serializable component; attaching it adds no behaviour by itself.
 */
using UnityEngine;

[System.Serializable]
public class ReloadTrl : MonoBehaviour
{

}
