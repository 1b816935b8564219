/*
 * Shows an enlarged image on this object's RawImage, together with a close button. Each of the
 * three setters scales its source so that the longer side is at most Screen.height while the
 * aspect ratio is kept, and then reveals the image. SetTexture passes the given texture itself to
 * TextureScale.Bilinear and wraps it in a new sprite. The two RawImage setters scale a copy, so
 * the source RawImage is not handed to TextureScale.Bilinear. They differ only in rotation:
 * SetRawImage flips the image 180 degrees about X, and SetRawImageInversed resets the rotation.
 */
using UnityEngine;
using UnityEngine.UI;

public class Show_Image_Screen : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so when several instances exist, the last one to start is the one held here.
    /// </summary>
    public static Show_Image_Screen show_Image_Screen;
    public GameObject close_button;
    RawImage raw_image;
    RectTransform rectTransform;

    Sprite sprite_image;
    Texture2D texture_image;
    // The last sprite made by SetTexture and the last scaled copy shown by SetRawImage(Inversed),
    // destroyed when the next one replaces them.
    Sprite sprite_creado;
    Texture2D copia_image;

    void Start()
    {
        show_Image_Screen = this;
        raw_image = GetComponent<RawImage>();
        // Must run after raw_image is fetched, because it disables that component; the screen
        // therefore starts hidden.
        ButtonCloseFuncionality();
        rectTransform = GetComponent<RectTransform>();
        // Start needs a SpriteRenderer with a sprite on the same object.
        sprite_image = GetComponent<SpriteRenderer>().sprite;
        texture_image = sprite_image.texture;


    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetTexture(Texture2D texture2D)
    {
        float width = 0;
        float height = 0;
        float widthOfraw = texture2D.width;
        float heightOfraw = texture2D.height;

        // Example: a 1920x1080 texture on a 1000-pixel-high screen caps width at 1000, factor
        // 1.92, height 562.5, cast to 562 later.
        if (texture2D.width >= texture2D.height)
        {
            if (heightOfraw > 0)
            {
                width = texture2D.width;
                if (width > Screen.height)
                {
                    width = Screen.height;
                }
                float factor = widthOfraw / width;
                height = heightOfraw / factor;
            }
        }
        // A square texture enters both branches; the second recomputes the same size. A texture
        // with a zero side skips both and leaves 0x0.
        if (texture2D.width <= texture2D.height)
        {
            if (widthOfraw > 0)
            {
                height = texture2D.height;
                // Portrait heights and landscape widths are both capped by Screen.height.
                if (height > Screen.height)
                {
                    height = Screen.height;
                }
                float factor = heightOfraw / height;
                width = widthOfraw / factor;
            }
        }

        TextureScale.Bilinear(texture2D, (int)width, (int)height);
        // The previous sprite is destroyed before it is replaced, so repeated calls do not pile up
        // sprites.
        if (sprite_creado != null)
        {
            Destroy(sprite_creado);
        }
        // Full rect read from texture2D after the Bilinear call, centre pivot, 100 pixels per
        // unit.
        sprite_creado = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f), 100f);
        GetComponent<SpriteRenderer>().sprite = sprite_creado;

        sprite_image = GetComponent<SpriteRenderer>().sprite;
        texture_image = sprite_image.texture;

        // The RawImage shows the new sprite's texture, which is texture2D.
        raw_image.texture = texture_image;
        rectTransform.localEulerAngles = new Vector3(0, 0, 0);

        Show_Expand_Image();
    }

    public void SetRawImage(RawImage raw_image)
    {
        float width = 0;
        float height = 0;
        float widthOfraw = raw_image.texture.width;
        float heightOfraw = raw_image.texture.height;

        if (raw_image.texture.width >= raw_image.texture.height)
        {
            if (heightOfraw > 0)
            {
                width = widthOfraw;
                if (width > Screen.height)
                {
                    width = Screen.height;
                }
                float factor = widthOfraw / width;
                height = heightOfraw / factor;
            }
        }
        if (raw_image.texture.width <= raw_image.texture.height)
        {
            if (widthOfraw > 0)
            {
                height = heightOfraw;
                if (height > Screen.height)
                {
                    height = Screen.height;
                }
                float factor = heightOfraw / height;
                width = widthOfraw / factor;
            }
        }

        // The previous scaled copy is destroyed before a new one takes its place.
        if (copia_image != null)
        {
            Destroy(copia_image);
        }
        copia_image = raw_image.texture.ToTexture2D();
        TextureScale.Bilinear(copia_image, (int)width, (int)height);


        // Shows the scaled copy made by ToTexture2D, not the source RawImage's own texture.
        this.raw_image.texture = copia_image;
        // Rotating 180 degrees about X flips the copy vertically; SetRawImageInversed keeps it
        // upright.
        rectTransform.localEulerAngles = new Vector3(180, 0, 0);

        Show_Expand_Image();
    }
    public void SetRawImageInversed(RawImage raw_image)
    {
        float width = 0;
        float height = 0;
        float widthOfraw = raw_image.texture.width;
        float heightOfraw = raw_image.texture.height;

        if (raw_image.texture.width >= raw_image.texture.height)
        {
            if (heightOfraw > 0)
            {
                width = widthOfraw;
                if (width > Screen.height)
                {
                    width = Screen.height;
                }
                float factor = widthOfraw / width;
                height = heightOfraw / factor;
            }
        }
        if (raw_image.texture.width <= raw_image.texture.height)
        {
            if (widthOfraw > 0)
            {
                height = heightOfraw;
                if (height > Screen.height)
                {
                    height = Screen.height;
                }
                float factor = heightOfraw / height;
                width = widthOfraw / factor;
            }
        }

        if (copia_image != null)
        {
            Destroy(copia_image);
        }
        copia_image = raw_image.texture.ToTexture2D();
        TextureScale.Bilinear(copia_image, (int)width, (int)height);

        this.raw_image.texture = copia_image;
        rectTransform.localEulerAngles = new Vector3(0, 0, 0);

        Show_Expand_Image();
    }
    public void ButtonCloseFuncionality()
    {
        // Hides both the close button and the image; Show_Expand_Image reverses both.
        close_button.SetActive(false);
        raw_image.enabled = false;
    }
    public void Show_Expand_Image()
    {
        close_button.SetActive(true);
        raw_image.enabled = true;
    }
}
