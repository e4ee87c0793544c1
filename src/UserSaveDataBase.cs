/*
 * Base class for every save record. It stamps the creation time and app version, lets each
 * subclass report its UserSaveDataType, and works out where the record lives on disk. File and
 * folder names are hidden by encrypting the type name or id with AesUtil's default key and writing
 * each ciphertext byte inverted as lowercase hex. The same input always gives the same name, which
 * is how a record is found again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;


namespace Lambda
{

    /// <summary>
    /// セーブデータのデータ構造
    /// </summary>
    public abstract class UserSaveDataBase
    {

        public string createTime;
        public string createAppVer;

        public abstract UserSaveDataType GetSaveDataType();

        public UserSaveDataBase()
        {
            // Local time in the current culture's default string format.
            createTime = System.DateTime.Now.ToString();
            createAppVer = Application.version;

        }

        public bool Is(UserSaveDataType pType)
        {
            return (pType == GetSaveDataType());
        }

        public static string GetFileName(UserSaveDataType pType)
        {
            return pType.ToString();
        }

        public static string GetEncryptFileName(UserSaveDataType pType)
        {
            return GetEncryptFileName(pType.ToString());
        }

        /// <summary>
        /// Example: a five-character name encrypts to one 16-byte block, and XOR with 0xFF turns a
        /// ciphertext byte 0x3C into "c3", giving a 32-character hex name.
        /// </summary>
        public static string GetEncryptFileName(string savaDataFileName)
        {

            byte[] bytes = AesUtil.EncryptBytes_Aes(System.Text.Encoding.ASCII.GetBytes(savaDataFileName), null, null);

            System.Text.StringBuilder str_sb = new System.Text.StringBuilder();
            foreach (byte b in bytes)
            {
                str_sb.Append(string.Format("{0:x2}", (0xFF ^ b)));
            }
            return str_sb.ToString().ToLower();
        }


        /// <summary>
        /// Inverse of GetEncryptFileName: parses two hex digits at a time, undoes the XOR, then
        /// decrypts, so the input must have even length and come from that method.
        /// </summary>
        private static string GetDecryptFileName(string savaDataFileName)
        {

            List<byte> bytesXor = new List<byte>();

            for (int i = 0; i < savaDataFileName.Length; i += 2)
            {
                byte b = (byte)(0xFF ^ byte.Parse(savaDataFileName.Substring(i, 2), System.Globalization.NumberStyles.HexNumber));

                bytesXor.Add(b);
            }

            byte[] bytes = AesUtil.DecryptBytes_Aes(bytesXor.ToArray(), null, null);
            return System.Text.Encoding.ASCII.GetString(bytes);
        }


        // ファイル名にユーザ情報を紐づけ
        public static string GetFilePath(UserSaveDataType pType, bool useEncrypt = true)
        {
            // The unencrypted variant keeps the readable type name under an "orginal" subfolder;
            // the manager always asks for the encrypted path.
            if (!useEncrypt)
            {
                return UserSaveUtility.UserTempSaveData_Folder + "/orginal/" + GetFileName(pType) + ".dat";
            }
            else
            {
                return UserSaveUtility.UserTempSaveData_Folder + "/" + GetEncryptFileName(pType) + ".dat";
            }
        }


        public static string GetUserSaveDataFolderPath(string uuid)
        {
            return UserSaveUtility.UserTempSaveData_Folder + "/" + GetEncryptFileName(uuid);
        }

   

        /// <summary>
        /// Checks only the encrypted path for this record's own type.
        /// </summary>
        public bool CheckIsExisted()
        {
            string savePath = GetFilePath(GetSaveDataType());
            return FileUtility.IsFileExists(savePath);
        }

    }
}
