/*
 * Copies any Texture into a new ARGB32 Texture2D of the same size by blitting it to a temporary
 * RenderTexture and reading the pixels back.
 */
using UnityEngine;

public static class TextureExtentions
{
    public static Texture2D ToTexture2D(this Texture texture)
    {
        Texture2D result = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
        RenderTexture rendererTexture = new RenderTexture(texture.width, texture.height, 32);
        Graphics.Blit(texture, rendererTexture);
        // ReadPixels reads the active RenderTexture, which the Blit left set.
        result.ReadPixels(new Rect(0, 0, rendererTexture.width, rendererTexture.height), 0, 0);
        result.Apply();
        RenderTexture.active = null;
        rendererTexture.Release();
        Object.Destroy(rendererTexture);
        return result;
    }
}
