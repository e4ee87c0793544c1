/*
 * Handles persistence of user settings and of generic keyed values. loadSettingData returns the
 * stored setting object. The first time none exists, it creates one with default flags and
 * volumes, stores it and saves the system-setting data at once. saveSettingData replaces the
 * stored object and saves it. The generic save and load pass straight to PlayerPrefsController,
 * and deleteUser removes a user's entry from PlayerPrefs by its key.
 */
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// ゲーム情報.
    /// </summary>
    public class GameInfoUtility
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public GameInfoUtility()
        {
        }

        /// <summary>
        /// 設定情報を取得する.
        /// </summary>
        public static UserSettingInfo loadSettingData()
        {
            UserSettingInfo settingInfo = UserSaveDataManager.getInstance.savaData_SystemSetting.settingInfo;
            // Defaults are built only when nothing is stored; an existing object is returned
            // unchanged, without filling any of its fields.
            if (settingInfo == null)//settingInfoが未設定状態の時に情報を作る
            {
                settingInfo = new UserSettingInfo();
                //売却設定
                settingInfo.autoSellStar1ItemFlg = false;
                settingInfo.autoSellStar2ItemFlg = false;
                settingInfo.autoSellStar3ItemFlg = false;
                settingInfo.autoSellStar1CharaFlg = false;
                settingInfo.autoSellStar2CharaFlg = false;
                settingInfo.autoSellStar3CharaFlg = false;

                //位置情報保持
                settingInfo.autoUpdateCurrentLocationFlg = true;

                //ミュートON/OFF
                settingInfo.muteflg = false;

                //通知設定
                settingInfo.maxMoneyNotificationFlg = true;//所持金上限通知
                settingInfo.maxFoodNotificationFlg = true;//兵糧上限通知
                settingInfo.facilityCompleteNotificationFlg = true; //建築完了通知
                settingInfo.eventStartNotificationFlg = true;//イベント開始通知
                settingInfo.dailyEventStartNotificationFlg = true;//デイリーイベント開始通知

                //音設定
                settingInfo.maxVolume = 1.0f;
                settingInfo.minVolume = 0.0f;
                settingInfo.bgmVolume = 1.0f; //maxVolume,minVolumeの範囲内で調整
                settingInfo.seVolume = 1.0f; //maxVolume,minVolumeの範囲内で調整
                settingInfo.variableValue = 0.1f;//バーを動かす度のボリューム増減値

                // The new object is stored before saving, so the next call finds it and skips this
                // branch. The Save result is not checked here.
                UserSaveDataManager.getInstance.savaData_SystemSetting.settingInfo = settingInfo;
                UserSaveDataManager.getInstance.Save(UserSaveDataType.SystemSetting);
            }
            return settingInfo;
        }

        /// <summary>
        /// 設定情報を保存する
        /// </summary>
        /// <param name="settingInfo">保存する設定情報</param>
        public static bool saveSettingData(UserSettingInfo settingInfo)
        {
            UserSaveDataManager.getInstance.savaData_SystemSetting.settingInfo = settingInfo;
            // Returns the Save result so callers can detect a failed write. The in-memory object
            // has already been replaced even when saving fails.
            return UserSaveDataManager.getInstance.Save(UserSaveDataType.SystemSetting);
        }

        public static bool save<T>(string key, T data)
        {
            bool result = PlayerPrefsController.save<T>(key, data);
            return result;
        }

        public static T load<T>(string key)
        {
            T result = PlayerPrefsController.load<T>(key);
            return result;
        }

        /// <summary>
        /// セーブデータを削除する
        /// </summary>
        public static void deleteUser(string id)
        {
            // The key is the prefix plus the ID, so ID "7" gives "USERDATA_7". It must match the
            // key the user data was stored under.
            string key = "USERDATA_" + id;
            PlayerPrefs.DeleteKey(key);
        }
    }
}
