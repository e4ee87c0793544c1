/*
 * Save record for a uuid string, "0" on a fresh record, stored under UserSaveDataType.DeviceInfo.
 */
using System;
using UnityEngine;
namespace Lambda
{

    /// <summary>
    /// ユーザIDなどセーブデータの保存
    /// </summary>
    [System.Serializable]
    public class UserSaveData_DeviceInfo : UserSaveDataBase
    {

        public string uuid = "0";

        public UserSaveData_DeviceInfo() : base()
        {

        }

        public override UserSaveDataType GetSaveDataType()
        {
            return UserSaveDataType.DeviceInfo;
        }
    }
}
