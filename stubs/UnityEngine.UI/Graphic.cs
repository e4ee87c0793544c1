// Stand-in for Unity's UnityEngine.UI (uGUI) graphics: Graphic, MaskableGraphic, Image, Text.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultUI;

		private Material m_Material;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
				{
					s_DefaultUI = new Material(Shader.Find("UI/Default"));
					s_DefaultUI.name = "Default UI Material";
				}
				return s_DefaultUI;
			}
		}

		public virtual Color color { get; set; } = Color.white;

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public virtual void SetNativeSize()
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Radial360
		}

		private float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public Type type { get; set; }

		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
		}

		/// <summary>
		/// Uses the sprite's rect in pixels, where uGUI divides by the image's pixelsPerUnit and
		/// also collapses the anchors.
		/// </summary>
		public override void SetNativeSize()
		{
			if (sprite == null || rectTransform == null)
			{
				return;
			}
			rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public int fontSize { get; set; } = 14;

		public float preferredWidth
		{
			get { return TextMetrics.PreferredWidth(m_Text, fontSize); }
		}

		public float preferredHeight
		{
			get { return TextMetrics.PreferredHeight(m_Text, fontSize, rectTransform); }
		}
	}

	internal static class TextMetrics
	{
		private static readonly System.Text.RegularExpressions.Regex s_Tags =
			new System.Text.RegularExpressions.Regex("<[^<>]*>");

		private static string[] Lines(string text)
		{
			return s_Tags.Replace(text ?? string.Empty, string.Empty).Split('\n');
		}

		/// <summary>
		/// Estimates width without font metrics, unlike uGUI's text generator: half the font size
		/// per ASCII character and the full size otherwise, so "Hi" at size 14 measures 14.
		/// </summary>
		private static float LineWidth(string line, float fontSize)
		{
			float width = 0f;
			foreach (char c in line)
			{
				width += c < 0x80 ? fontSize * 0.5f : fontSize;
			}
			return width;
		}

		public static float PreferredWidth(string text, float fontSize)
		{
			float width = 0f;
			foreach (string line in Lines(text))
			{
				width = Math.Max(width, LineWidth(line, fontSize));
			}
			return width;
		}

		public static float PreferredHeight(string text, float fontSize, RectTransform rectTransform)
		{
			float areaWidth = rectTransform != null ? rectTransform.rect.width : 0f;
			int lineCount = 0;
			foreach (string line in Lines(text))
			{
				float width = LineWidth(line, fontSize);
				lineCount += areaWidth > 0f && width > areaWidth ? (int)Math.Ceiling(width / areaWidth) : 1;
			}
			return lineCount * fontSize;
		}
	}
}
