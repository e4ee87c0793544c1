// Stand-in for TextMeshPro (TMPro) TMP_SpriteAsset: a blank asset.
using UnityEngine;

namespace TMPro
{
	public class TMP_SpriteAsset : ScriptableObject
	{
	}
}
