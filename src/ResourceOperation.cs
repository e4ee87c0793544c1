/*
 * Describes one asset load request. The constructor turns a bundle path and an asset name into
 * four things: the bundle name, the asset name inside that bundle, a lowercased bundle key with
 * '^' separators, and an "Assets/" path. It then looks up that key's manifest entry and cache
 * state. The public setters let the code driving the load store its in-flight requests in the
 * abop/abr/abao/rop/rcop slots, report isDone, progress and isError, and hand back results through
 * setAsset or setAssets. CallComplete then notifies the handlers, and callers read typed results
 * with asset<T> or allasset<T>.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lambda
{
public class ResourceOperation : AsyncOperation
{
	private string m_bundlename;
	private string m_assetname;
	private string m_assetbundlename;
	private string m_resourcesPath;
	private bool m_loadall;
	private Type m_type;
	private Action<ResourceOperation> m_callback;
	private bool m_dodownload;
	private bool m_loadByDependency;

	private AssetBundleManifestInfo m_manifestinfo;
	private bool m_cached;
	
	private AssetBundle m_bundle;
	private object[] m_assets;
	
	private AssetBundles.AssetBundleLoadAssetOperation m_abop;
	private AssetBundleRequest m_abr;
	private AssetBundleCacheManager.AssetBundleLoadOperation m_abao;
	private ResourceRequest m_rop;
	private ResourceCacheManager.ResourceCacheOperation m_rcop;

	public ResourceOperation(string _bundlename,string _assetname,Type _type,Action<ResourceOperation> _completed,bool _loadall,bool _dodownload,bool _loadByDependency)
	{
		// A null asset name becomes empty so the path concatenation below works, and isLoadOnly
		// then reports true.
		if (_assetname == null)
		{
			_assetname = string.Empty;
		}

		// Doubled slashes are collapsed: bundle "snd/se/" with asset "a" gives "snd/se//a", then
		// "snd/se/a".
		string assetPath = (_bundlename + '/' + _assetname).Replace("//", "/");
		string _assetBundleName = _bundlename;
		// Prefixes are compared case-insensitively and the first match in the list wins. The
		// bundle name keeps the path's own casing, because it is cut from assetPath at the prefix
		// length.
		string fpath = ResourceManager.DirectoriesForAssetBundledByDirectory.FirstOrDefault(path => assetPath.ToLower().StartsWith(path.ToLower()));
		if (fpath != null)
		{
			_assetBundleName = assetPath.Substring(0, fpath.Length);
		}
		
		// A by-subdirectory match overrides the by-directory one and takes one more folder level,
		// e.g. "snd/bgm/a/b" with prefix "snd/bgm" gives bundle "snd/bgm/a". With no further slash
		// after the prefix, the bundle is the prefix itself.
		string rpath = ResourceManager.DirectoriesForAssetBundledBySubDirectory.FirstOrDefault(path => assetPath.ToLower().StartsWith(path.ToLower()));
		if (rpath != null)
		{
			// The length check keeps IndexOf from being given a start index past the end of the
			// string when the path is no longer than the prefix.
			int slash = assetPath.Length > rpath.Length ? assetPath.IndexOf("/", rpath.Length + 1) : -1;
			string ddx = slash >= 0 ? assetPath.Substring(0, slash) : assetPath.Substring(0, rpath.Length);
			_assetBundleName = ddx;
		}
		
		// Removes the bundle name and its slash to leave the name inside the bundle: with bundle
		// "snd/bgm/a", "snd/bgm/a/b" gives "b".
		string _resourceAssetName = assetPath.Replace(_assetBundleName + '/', string.Empty);
		// A by-file directory gives each asset its own bundle: bundle "chara" with asset "x"
		// becomes bundle "chara/x" and asset "x", using the original asset name.
		if (ResourceManager.DirectoriesForAssetBundledByFile.Any(path => path.ToLower() == _assetBundleName.ToLower()))
		{
			_assetBundleName = _assetBundleName + '/' + _assetname;
			_resourceAssetName = _assetname;
		}
		
		string _assetPath = "Assets/" + assetPath;
		
		m_bundlename = _assetBundleName;
		m_assetname = _resourceAssetName;
		// This key is used for the manifest lookup: "snd/bgm/a" becomes "snd^bgm^a".
		m_assetbundlename = _assetBundleName.Replace("/", "^").ToLower();
		m_resourcesPath = _assetPath;
		m_loadall = _loadall;
		m_type = _type;
		m_dodownload = _dodownload;
		m_loadByDependency = _loadByDependency;

		// With no manifest entry, manifestInfo stays null and isCached is false.
		AssetBundleManifestInfo mi = GameManager.getInstance.master.getAssetBundleManifestInfo(m_assetbundlename);
		if (mi != null)
		{
			m_manifestinfo = mi;
			m_cached = ResourceCacheManager.instance.isCached(mi);
		}
		else
		{
			m_manifestinfo = null;
			m_cached = false;
		}
		
		m_abop = null;
		m_rop = null;
		m_abr = null;
		m_abao = null;
		m_rcop = null;

		m_callback = _completed;
		
		// The event starts with the constructor's callback. m_callback keeps that one callback
		// readable through callback even if more handlers are added later.
		completed = _completed;
		isDone = false;
		progress = 0f;
		isError = false;
	}

	public void setAssets(object[] _assets)
	{
		m_assets = _assets;
	}

	public void setAsset(object _asset)
	{
		m_assets = new object[]{_asset};
	}

	/// <summary>
	/// Looks for an entry whose exact runtime type is T first, then for the first entry assignable
	/// to T. Returns default(T) when the array is null or empty or nothing matches.
	/// </summary>
	public T asset<T>()
	{
		if (m_assets == null || m_assets.Length <= 0)
		{
			return default(T);
		}
		for (int i = 0; i < m_assets.Length; i++)
		{
			if ((m_assets[i] != null) && (m_assets[i].GetType() == typeof(T)))
			{
				return (T)m_assets[i];
			}
		}
		/// 型変換出来るか
		for (int i = 0; i < m_assets.Length; i++)
		{
			if ((m_assets[i] != null) && (m_assets[i] is T))
			{
				return (T)m_assets[i];
			}
		}
		return default(T);
	}

	/// <summary>
	/// Collects every non-null entry that is a T, in array order. Returns an empty array, never
	/// null, when there are no assets.
	/// </summary>
	public T[] allasset<T>()
	{
		List<T> l = new List<T>();
		if (m_assets == null || m_assets.Length <= 0)
		{
			return l.ToArray();
		}
		for(int i = 0; i < m_assets.Length; i++)
		{
			if (m_assets[i] != null)
			{
				/// 完全に同じ型のClipがある場合
				if ((m_assets[i].GetType() == typeof(T)) || (m_assets[i] is T))
				{
					l.Add((T)m_assets[i]);
				}
			}
		}
		return l.ToArray();
	}

	public AssetBundle bundle
	{
		get { return m_bundle; }
		set { m_bundle = value; }
	}

	public string AssetBundleName
	{
		get { return m_assetbundlename; }
	}

	public string bundlename
	{
		get { return m_bundlename; }
	}

	public string assetname
	{
		get { return m_assetname; }
	}

	public string resourcesPath
	{
		get { return m_resourcesPath; }
	}

	public bool loadAll
	{
		get { return m_loadall; }
	}

	public Action<ResourceOperation> callback
	{
		get { return m_callback; }
	}

	public Type type
	{
		get { return m_type; }
	}

	public bool dodownload
	{
		get { return m_dodownload; }
	}

	public bool loadByDependency
	{
		get { return m_loadByDependency; }
	}

	public AssetBundleManifestInfo manifestInfo
	{
		get { return m_manifestinfo; }
	}

	public bool isCached
	{
		get { return m_cached; }
	}

	public AssetBundles.AssetBundleLoadAssetOperation abop
	{
		get { return m_abop; }
		set { m_abop = value; }
	}

	public AssetBundleRequest abr
	{
		get { return m_abr; }
		set { m_abr = value; }
	}

	public AssetBundleCacheManager.AssetBundleLoadOperation abao
	{
		get { return m_abao; }
		set { m_abao = value; }
	}

	public ResourceRequest rop
	{
		get { return m_rop; }
		set { m_rop = value; }
	}

	public ResourceCacheManager.ResourceCacheOperation rcop
	{
		get { return m_rcop; }
		set { m_rcop = value; }
	}

	public bool isDecoding { get; set; }

	/// <summary>
	/// True while an abop, abr, abao or rcop request is stored, or while decoding is flagged.
	/// </summary>
	public bool isOperating
	{
		get
		{
			return
			(
				(abop != null) ||
				(abr != null) ||
				(abao != null) ||
				(rcop != null) ||
				isDecoding
			);
		}
	}

	public bool isDone { get; set; }
	public float progress { get; set; }
	public bool isError { get; set; }

	/// <summary>
	/// An empty asset name means only the bundle itself is loaded, with no asset taken from it.
	/// </summary>
	public bool isLoadOnly
	{
		get { return string.IsNullOrEmpty(assetname); }
	}

	public event Action<ResourceOperation> completed;

	/// <summary>
	/// On error, handlers receive null instead of this operation, so every handler must check its
	/// argument before use.
	/// </summary>
	public void CallComplete ()
	{
		if (completed != null)
		{
			completed(isError ? null : this);
		}
	}
}
}
