/*
 * Makes clicks and touches on a UI Image register only where the sprite pixel under the pointer
 * has alpha above zero. Unity calls IsRaycastLocationValid for each raycast: the screen point is
 * turned into a point measured from the rect's bottom-left corner, mapped to a texel of the
 * sprite, and that texel's alpha decides the hit. Sliced images map borders one to one and stretch
 * only the centre; every other image type is scaled evenly. The sprite is read again on each call,
 * so a sprite swapped at runtime is picked up.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
	private Image _image;

	private Sprite _sprite;

	private Camera previousCamera;

	private void Start()
	{
		_image = GetComponent<Image>();
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera = null)
	{
		_sprite = _image.sprite;
		// A null camera, as Screen Space Overlay canvases pass, is used as is, since overlay
		// screen points map to the rect without a camera.
		if (eventCamera != null)
		{
			previousCamera = eventCamera;
		}
		RectTransform rectTransform = (RectTransform)base.transform;
		Vector2 result;
		RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)base.transform, sp, eventCamera, out result);
		// The local point is relative to the pivot, so this shifts it to the bottom-left corner;
		// for example, width 100, pivot 0.5 and local x -50 gives 0.
		Vector2 vector = new Vector2(result.x + rectTransform.pivot.x * rectTransform.rect.width, result.y + rectTransform.pivot.y * rectTransform.rect.height);
		Rect textureRect = _sprite.textureRect;
		Rect rect = rectTransform.rect;
		int x = 0;
		int y = 0;
		switch (_image.type)
		{
		// Border is left, bottom, right, top in texels. For example, rect width 200, texture width
		// 100, borders 10 and 10 and vector.x 105 gives 10 + 95/180*80 = 52.2, which is texel 52
		// past textureRect.x.
		case Image.Type.Sliced:
		{
			Vector4 border = _sprite.border;
			if (vector.x < border.x)
			{
				x = Mathf.FloorToInt(textureRect.x + vector.x);
			}
			else if (vector.x > rect.width - border.z)
			{
				x = Mathf.FloorToInt(textureRect.x + textureRect.width - (rect.width - vector.x));
			}
			else
			{
				x = Mathf.FloorToInt(textureRect.x + border.x + (vector.x - border.x) / (rect.width - border.x - border.z) * (textureRect.width - border.x - border.z));
			}
			if (vector.y < border.y)
			{
				y = Mathf.FloorToInt(textureRect.y + vector.y);
			}
			else if (vector.y > rect.height - border.w)
			{
				y = Mathf.FloorToInt(textureRect.y + textureRect.height - (rect.height - vector.y));
			}
			else
			{
				y = Mathf.FloorToInt(textureRect.y + border.y + (vector.y - border.y) / (rect.height - border.y - border.w) * (textureRect.height - border.y - border.w));
			}
			break;
		}
		default:
			// Proportional mapping; for example, rect width 200, texture width 100 and vector.x 50
			// gives 25 texels past textureRect.x.
			x = Mathf.FloorToInt(textureRect.x + textureRect.width * vector.x / rect.width);
			y = Mathf.FloorToInt(textureRect.y + textureRect.height * vector.y / rect.height);
			break;
		}
		try
		{
			// GetPixel throws a UnityException when the texture is not CPU-readable; the handler
			// then destroys this component and reports a miss.
			Color pixel = _sprite.texture.GetPixel(x, y);
			return pixel.a > 0f;
		}
		catch (UnityException)
		{
			Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
			Object.Destroy(this);
			return false;
		}
	}
}
