/*
 * Shows a character's small battle sprite on this effect's renderer, using the cached sprite or
 * the dummy. When the character is not cached at all, the renderer keeps whatever sprite it
 * already had.
 */
using UnityEngine;

namespace Lambda
{
    public class ShatterEffect : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _iconImage;

        public void SetInit(string characterID, bool isAwake)
        {
            Sprite sprite = GameManager.getInstance.battleManager.resourceManager.getCharImageSmall(characterID, isAwake);
            if (sprite != null)
            {
                _iconImage.sprite = sprite;
            }
        }
    }
}
