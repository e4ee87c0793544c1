/*
 * Builds folder paths for save files under Unity's persistentDataPath. Each user gets a subfolder
 * named by encrypting their id with UserSaveDataBase.GetEncryptFileName, or tempUser while no id
 * is available. UserTempSaveData_Folder adds a fixed "0" subfolder ending in a slash.
 */
using UnityEngine;
namespace Lambda
{
    /// <summary>
    /// ユーザIdやセーブデータなどユーザごとのデータをファイルへ出力するクラス
    /// </summary>
    public class UserSaveUtility
    {



        // Application.persistentDataPath　端末の永続データを保存するパスを取得できる
        /*　プラットフォーム	パス
            Webプレイヤー	ブラウザがキャッシュを管理しているディレクトリ配下のパス
            スタンドアロン	macOS	~/Library/Application Support/Company Name/Product Name
                            ~/Library/Application Support/unity.Company Name.Product Name
            Windows	%userprofile%\AppData\LocalLow\Company Name\Product Name
            iOS	Application/Documents
            Android	/data/data/パッケージ名/files
            （参照：https://docs.unity3d.com/ScriptReference/Application-persistentDataPath.html）
        */

        // 永続データ保存場所、ユーザーデータ関連　<- unityのドキュメントでは『プレイヤーデータを保存する』下記のようにデバイスに応じて管理場所が違う
        public static string SystemSaveData_Folder
        {
            get
            {
                return Application.persistentDataPath;
            }
        }

        // 永続データ保存場所、ユーザーデータ個別
        public static string SystemSaveData_Folder_User
        {
            get
            {
                // Read on every access, so the path switches once GetUUID returns a non-empty
                // value.
                string uuid = UserInfo.GetUUID();
                if (string.IsNullOrEmpty(uuid) == false)
                {
                    return SystemSaveData_Folder + "/" + UserSaveDataBase.GetEncryptFileName(uuid);
                }

                return SystemSaveData_Folder + "/tempUser";
            }
        }
        /// <summary>
        /// ユーザー毎に決定したIDから暗号化したフォルダ名でセーブフォルダを作る
        /// </summary>
        public static string UserTempSaveData_Folder
        {
            get
            {
                // Example: with persistent path P and no id this gives "P/tempUser/0/".
                return SystemSaveData_Folder_User + "/" + 0 + "/";
            }
        }

    }
}
