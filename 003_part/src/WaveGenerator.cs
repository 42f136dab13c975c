/*
 * At start, overwrites tex with a gray wave pattern. Two sines are summed (range -2..2), halved
 * and squared, so every channel, alpha included, lies in 0..1.
 */
using UnityEngine;

public class WaveGenerator : MonoBehaviour {
	
	public Texture2D tex;
	
	void Start () {
		int height = tex.height;
		int width = tex.width;
		float heightF = 1f / height;
		float widthF = 1f / width;
		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				float value = Mathf.Sin(Mathf.PI * 6f * x * widthF + y * heightF) + Mathf.Sin(Mathf.PI * 2f * y * heightF);
				value /= 2;
				value *= value;
				tex.SetPixel(x, y, new Color(value, value, value, value));
			}
		}
		tex.Apply();
	}
}
