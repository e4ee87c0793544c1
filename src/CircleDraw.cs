/*
 * Recolors the mesh by setting the color on the renderer's own material instance, leaving the
 * shared material unchanged.
 */
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 範囲表示の扇（PrimitiveFan）の色
	/// </summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class CircleDraw : MonoBehaviour
	{
		public void SetRenderColor(Color color)
		{
			GetComponent<MeshRenderer>().material.color = color;
		}
	}
}
