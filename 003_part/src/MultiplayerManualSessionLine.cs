/*
 * Holds references to three text meshes for one line of a session listing.
 */
using System;

[Serializable]
public class MultiplayerManualSessionLine : UnityEngine.MonoBehaviour
{
	public UnityEngine.TextMesh line1;

	public UnityEngine.TextMesh line2;

	public UnityEngine.TextMesh line3;

	public virtual void Main()
	{
	}
}
