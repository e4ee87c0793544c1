namespace Lambda
{
	/// <summary>
	/// One row of UIManager's menu table: a screen prefab by Resources path, or by asset bundle and
	/// asset name.
	/// </summary>
	public class MenuInfo
	{
		public string menuKey;
		public string menuName;
		public string path;
		public string assetBundleName;
		public string assetName;

		/// <summary>
		/// The screen manages its own popups; setTransion creates nothing for it.
		/// </summary>
		public bool isCYourself;
	}
}
