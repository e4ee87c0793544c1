// Stand-in for uGUI-Effect-Tool's UiEffect.GradientColor: a UI gradient effect component that holds its settings.
using UnityEngine;

namespace UiEffect
{
	public class GradientColor : MonoBehaviour
	{
		public Color colorLeft = Color.white;
		public Color colorRight = Color.white;
		public float gradientOffsetHorizontal;
	}
}
