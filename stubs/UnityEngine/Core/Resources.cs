// Stand-in for Unity's Resources, TextAsset and AssetBundle. Resources load from the Resources/ folder at the root of
// the project: text files (.txt/.tsv/.json/.bytes/.csv) as TextAssets, ScriptableObjects from JSON; what is not there
// (prefabs, sprites, clips ...) comes back as a blank placeholder of the asked type. An AssetBundle is the asset host's
// file (stubs/GameServer/AssetHost.cs): a zip of a bundle folder's files, its assets made as Resources makes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".tsv", ".json", ".bytes", ".csv", ".xml", ".html", ".yaml" };
		static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
		static string s_root;

		internal static string Root
		{
			get
			{
				if (s_root != null) return s_root;
				s_root = Environment.GetEnvironmentVariable("LAMBDA_RESOURCES");
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (var dir = new DirectoryInfo(start); s_root == null && dir != null; dir = dir.Parent)
						if (Directory.Exists(Path.Combine(dir.FullName, "Resources")) && Directory.Exists(Path.Combine(dir.FullName, "src")))
							s_root = Path.Combine(dir.FullName, "Resources");
				return s_root ?? (s_root = Path.Combine(Directory.GetCurrentDirectory(), "Resources"));
			}
		}

		static string FindFile(string path)
		{
			string basePath = Path.Combine(Root, path);
			return s_textExtensions.Select(ext => basePath + ext).FirstOrDefault(File.Exists);
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (s_cache.TryGetValue((path, type), out Object cached) && cached) return cached;
			Object asset = FromFile(FindFile(path), type) ?? Prefab(path, type)
				?? (s_assets.TryGetValue(path, out Object registered) && type.IsInstanceOfType(registered) ? registered : null)
				?? Placeholders.Asset(type, Path.GetFileName(path));
			if (asset != null) s_cache[(path, type)] = asset;
			return asset;
		}

		/// <summary>The other assets the start program registers (Host.RegisterAsset), by path.</summary>
		internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

		/// <summary>The prefabs the start program registers (Host.RegisterPrefab), by path, and those built from them.</summary>
		internal static readonly Dictionary<string, Part[]> s_prefabs = new Dictionary<string, Part[]>();
		static readonly Dictionary<string, GameObject> s_built = new Dictionary<string, GameObject>();

		static Object Prefab(string path, Type type)
		{
			if (!s_prefabs.TryGetValue(path, out Part[] parts)) return null;
			if (!s_built.TryGetValue(path, out GameObject root))
			{
				s_built[path] = root = new GameObject(Path.GetFileName(path), true);
				Placeholders.Build(parts, root, name => new GameObject(name, true));
			}
			return type.IsAssignableFrom(typeof(GameObject)) ? root : typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : null;
		}

		/// <summary>Forgets the loaded assets, which the game may have changed, as a new process would.</summary>
		internal static void Forget()
		{
			s_cache.Clear();
			s_built.Clear();
		}

		static Object FromFile(string file, Type type)
		{
			return file == null ? null : FromBytes(file, File.ReadAllBytes(file), type);
		}

		/// <summary>A text file's asset of the asked type, named by the file: a ScriptableObject from its JSON, else a TextAsset.</summary>
		internal static Object FromBytes(string file, byte[] bytes, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(new StreamReader(new MemoryStream(bytes)).ReadToEnd(), so);
				so.name = name;
				return so;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(bytes) { name = name };
		}

		internal static bool IsText(string file) { return s_textExtensions.Contains(Path.GetExtension(file)); }

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			IEnumerable<string> files = Directory.Exists(dir)
				? Directory.GetFiles(dir).Where(f => s_textExtensions.Contains(Path.GetExtension(f))).OrderBy(f => f, StringComparer.Ordinal)
				: new[] { FindFile(path) }.Where(f => f != null);
			Object[] assets = files.Select(f => FromFile(f, type)).Where(o => o != null).ToArray();
			// Nothing there for an asset of a given kind: the blank placeholder Load would give.
			if (assets.Length == 0 && type != typeof(Object) && !Directory.Exists(dir))
				assets = new[] { Load(path, type) }.Where(o => o != null).ToArray();
			return assets;
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { asset = Load(path, type) };
			request.SetDone();
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.SetDone();
			return op;
		}
	}

	/// <summary>
	/// A bundle of assets: a zip whose entries are the files of a bundle folder, each under its path below
	/// Resources/Assets/. An asset is named by its file without the extension: a text file's asset is made from its bytes
	/// in the bundle, as Resources makes it (a TextAsset ...); any other asset is what Resources gives for its path.
	/// </summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, (string path, byte[] bytes)> m_files = new Dictionary<string, (string, byte[])>();

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			var bundle = new AssetBundle();
			using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					var bytes = new MemoryStream();
					using (Stream from = entry.Open()) from.CopyTo(bytes);
					bundle.m_files[Path.GetFileNameWithoutExtension(entry.FullName)] = (entry.FullName, bytes.ToArray());
				}
			var request = new AssetBundleCreateRequest { assetBundle = bundle };
			request.SetDone();
			return request;
		}

		public bool Contains(string name) { return m_files.ContainsKey(name); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return Done(new[] { Load(name, type) }); }
		public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
		public AssetBundleRequest LoadAllAssetsAsync(Type type) { return Done(m_files.Keys.Select(name => Load(name, type))); }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type) { return LoadAssetAsync(name, type); }

		Object Load(string name, Type type)
		{
			if (!m_files.TryGetValue(name, out var file)) return null;
			if (!Resources.IsText(file.path)) return Resources.Load(Path.ChangeExtension("Assets/" + file.path, null), type);
			return Resources.FromBytes(file.path, file.bytes, type);
		}

		static AssetBundleRequest Done(IEnumerable<Object> assets)
		{
			var request = new AssetBundleRequest { allAssets = assets.Where(asset => asset != null).ToArray() };
			request.SetDone();
			return request;
		}
	}
}
