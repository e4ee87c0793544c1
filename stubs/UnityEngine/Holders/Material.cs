// Stand-in for Unity's UnityEngine.Material and Shader (named shader properties kept as set; no rendering).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader carrying the requested name, even when no shader by that name
		/// exists; Unity's Shader.Find returns null when it finds no shader by that name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		// A blank material, where Unity would have read one from an asset, still has a shader.
		public Material()
		{
			shader = Shader.Find("Standard");
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<string, float> pair in source.m_floats)
			{
				m_floats[pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<string, Color> pair in source.m_colors)
			{
				m_colors[pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<string, Texture> pair in source.m_textures)
			{
				m_textures[pair.Key] = pair.Value;
			}
		}

		public Shader shader { get; set; }

		public Color color
		{
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public Texture mainTexture
		{
			get => GetTexture("_MainTex");
			set => SetTexture("_MainTex", value);
		}

		public void SetFloat(string name, float value)
		{
			m_floats[name] = value;
		}

		public void SetColor(string name, Color value)
		{
			m_colors[name] = value;
		}

		public Color GetColor(string name) => m_colors.TryGetValue(name, out Color value) ? value : default;

		public void SetTexture(string name, Texture value)
		{
			m_textures[name] = value;
		}

		public Texture GetTexture(string name) => m_textures.TryGetValue(name, out Texture value) ? value : null;
	}
}
