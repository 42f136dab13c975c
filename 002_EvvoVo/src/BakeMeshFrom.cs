/*
 * Empty component that appears in the Add Component menu under an image-effect path; it has no
 * fields or behaviour.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Edge Detection/Bake Mesh From Camera")]
public class BakeMeshFrom : MonoBehaviour {
}
