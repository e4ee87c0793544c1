using UnityEngine;

/// <summary>
/// Extension methods the game calls on textures.
/// </summary>
public static class Texture2DExtensions
{
	/// <summary>
	/// One sprite over the whole texture, pivot in the middle, named after the texture.
	/// </summary>
	public static Sprite ToSprite(this Texture2D texture)
	{
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		sprite.name = texture.name;
		return sprite;
	}
}
