/*
 * Save record for UI history, holding a string list and a nested PVP click counter, stored under
 * UserSaveDataType.UIHistory.
 */
namespace Lambda
{
    [System.Serializable]
    public class UserSaveData_UIHistory : UserSaveDataBase
    {

        public string[] uilist;

        public UserSaveData_UIHistory_Battle_PVP pvpBattle = new UserSaveData_UIHistory_Battle_PVP();

        public UserSaveData_UIHistory() : base()
        {

        }

        public override UserSaveDataType GetSaveDataType()
        {
            return UserSaveDataType.UIHistory;
        }
    }

    /// <summary>
    /// Serializable so that JsonUtility writes it nested inside the UIHistory JSON.
    /// </summary>
    [System.Serializable]
    public class UserSaveData_UIHistory_Battle_PVP
    {
        public int clickBattleBtnCount;
        public UserSaveData_UIHistory_Battle_PVP()
        {
        }



    }


}
