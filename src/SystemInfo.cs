/*
 * Exposes app and device identifiers as static properties. The static constructor runs on first
 * access: it loads the stored asset bundle version from PlayerPrefs, using "0" when the value is
 * missing or empty. It fills the OS fields from the device only on Android; other platforms get
 * "Unknown-" plus the platform name and empty version and device strings. The asset bundle and
 * master versions can be replaced later through the setters.
 */
using System;
using UnityEngine;

namespace Lambda {
	public static class SystemInfo {

		public static string AppVersion {
			get {
				return "1.00.02";
			}
		}

		public static string BuildNumber {
			get {
				return "1010001001";
			}
		}
        public static readonly string AssetBundleVersionConfigString = "AssetBundleVersion";
        public static string AssetBundleVersion { get; private set; }

		public static long MasterVersion { get; private set; }


		public static string OSType { get; private set; }
		public static string OSVersion { get; private set; }
		public static string DeviceName { get; private set; }

        static SystemInfo()
        {
            string assetBundleVersion = PlayerPrefs.GetString(AssetBundleVersionConfigString);

            if (assetBundleVersion == null || assetBundleVersion == string.Empty)
                assetBundleVersion = "0";

            AssetBundleVersion = assetBundleVersion;

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    OSType = "Android";
                    // Strips the "Android OS " prefix from Unity's operating system string,
                    // keeping only the text that follows it.
                    OSVersion = UnityEngine.SystemInfo.operatingSystem.Replace("Android OS ", String.Empty);
                    DeviceName = UnityEngine.SystemInfo.deviceModel;
                    break;
                default:
                    OSType = "Unknown-" + Application.platform.ToString();
                    OSVersion = String.Empty;
                    DeviceName = String.Empty;
                    break;
            }
        }

        /// <summary>
        /// Sets the Asset Bundle version
        /// </summary>
        public static void storeAssetBundleVersion(string version)
        {
            // This changes only the in-memory value; nothing in this class writes it back under
            // the PlayerPrefs key that the constructor reads.
            AssetBundleVersion = version;
        }
        /// <summary>
        /// Same as storeAssetBundleVersion.
        /// </summary>
        public static void setAssetBundleVersion(string version)
        {
            storeAssetBundleVersion(version);
        }

		public static void setMasterVersion(long version) {
			MasterVersion = version;
		}
	}
}
