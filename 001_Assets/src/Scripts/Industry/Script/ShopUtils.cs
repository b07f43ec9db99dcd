/*
 * Texture2D extension methods that build new ARGB32 textures from a source texture, either
 * deriving a normal map from brightness or repacking colour channels. The source must be readable
 * for GetPixel or GetPixels to work.
 */
using UnityEngine;

public static class ShaderHelper
{
	public static Texture2D NormalMap(this Texture2D source, float strength)
	{
		// Strength is clamped to the range 0 to 10 and scales the gray differences between
		// neighbouring pixels.
		strength = Mathf.Clamp(strength, 0.0F, 10.0F);
		Texture2D normalTexture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, true);
		
		float xLeft;
		float xRight;
		float yUp;
		float yDown;
		float yDelta;
		float xDelta;
		
		for (int y = 0; y < normalTexture.height; y++)
		{
			for (int x = 0; x < normalTexture.width; x++)
			{
				// Edge pixels read coordinates outside the texture; GetPixel clamps or repeats
				// those coordinates according to the source's wrap mode.
				xLeft = source.GetPixel(x - 1, y).grayscale * strength;
				xRight = source.GetPixel(x + 1, y).grayscale * strength;
				yUp = source.GetPixel(x, y - 1).grayscale * strength;
				yDown = source.GetPixel(x, y + 1).grayscale * strength;
				// Maps a neighbour difference into 0 to 1 around 0.5: left 0.6, right 0.2 and
				// strength 1 give ((0.6 - 0.2) + 1) * 0.5 = 0.7. Results outside 0 to 1 saturate
				// when stored in this 8-bit format.
				xDelta = ((xLeft - xRight) + 1) * 0.5f;
				yDelta = ((yUp - yDown) + 1) * 0.5f;
				normalTexture.SetPixel(x, y, new Color(xDelta, yDelta, 1.0f, yDelta));
			}
		}
		normalTexture.Apply();
		return normalTexture;
	}
	public static Texture2D NormalMap(this Texture2D source)
	{
		Texture2D normalTexture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, true);

        Color clr;
        clr = new Color();
 
		for (int i = 0; i < source.width; i++)
		{
			for (int j = 0; j < source.height; j++)
			{
                // Keeps green, moves red into alpha, and sets red and blue to zero.
                clr.r = 0.0f;
                clr.g = source.GetPixel(i, j).g;
                clr.b = 0.0f;
                clr.a = source.GetPixel(i, j).r;
                normalTexture.SetPixel(i, j, clr);
			}
		}
		normalTexture.Apply();
		return normalTexture;
	}
    public static Texture2D NormalMapToUnityFormat(this Texture2D aTexture)
    {
        Texture2D normalTexture = new Texture2D(aTexture.width, aTexture.height, TextureFormat.ARGB32, aTexture.mipmapCount > 1);
 
        Color[] color = aTexture.GetPixels(0);
        Color[] newColor = new Color[color.Length];
        for (int y = 0; y < aTexture.height; ++y)
        {
            for (int x = 0; x < aTexture.width; ++x)
            {
                Color c = color[y * aTexture.width + x];
                Color newC = new Color(0.0f, 0f, 0f, 0f);
                // Green is copied into all three colour channels and red into alpha. Only mip 0 is
                // read, and Apply(true) rebuilds the mip chain.
                newC.r = c.g;
                newC.g = c.g;
                newC.b = c.g;
                newC.a = c.r;
 
                newColor[y * aTexture.width + x] = newC;
 
            }
        }
        normalTexture.SetPixels(newColor, 0);
        normalTexture.Apply(true);
 
        return normalTexture;
    }
}
