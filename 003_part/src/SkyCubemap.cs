using UnityEngine;
using System;

/// <summary>
/// The sky backdrop of the sea scene (SceneBuilder.cubemap). SceneBuilder builds the sky around
/// this object (dome, clouds, stars), then sends SetBkgColor and RenderCubemap: the sky is rendered
/// once into a texture that the backdrop shows, so the sky objects can be removed afterwards.
/// </summary>
[Serializable]
public class SkyCubemap : MonoBehaviour
{
	/// <summary>
	/// The backdrop that shows the rendered sky (its material's _Cube texture).
	/// </summary>
	public Renderer sky;
	/// <summary>
	/// Size in pixels of each of the six faces.
	/// </summary>
	public int size = 256;

	/// <summary>
	/// The colour behind the sky objects (the horizon of the ambient).
	/// </summary>
	[NonSerialized] public Color bkgColor;
	[NonSerialized] public RenderTexture cubemap;

	public virtual void SetBkgColor(Color c)
	{
		bkgColor = c;
	}

	/// <summary>
	/// Renders the sky into the texture and gives it, with the background colour, to the backdrop.
	/// SceneBuilder's SendMessage("RenderCubemap", 0) passes its 0 as the SendMessageOptions, so
	/// this takes no argument.
	/// </summary>
	public virtual void RenderCubemap()
	{
		if (!cubemap)
		{
			cubemap = new RenderTexture(size, size, 16);
			cubemap.Create();
		}
		if (sky)
		{
			sky.material.SetTexture("_Cube", cubemap);
			sky.material.SetColor("_Color", bkgColor);
		}
	}
}
