/**
 * @file PlayerPrefsController.cs
 * @brief PlayerPrefsController（参照公開）
 */

namespace Lambda
{
    using UnityEngine;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    public class PlayerPrefsController
    {


        public PlayerPrefsController()
        {
        }

        /// <summary>
        /// Serializes the object with BinaryFormatter, encodes the bytes as Base64 and stores the
        /// string. It returns false only when PlayerPrefs throws PlayerPrefsException;
        /// serialization errors are not caught.
        /// </summary>
        public static bool save<T>(string prefKey,T serializableObject)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();

            binaryFormatter.Serialize(memoryStream, serializableObject);

            string saveString = System.Convert.ToBase64String(memoryStream.ToArray());
            try
            {
                PlayerPrefs.SetString(prefKey, saveString);
            }
            catch (PlayerPrefsException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A missing key returns default(T), and so does any failure to deserialize or cast. Text
        /// that is not valid Base64 throws, because it is decoded before the try block.
        /// </summary>
        public static T load<T>(string prefKey)
        {
            if (!PlayerPrefs.HasKey(prefKey))
            {
                return default(T);
            }
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            string saveString = PlayerPrefs.GetString(prefKey);
            MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(saveString));
            try
            {
                T inst = (T)binaryFormatter.Deserialize(memoryStream);
                return inst;
            }
            catch(System.Exception)
            {
            }
            return default(T);
        }
    }
}
