/*
 * Sets the object's local scale uniformly to scale on Awake.
 */
using UnityEngine;

[System.Serializable]
public class ScaleAtAwake : MonoBehaviour
{
  public float scale = 100.0f;
  public void Awake()
  {
    transform.localScale = new Vector3(scale, scale, scale);
  }
}
