/*
 * Holds a sprite and a material, both starting out null.
 */
using UnityEngine;

namespace Lambda
{
public class ImageContainer
{
    public Sprite sprite;
    public Material material;

    public ImageContainer()
    {
        this.sprite = null;
        this.material = null;
    }
}
}
