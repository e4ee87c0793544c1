/*
 * Describes one sound asset with identifiers, bundle and asset names, a path, three flags and a
 * validity range, all set and read through unchecked properties. debugInfo builds a one-line text
 * summary of part of this state.
 */
using System;

namespace Lambda
{

	[System.Serializable]
	public class MasterSoundInfo
	{

		private string m_ID;
		private string m_type;
		private string m_assetBundleName;
		private string m_assetName;
		private string m_pathName;
		private bool   m_bInitLoad;
		private bool   m_bLoop;
		private bool   m_bFade;
		private DateTime m_validFrom;
		private DateTime m_validFor;

		public MasterSoundInfo()
		{

			m_bInitLoad = false;
			m_bLoop   = false;
		}

		public string id {
			set { m_ID = value; }
			get { return m_ID; }
		}

		public string type {
			set { m_type = value; }
			get { return m_type; }
		}

		public string assetBundle {
			set { m_assetBundleName = value; }
			get { return m_assetBundleName; }
		}

		public string asset {
			set { m_assetName = value; }
			get { return m_assetName; }
		}

		public string path {
			set { m_pathName = value; }
			get { return m_pathName; }
		}

		public bool isInitLoad {
			set { m_bInitLoad = value; }
			get { return m_bInitLoad; }
		}

		public bool isloop {
			set { m_bLoop = value; }
			get { return m_bLoop; }
		}

		public bool isFade {
			set { m_bFade = value; }
			get { return m_bFade; }
		}

		public DateTime validfrom {
			set { m_validFrom = value; }
			get { return m_validFrom; }
		}

		public DateTime validfor {
			set { m_validFor = value; }
			get { return m_validFor; }
		}

		/// <summary>
		/// Joins the ID, bundle, asset, path, init-load flag and loop flag, leaving out type, fade
		/// and the validity dates. For example, it gives "-&gt; se1 : bgm : clip,path,False,True,",
		/// and null strings show as nothing.
		/// </summary>
		public string debugInfo()
		{
			string ret = "-> ";
			ret = ret + m_ID + " : ";
			ret = ret + m_assetBundleName + " : ";
			ret = ret + m_assetName + ",";
			ret = ret + m_pathName + ",";
			ret = ret + m_bInitLoad + ",";
			ret = ret + m_bLoop + ",";
			return ret;
		}



	}

}
