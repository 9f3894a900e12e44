/*
 * Resizes a texture in place by nearest-neighbour sampling; the old pixels are copied out row by
 * row first because Resize drops them, and Apply uploads the result.
 */
using UnityEngine;

public static class TextureScale
{
    public static void Point(Texture2D p_texture, int p_width, int p_height)
    {
        int oldWidth = p_texture.width;
        int oldHeight = p_texture.height;
        Color[] oldPixels = new Color[oldWidth * oldHeight];
        for (int y = 0; y < oldHeight; y++)
            for (int x = 0; x < oldWidth; x++)
                oldPixels[y * oldWidth + x] = p_texture.GetPixel(x, y);

        p_texture.Resize(p_width, p_height);
        for (int y = 0; y < p_height; y++)
            for (int x = 0; x < p_width; x++)
                p_texture.SetPixel(x, y, oldPixels[(y * oldHeight / p_height) * oldWidth + x * oldWidth / p_width]);
        p_texture.Apply();
    }
}
