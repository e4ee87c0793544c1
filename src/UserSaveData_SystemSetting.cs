/*
 * Save record for graphics levels, a settings object and three volume levels, each volume starting
 * at 50 on a fresh record; it is stored under UserSaveDataType.SystemSetting.
 */
using System;
using UnityEngine;




namespace Lambda
{

    /// <summary>
    /// サウンド設定などセーブデータの保存
    /// </summary>
    [System.Serializable]
    public class UserSaveData_SystemSetting : UserSaveDataBase
    {

        public int gaphics_level;
        public int gaphics_antiliasing;

        [SerializeField]
        public UserSettingInfo  settingInfo;

        public int sound_volume_bgm = 50;
        public int sound_volume_voice = 50;
        public int sound_volume_se = 50;


        public UserSaveData_SystemSetting() : base()
        {

        }

        public override UserSaveDataType GetSaveDataType()
        {
            return UserSaveDataType.SystemSetting;
        }
    }

}
