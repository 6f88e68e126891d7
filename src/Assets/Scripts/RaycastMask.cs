/*
 * Limits UI clicks on an Image to the sprite's opaque pixels. As a canvas raycast filter, it maps
 * each hit point to a texel of the sprite's texture and accepts the hit only where alpha is above
 * 0. Simple images map proportionally, while sliced images keep their borders at native size and
 * stretch only the middle.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    public Image _image;
    public Sprite _sprite;

    private void Start()
    {
        // Overwrites any Inspector value with the Image on this object, which RequireComponent
        // guarantees.
        _image = GetComponent<Image>();

    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // The sprite is re-read on each call, so sprite swaps are followed.
        _sprite = _image.sprite;
        var rt = (RectTransform)transform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera, out localPos);

        // Shifts from pivot-relative coordinates to an origin at the rect's bottom-left corner.
        // Example: with pivot 0.5 in a 200-wide rect, local x -100 becomes 0.
        var localCanvas = new Vector2(localPos.x + rt.pivot.x * rt.rect.width,
            localPos.y + rt.pivot.y * rt.rect.height);

        var uvRect = _sprite.textureRect;
        var rect = rt.rect;
        
        int x = 0;
        int y = 0;

        switch (_image.type)
        {
            // border holds left, bottom, right and top in pixels. Offsets inside a border map 1:1
            // to texels, and the middle is scaled. Example: width 200, borders 10, texture rect x
            // 0 and width 100, local x 105 gives 10 + 95/180*80 = 52.2, so texel 52.
            case Image.Type.Sliced:
                {
                    var border = _sprite.border;

                    if (localCanvas.x < border.x)
                    {
                        x = Mathf.FloorToInt(uvRect.x + localCanvas.x);
                    }
                    else if (localCanvas.x > rect.width - border.z)
                    {
                        x = Mathf.FloorToInt(uvRect.x + uvRect.width - (rect.width - localCanvas.x));
                    }
                    else 
                    {
                        x = Mathf.FloorToInt(uvRect.x + border.x + ((localCanvas.x - border.x) / (rect.width - border.x - border.z) * (uvRect.width - border.x - border.z)));
                    }

                    if (localCanvas.y < border.y)
                    {
                        y = Mathf.FloorToInt(uvRect.y + localCanvas.y);
                    }
                    else if (localCanvas.y > rect.height - border.w)
                    {
                        y = Mathf.FloorToInt(uvRect.y + uvRect.height - (rect.height - localCanvas.y));
                    }
                    else 
                    {
                        y = Mathf.FloorToInt(uvRect.y + border.y + ((localCanvas.y - border.y) / (rect.height - border.y - border.w) * (uvRect.height - border.y - border.w)));
                    }
                }
                break;
            case Image.Type.Simple:
            default:
                // Example: texture rect x 0 and width 100 on a 200-wide rect, local x 50 maps to
                // texel 25.
                x = Mathf.FloorToInt(uvRect.x + uvRect.width * localCanvas.x / rect.width);
                y = Mathf.FloorToInt(uvRect.y + uvRect.height * localCanvas.y / rect.height);
                break;
        }

        // GetPixel throws when the texture is not readable. The component then destroys itself and
        // rejects this hit.
        try
        {
            var color = _sprite.texture.GetPixel(x, y);
            return color.a > 0;
        }
        catch (UnityException)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }
}
