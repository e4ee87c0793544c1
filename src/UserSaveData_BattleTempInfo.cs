/*
 * Save record for the last battle id, empty until set, stored under
 * UserSaveDataType.BattleTempInfo.
 */
using System;
using UnityEngine;
namespace Lambda
{

    /// <summary>
    /// 最後のバトル情報（リプレイデータ用）保存
    /// </summary>
    [System.Serializable]
    public class UserSaveData_BattleTempInfo : UserSaveDataBase
    {

        public string battle_id_last = string.Empty;
        public UserSaveData_BattleTempInfo() : base()
        {

        }

        public override UserSaveDataType GetSaveDataType()
        {
            return UserSaveDataType.BattleTempInfo;
        }
    }
}
