/*
 * Each frame, in edit mode too, sets the gradient's horizontal offset to the slider value minus 1;
 * a value of 0.25 gives -0.75.
 */
using UnityEngine;
using UnityEngine.UI;
using UiEffect;


[ExecuteInEditMode]
public class UISliderGradation : MonoBehaviour
{
	public Slider	slider;
	public GradientColor gradientColor;
	public float	value;
	public float	offset;

	void Update()
	{
		if (slider == null || gradientColor == null) return;
		
		value = slider.value;
		gradientColor.gradientOffsetHorizontal = -1.0f + value;
		offset = gradientColor.gradientOffsetHorizontal;
	}

}
