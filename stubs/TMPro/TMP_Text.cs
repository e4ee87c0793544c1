// Stand-in for TextMeshPro (TMPro): TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_LinkInfo, TMP_TextUtilities, TextAlignmentOptions.
// There is no glyph layout: FindIntersectingLink finds the <link> under a screen point by a plain rule. The text, its
// tags left out, fills its rectangle from the top: its lines (split at line breaks) share the rectangle's height evenly,
// and a line's characters share its width evenly from the left; the point finds the link of the character whose share
// holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		Left,
		Center,
		Right,
		MidlineLeft,
		Midline,
		MidlineGeoAligned
	}

	public struct TMP_LinkInfo
	{
		private readonly string m_LinkId;

		internal TMP_LinkInfo(string linkId)
		{
			m_LinkId = linkId;
		}

		public string GetLinkID()
		{
			return m_LinkId ?? string.Empty;
		}
	}

	public class TMP_TextInfo
	{
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
		public int linkCount;
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		internal static readonly Regex s_Link =
			new Regex("<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>(.*?)</link>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

		private string m_Text = string.Empty;
		[NonSerialized] private TMP_TextInfo m_TextInfo;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? string.Empty;
				ForceMeshUpdate();
			}
		}

		public float fontSize { get; set; } = 36f;

		public TextAlignmentOptions alignment { get; set; }

		public int maxVisibleCharacters { get; set; } = 99999;

		public TMP_SpriteAsset spriteAsset { get; set; }

		public float alpha
		{
			get { return color.a; }
			set
			{
				Color current = color;
				current.a = value;
				color = current;
			}
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				if (m_TextInfo == null)
				{
					ForceMeshUpdate();
				}
				return m_TextInfo;
			}
		}

		public float preferredHeight
		{
			get { return TextMetrics.PreferredHeight(m_Text, fontSize, rectTransform); }
		}

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		public void ForceMeshUpdate()
		{
			var links = new List<TMP_LinkInfo>();
			foreach (Match match in s_Link.Matches(m_Text))
			{
				string id = match.Groups[1].Success ? match.Groups[1].Value
					: match.Groups[2].Success ? match.Groups[2].Value
					: match.Groups[3].Value;
				links.Add(new TMP_LinkInfo(id));
			}
			if (m_TextInfo == null)
			{
				m_TextInfo = new TMP_TextInfo();
			}
			m_TextInfo.linkInfo = links.ToArray();
			m_TextInfo.linkCount = links.Count;
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public static class TMP_TextUtilities
	{
		private static readonly Regex s_Char = new Regex("<[^<>]*>|.", RegexOptions.Singleline);

		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			// Every canvas is an overlay one, where the camera plays no part.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(text.rectTransform, position, null, out Vector2 local);
			Rect rect = text.rectTransform.rect;
			float x = (local.x - rect.x) / rect.width, y = 1f - (local.y - rect.y) / rect.height;
			if (x < 0f || x >= 1f || y < 0f || y >= 1f) return -1;
			// Each line's characters, as the index of the link that holds them (-1: none).
			List<Match> links = TMP_Text.s_Link.Matches(text.text).ToList();
			var lines = new List<List<int>> { new List<int>() };
			foreach (Match c in s_Char.Matches(text.text))
			{
				if (c.Value == "\n") lines.Add(new List<int>());
				else if (c.Length == 1) lines[lines.Count - 1].Add(links.FindIndex(l => l.Index <= c.Index && c.Index < l.Index + l.Length));
			}
			List<int> line = lines[(int)(y * lines.Count)];
			return line.Count == 0 ? -1 : line[(int)(x * line.Count)];
		}
	}
}
