/*
 * Lazy singleton that holds one in-memory save record per UserSaveDataType value. On construction
 * it finds every concrete UserSaveDataBase subclass in the assembly by reflection. For each enum
 * value it then loads the encrypted JSON file if present, or builds and saves a fresh record. Load
 * and Save convert records to and from JSON with JsonUtility and encrypt with AesUtil's default
 * key, with paths from UserSaveDataBase. The type scan must run before any Load or Create, because
 * both read it.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Lambda
{


    /// <summary>
    /// セーブデータの保管管理クラス
    /// </summary>
    public class UserSaveDataManager
    {
        /// <summary>
        /// Created on first access to getInstance and then kept in this static field.
        /// </summary>
        static UserSaveDataManager _instance;

        /// <summary>
        /// ユーザー情報関連のセーブデータ
        /// </summary>
        private Dictionary<UserSaveDataType, UserSaveDataBase> userSaveDataDict;
        /// <summary>
        /// Deferred LINQ query, so the assembly's types are scanned again each time it is
        /// enumerated.
        /// </summary>
        private IEnumerable<Type> _userSaveDataTypes;


        /// <summary>
        /// Order matters: CreateUserSaveDatas calls Load and Create, which both read
        /// _userSaveDataTypes.
        /// </summary>
        private UserSaveDataManager()
        {
            InitUserSaveDataClassTypes();
            CreateUserSaveDatas();
        }


        public static UserSaveDataManager getInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserSaveDataManager();

                }
                return _instance;
            }
        }


        /// <summary>
        /// Rebuilds the dictionary from scratch, so calling it again drops any unsaved in-memory
        /// changes. A file that exists but gives null from Load is logged, then replaced by a new
        /// record that is saved over it.
        /// </summary>
        private void CreateUserSaveDatas()
        {

            userSaveDataDict = new Dictionary<UserSaveDataType, UserSaveDataBase>();

            //ユーザー情報関連のセーブデータ作成
            UserSaveDataType[] userPrams = (UserSaveDataType[])Enum.GetValues(typeof(UserSaveDataType));


            foreach (UserSaveDataType pEnumType in userPrams)
            {

                bool isCreateNewData = true;

                //セーブデータが存在してたら確認する
                string path = UserSaveDataBase.GetFilePath(pEnumType, true);
                if (FileUtility.IsFileExists(path))
                {
                    
                    UserSaveDataBase saveTypeData = Load(pEnumType);
                    if (saveTypeData != null)
                    {
                        isCreateNewData = false;
                        userSaveDataDict.Add(pEnumType, saveTypeData);
                    }
                    else
                    {
                        Debug.LogError(string.Format("Can't Load SaveData [{0}], file is corrucpted.", pEnumType.ToString()));
                        isCreateNewData = true;
                    }


                }


                if (isCreateNewData)
                {
                    //無ければ新規作成
                    UserSaveDataBase newData = Create(pEnumType);
                    userSaveDataDict.Add(pEnumType, newData);
                    Save(pEnumType);
                }
                
            }

        }

        public void RemoveUserSaveDataFolder(string createdUuid)
        {
            FileUtility.DeleteDirectory(UserSaveDataBase.GetUserSaveDataFolderPath(createdUuid));
        }

        /// <summary>
        /// Creates the per-user folder, then reloads every record from the paths that
        /// UserSaveUtility derives from UserInfo.GetUUID.
        /// </summary>
        public void CreateUserSaveDataFolder(UserInfo createdUserInfo)
        {
            FileUtility.CreateDirectory(UserSaveDataBase.GetUserSaveDataFolderPath(createdUserInfo.uuid));
            CreateUserSaveDatas();
        }




        public static void CreateUserSaveDataList(UserInfo createdUserInfo)
        {


        }


        /// <summary>
        /// Keeps only concrete types assignable to UserSaveDataBase, so the abstract base is
        /// excluded.
        /// </summary>
        public void InitUserSaveDataClassTypes()
        {
            _userSaveDataTypes = from t in Assembly.GetExecutingAssembly().GetTypes()
                                 where typeof(UserSaveDataBase).IsAssignableFrom(t) && !t.IsAbstract
                                 select t;

        }


        /// <summary>
        /// Reads and decrypts the file, then deserializes it into the class chosen by
        /// GetUserSaveClassType. Decryption errors propagate as exceptions; null is returned only
        /// when FromJson gives null.
        /// </summary>
        public UserSaveDataBase Load(UserSaveDataType pEnumType)
        {

            //セーブデータのロード
            string filePath = UserSaveDataBase.GetFilePath(pEnumType, true);

            byte[] encryptedBytes = FileUtility.ReadBytes(filePath);

            // Trim removes whitespace around the JSON text before parsing.
            string json = AesUtil.DecryptString_Aes(encryptedBytes, System.Text.Encoding.UTF8, null, null).Trim();
            

            Type userSaveType = GetUserSaveClassType(pEnumType);
            object jsonOut = UnityEngine.JsonUtility.FromJson(json, userSaveType);
            if (jsonOut != null)
            {
                return (jsonOut as UserSaveDataBase);
            } else
            {
                return null;
            }
        }



        /// <summary>
        /// Saves the in-memory record for pEnumType; a type missing from the dictionary throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        public bool Save(UserSaveDataType pEnumType)
        {
            UserSaveDataBase data = userSaveDataDict[pEnumType];
            if (data == null)
            {
                return false;
            }
            string json = UnityEngine.JsonUtility.ToJson(data);
            byte[] encryptedBytes = AesUtil.EncryptString_Aes(json, System.Text.Encoding.UTF8, null, null);
            FileUtility.WriteBytes(UserSaveDataBase.GetFilePath(pEnumType, true), encryptedBytes);
            return true;
        }

        /// <summary>
        /// Writes the given record straight to its type's file without storing it in the
        /// dictionary, so the in-memory copy is not replaced.
        /// </summary>
        public bool Save(UserSaveDataBase saveData)
        {
            if (saveData == null)
            {
                return false;
            }
            string json = UnityEngine.JsonUtility.ToJson(saveData);
            byte[] encryptedBytes = AesUtil.EncryptString_Aes(json, System.Text.Encoding.UTF8, null, null);
            FileUtility.WriteBytes(UserSaveDataBase.GetFilePath(saveData.GetSaveDataType(), true), encryptedBytes);
            return true;
        }


        /// <summary>
        /// Removes only the file; the in-memory record stays and a later Save writes it again.
        /// </summary>
        public void Delete(UserSaveDataType pEnumType)
        {
            FileUtility.DeleteFile(UserSaveDataBase.GetFilePath(pEnumType, true));
        }


        /// <summary>
        /// Matches by name suffix, so SystemSetting selects UserSaveData_SystemSetting. First
        /// throws if no class name ends with the enum name; if several do, the first in assembly
        /// order wins.
        /// </summary>
        public Type GetUserSaveClassType(UserSaveDataType pEnumType)
        {
            return (from t in _userSaveDataTypes
                    where t.Name.EndsWith(pEnumType.ToString())
                    select t).First();
        }


        /// <summary>
        /// Instantiates each save class and keeps the first whose GetSaveDataType equals the
        /// requested value. Every subclass therefore needs a public parameterless constructor, and
        /// First throws if none matches.
        /// </summary>
        private UserSaveDataBase Create(UserSaveDataType pUserSaveDataType)
        {
            return (from type in _userSaveDataTypes
                    select CreateSpecific(type, pUserSaveDataType) into userDataInstance
                    where userDataInstance != null
                    select userDataInstance).First();
        }


        private UserSaveDataBase CreateSpecific(Type type, UserSaveDataType pEnumType)
        {
            var userDataInstance = (UserSaveDataBase)Activator.CreateInstance(type);


            if (userDataInstance.Is(pEnumType))
            {
                return userDataInstance;
            }
            return null;
        }


        /// <summary>
        /// Returns the first record that is a T, in dictionary order, or null if there is none.
        /// </summary>
        public T GetUserSaveData<T>() where T : UserSaveDataBase
        {

            T save = null as T;


            foreach (UserSaveDataBase data in userSaveDataDict.Values)
            {
                if (data != null)
                {
                    if (data is T)
                    {
                        return data as T;
                    }
                }
            }


            return save;

        }
        public UserSaveDataBase GetUserSaveData(UserSaveDataType pEnumType)
        {
            if (userSaveDataDict.ContainsKey(pEnumType))
            {
                return userSaveDataDict[pEnumType];
            }
            return null;

        }



        // 保存系


        public bool SaveUserDataAll<T>()
        {

            // Saves only the first record that is a T, then returns true.
            if (userSaveDataDict == null)
            {
                return false;
            }

            foreach (var type in userSaveDataDict.Keys)
            {
                if (userSaveDataDict[type] != null)
                {
                    if (userSaveDataDict[type] is T)
                    {
                        Save(type);
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 指定した型のユーザ情報か特定して削除
        /// </summary>
        public bool DeleteUserDataAll<T>()
        {
            // Deletes only the file of the first record that is a T.
            if (userSaveDataDict == null)
            {
                return false;
            }

            foreach (var type in userSaveDataDict.Keys)
            {
                if (userSaveDataDict[type] != null)
                {
                    if (userSaveDataDict[type] is T)
                    {
                        Delete(type);
                        return true;

                    }

                }
            }
            return false;
        }



        /// <summary>
        /// Null if the SystemSetting entry is missing or is not a UserSaveData_SystemSetting.
        /// </summary>
        public UserSaveData_SystemSetting savaData_SystemSetting
        {
            get
            {
                return GetUserSaveData(UserSaveDataType.SystemSetting) as UserSaveData_SystemSetting;
            }

        }
        public UserSaveData_UIHistory savaData_UIHistory
        {
            get
            {
                return GetUserSaveData(UserSaveDataType.UIHistory) as UserSaveData_UIHistory;
            }

        }


    }
}
