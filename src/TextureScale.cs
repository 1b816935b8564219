using System;
using UnityEngine;

/// <summary>
/// Resizes textures in place. The texture must be readable, since its pixels are read back.
/// </summary>
public static class TextureScale
{
    /// <summary>
    /// Resamples the texture to newWidth x newHeight by bilinear interpolation, keeping its corners
    /// aligned, and applies the result. A size of zero or less, or the current size, leaves the
    /// texture as it is.
    /// </summary>
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        if (tex == null || newWidth <= 0 || newHeight <= 0)
            return;

        int width = tex.width;
        int height = tex.height;
        if (width <= 0 || height <= 0 || (width == newWidth && height == newHeight))
            return;

        Color[] source = tex.GetPixels();
        Color[] result = new Color[newWidth * newHeight];

        // Maps the first and last destination pixels onto the first and last source pixels.
        float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
        float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;

        for (int y = 0; y < newHeight; y++)
        {
            float sourceY = y * ratioY;
            int y0 = (int)sourceY;
            int y1 = Math.Min(y0 + 1, height - 1);
            float ty = sourceY - y0;

            for (int x = 0; x < newWidth; x++)
            {
                float sourceX = x * ratioX;
                int x0 = (int)sourceX;
                int x1 = Math.Min(x0 + 1, width - 1);
                float tx = sourceX - x0;

                // Rows are stored bottom to top, one after another, in GetPixels order.
                Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], tx);
                Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], tx);
                result[y * newWidth + x] = Color.Lerp(bottom, top, ty);
            }
        }

        tex.Resize(newWidth, newHeight);
        tex.SetPixels(result);
        tex.Apply();
    }
}
