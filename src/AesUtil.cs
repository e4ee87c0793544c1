/*
 * Wraps AES-CBC encryption for two uses: save data, where byte arrays are encrypted with a
 * built-in key and IV unless others are passed, and a string/Base64 path that always needs a
 * caller-supplied key and IV. EncryptBytes_Aes and DecryptBytes_Aes stream through a CryptoStream,
 * and the string helpers add text encoding on top of them. AesEncrypt and AesDecrypt instead
 * transform the whole buffer in one TransformFinalBlock call. Ciphertext from one pair decrypts
 * with the other only when key, IV and padding match. SimpleTest and
 * SimulationServerApiResponseDecrypt only log round trips through Debug.Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Lambda
{

    public class AesUtil 
    {
        /// <summary>
        /// Default save-data IV; its UTF-8 bytes must be 16 long to match the 128-bit block size,
        /// or assigning aes.IV throws.
        /// </summary>
        private const string AesIV_SaveData = "IV-PLACEHOLDER-0";
        /// <summary>
        /// Default save-data key; its UTF-8 bytes must be a legal AES key length for the 256-bit
        /// setting below, and changing it makes every existing save file and every encrypted file
        /// or folder name unreachable.
        /// </summary>
        private const string AesKey_SaveData = "AES-KEY-PLACEHOLDER-0123456789AB";
        private const PaddingMode pddingMode = PaddingMode.PKCS7;

        /// <summary>
        /// Converts a string to key or IV bytes one byte per character through ASCII, so any
        /// non-ASCII character becomes '?'.
        /// </summary>
        private static byte[] GetAesIV(string pAesIV)
        {
            return System.Text.Encoding.ASCII.GetBytes(pAesIV);
        }

        /// <summary>
        /// Same ASCII conversion as GetAesIV, named for key use.
        /// </summary>
        private static byte[] GetAesKey(string pAesKey)
        {
            return System.Text.Encoding.ASCII.GetBytes(pAesKey);
        }


        /// <summary>
        /// Encrypts with AES-CBC and AesManaged's default PKCS7 padding, so the output is the input
        /// rounded up to the next multiple of 16 (10 bytes give 16, 16 bytes give 32). A null or
        /// empty key or IV is replaced by the save-data default, so DecryptBytes_Aes called with
        /// the same null arguments reverses it.
        /// </summary>
        public static byte[] EncryptBytes_Aes(byte[] plainTextBytes, byte[] pKey = null, byte[] pIV = null)
        {
            //パラメタの入力チェック
            if (plainTextBytes == null || plainTextBytes.Length <= 0)
                throw new ArgumentNullException("plainText");

            byte[] encryptedBytes;

            //AESのインスタンスを生成
            using(AesManaged aes = new AesManaged())
            {
                byte[] pAesIV = pIV;
                byte[] pAesKey = pKey;

                //もし鍵が指定されていない時は既定の値をセット
                if (pAesKey == null || pAesKey.Length <= 0)
                {
                    pAesKey = System.Text.Encoding.UTF8.GetBytes(AesKey_SaveData);
                }

                //もし初期化ベクタが指定されていない時は既定の値をセット
                if (pAesIV == null || pAesIV.Length <= 0)
                {
                    pAesIV = System.Text.Encoding.UTF8.GetBytes(AesIV_SaveData);
                }


                // These settings must stay identical to DecryptBytes_Aes, or stored data no longer
                // decrypts.
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Key = pAesKey;
                aes.IV = pAesIV;

                //暗号器の生成
                System.Security.Cryptography.ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                // The CryptoStream must be disposed before ToArray so that the final padded block
                // is flushed into encryptStream; ToArray still works after that disposal closes
                // the MemoryStream.
                using (MemoryStream encryptStream = new MemoryStream())
                {
                    //暗号化されたストリームの生成
                    using (CryptoStream cs = new CryptoStream(encryptStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        //暗号化を実行し、ストリームへ出力
                        using (BinaryWriter sw = new BinaryWriter(cs))
                        {
                            // BinaryWriter.Write(byte[]) writes the raw bytes with no length
                            // prefix, so the ciphertext holds only the plaintext.
                            sw.Write(plainTextBytes);
                        }
                    }
                    //暗号化されたバイト配列を取得
                    encryptedBytes = encryptStream.ToArray();
                }
            }
            return encryptedBytes;
        }


        /// <summary>
        /// Reverses EncryptBytes_Aes with the same default substitution for a null or empty key or
        /// IV. The CryptoStream strips PKCS7 padding while reading, so the result has the original
        /// plaintext length; a wrong key, IV or truncated input can throw a CryptographicException
        /// at the final block.
        /// </summary>
        public static byte[] DecryptBytes_Aes(byte[] cipherTextBytes, byte[] pKey = null, byte[] pIV = null)
        {
            //パラメタの入力チェック
            if (cipherTextBytes == null || cipherTextBytes.Length <= 0)
                throw new ArgumentNullException("cipherText");

            List<byte> decryptedBytes = new List<byte>();

            //AESのインスタンスを生成
            using (AesManaged aes = new AesManaged())
            {
                byte[] pAesIV = pIV;
                byte[] pAesKey = pKey;

                
                //もし鍵が指定されていない時は既定の値をセット
                if (pAesKey == null || pAesKey.Length <= 0)
                {
                    pAesKey = System.Text.Encoding.UTF8.GetBytes(AesKey_SaveData);
                }

                //もし初期化ベクタが指定されていない時は既定の値をセット
                if (pAesIV == null || pAesIV.Length <= 0)
                {
                    pAesIV = System.Text.Encoding.UTF8.GetBytes(AesIV_SaveData);
                }



                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.KeySize = 256;
                aes.BlockSize = 128; //AESの初期化ベクトルサイズ

                aes.Key = pAesKey;
                aes.IV = pAesIV;

                //復号器の生成
                System.Security.Cryptography.ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream decryptStream = new MemoryStream(cipherTextBytes))
                {
                    //復号化されたストリームの生成
                    using (CryptoStream cs = new CryptoStream(decryptStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        //復号化を実行し、ストリームへ出力
                        using (BinaryReader sr = new BinaryReader(cs))
                        {
                            // Reads in 1024-byte chunks until Read returns 0 at end of stream,
                            // copying only readCount bytes each time because the last chunk is
                            // usually partial.
                            int readLength = 1024;
                            byte[] readBuffer = new byte[readLength];

                            int readCount = 0;
                            while ((readCount = sr.Read(readBuffer, 0, readLength)) > 0)
                            {
                                if (readCount > 0)
                                {
                                    for (int j = 0; j < readCount; j++)
                                    {
                                        decryptedBytes.Add(readBuffer[j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return decryptedBytes.ToArray();
        }

        /// <summary>
        /// Round-trips a fixed sentence through the default-key save-data pair and logs the text,
        /// plaintext bytes, ciphertext, decrypted bytes and restored text for manual comparison.
        /// </summary>
        public static void SimpleTest()
        {

            string beforeText = "Let's test aes crypto process.";

            byte[] inputBytes = Encoding.UTF8.GetBytes(beforeText);

            byte[] cipherBytes = EncryptBytes_Aes(inputBytes,null,null);
            byte[] backToByteArray = DecryptBytes_Aes(cipherBytes, null, null);


            Debug.Log(string.Format("テキスト文字列　元々：{0}", beforeText));
            Debug.Log(string.Format("テキストバイト配列：{0}", FormatBytes(inputBytes)));
            Debug.Log(string.Format("暗号化バイト配列：{0}", FormatBytes(cipherBytes)));
            Debug.Log(string.Format("複合化バイト配列：{0}", FormatBytes(backToByteArray)));
            Debug.Log(string.Format("テキスト文字列　復元：{0}", System.Text.Encoding.UTF8.GetString(backToByteArray)));
        }

        /// <summary>
        /// Encodes with pEncoder and then encrypts; read it back with DecryptString_Aes using the
        /// same encoding, key and IV.
        /// </summary>
        public static byte[] EncryptString_Aes(string pText, System.Text.Encoding pEncoder, byte[] pKey = null, byte[] pIV = null)
        {
            byte[] bytes = pEncoder.GetBytes(pText);
            return EncryptBytes_Aes(bytes, pKey, pIV);
        }

        /// <summary>
        /// Decrypts, drops trailing zero bytes, then decodes with pEncoder. Example: decrypted
        /// bytes 41 42 00 00 give tailOfZeroCount 2, RemoveRange(2, 2) leaves 41 42, and the result
        /// is "AB".
        /// </summary>
        public static string DecryptString_Aes(byte[] cipherTextBytes, System.Text.Encoding pEncoder, byte[] pKey = null, byte[] pIV = null)
        {
            byte[] bytes = DecryptBytes_Aes(cipherTextBytes, pKey, pIV);

            //後ろの方が0で追加されてくるので、後ろの数をカウントして消す
            List<byte> listBytes = new List<byte>(bytes);
            int tailOfZeroCount = 0;
            for (int i = bytes.Length - 1; i > 0;i--)
            {
                if(bytes[i] == 0)
                {
                    tailOfZeroCount++;
                    continue;
                } else
                {
                    break;
                }
            }
            if(tailOfZeroCount >0)
            {
                listBytes.RemoveRange(bytes.Length - tailOfZeroCount, tailOfZeroCount);
            }
            
            return pEncoder.GetString(listBytes.ToArray());
        }


        /// <summary>
        /// Renders each byte as two uppercase hex digits followed by two spaces, starting a new
        /// line before every countInLine-th byte, including the first. With countInLine 4 and six
        /// bytes, the output is a newline, four values, a newline and then two values.
        /// </summary>
        public static string FormatBytes(byte[] bytes, byte countInLine = 128)
        {
            StringBuilder str_sb = new StringBuilder();


            int index = 0;

            foreach (byte bt in bytes)
            {
                if (index++ % countInLine == 0)
                {
                    str_sb.Append('\n');
                }

                str_sb.Append(string.Format("{0:X2}  ", bt));
            }
            str_sb.Append('\b');

            return str_sb.ToString();
        }







        /// <summary>
        /// Encodes the text, encrypts it with the caller's key and IV, and returns Base64 so the
        /// result can travel as text; null or empty input returns an empty string rather than
        /// ciphertext.
        /// </summary>
        public static string AesEncrypt(string rawInput, byte[] key, byte[] iv, System.Text.Encoding encoder)
        {
            if (string.IsNullOrEmpty(rawInput))
            {
                return string.Empty;
            }




            //入力データは文字列だがHTTPリクエストで送信するのでBase64でエンコードする
            byte[] inputBytes = encoder.GetBytes(rawInput);
            byte[] encryptBytes = AesEncrypt(inputBytes, key, iv);

            if (encryptBytes != null)
            {
                return Convert.ToBase64String(encryptBytes);
            }
            return null;
        }

        /// <summary>
        /// Encrypts the whole buffer with AES-CBC and PKCS7 in one TransformFinalBlock call. Unlike
        /// EncryptBytes_Aes there is no default key or IV, so a missing one throws. Null input
        /// returns null, and empty input still yields one full 16-byte padding block.
        /// </summary>
        public static byte[] AesEncrypt(byte[] inputBytes, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (inputBytes == null)
                return null;






            if (key == null || iv == null || key.Length < 1 || iv.Length < 1)
            {
                throw new ArgumentException("Key/Iv is null.");
            }


            // Settings mirror AesDecrypt so the pair round-trips; changing one side alone breaks
            // decryption.
            using (AesManaged rijndaelCipher = new AesManaged
            {
                Key = key,
                IV = iv,
                KeySize = 256, //鍵長，大きくすると強くなる
                BlockSize = 128, //AESの初期化ベクトルサイズ
                Mode = CipherMode.CBC, //暗号利用モード
                Padding = PaddingMode.PKCS7 //要するにどのようにして穴埋めするか
            })
            using (var encryptor = rijndaelCipher.CreateEncryptor(key, iv))
            {
                return encryptor.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
            }
        }

        /// <summary>
        /// Base64-decodes, decrypts with the given key and IV, and always decodes the plaintext as
        /// UTF-8, so it matches AesEncrypt only when that call used UTF-8. Null or empty input
        /// returns null, and malformed Base64 throws a FormatException from Convert.
        /// </summary>
        public static string AesDecrypt(string encryptedInput, byte[] key, byte[] iv)
        {
            if (string.IsNullOrEmpty(encryptedInput))
            {
                return null;
            }

            byte[] inputBytes = Convert.FromBase64String(encryptedInput);


            byte[] decryptBytes = AesDecrypt(inputBytes, key, iv);


            return System.Text.Encoding.UTF8.GetString(decryptBytes);
        }

        /// <summary>
        /// Reverses AesEncrypt(byte[]) and removes the PKCS7 padding, so 32 bytes of ciphertext
        /// from a 20-byte plaintext come back as 20 bytes. A wrong key or IV, or an input length
        /// that is not a multiple of 16, throws from TransformFinalBlock.
        /// </summary>
        public static byte[] AesDecrypt(byte[] encryptedinputBytes, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (encryptedinputBytes == null)
                return null;


            if (key == null || iv == null || key.Length < 1 || iv.Length < 1)
            {
                throw new ArgumentException("Key/Iv is null.");
            }


            using (AesManaged rijndaelCipher = new AesManaged
            {
                Key = key,
                IV = iv,
                KeySize = 256, //鍵長，大きくすると強くなる
                BlockSize = 128,  //AESの初期化ベクトルサイズ
                Mode = CipherMode.CBC,  //暗号利用モード
                Padding = PaddingMode.PKCS7      //要するにどのようにして穴埋めするか
            })
            using (var decryptor = rijndaelCipher.CreateDecryptor(key, iv))
            {
                byte[] bytes = decryptor.TransformFinalBlock(encryptedinputBytes, 0, encryptedinputBytes.Length);
                return bytes;
            }
        }



        /// <summary>
        /// Compares local encryption with encrypted files on disk. Each file is split into a
        /// 16-byte prefix, used as the IV, and a ciphertext body; both a local ciphertext and that
        /// body are decrypted with the same key, and every stage is logged. Index i pairs each
        /// expected plaintext with its file, so both arrays must stay the same length.
        /// </summary>
        public static void SimulationServerApiResponseDecrypt()
        {
            string aesKey = "12345678901234567890123456789012";

            string[] pInputStrArr = { "1234567890", "{\"Kind\":\"Login\",\"ID\":\"1C454858231\",\"ErrorCD\":\"0\",\"Body\":\"{\"UID\":4}\"}" };
            string[] testFileArr = { Application.dataPath + "/ResourceOutter/ApiResponse/Encrypt/cipher1234567890",
                                     Application.dataPath + "/ResourceOutter/ApiResponse/Encrypt/cipherBin" };




            for (int i = 0; i < pInputStrArr.Length; i++)
            {
                string testFilePath = testFileArr[i];


                byte[] loaded = FileUtility.ReadBytes(testFilePath);

                // A file shorter than 16 bytes cannot hold the IV prefix, so it is reported and
                // skipped.
                if (loaded == null || loaded.Length < 16)
                {
                    Debug.LogError("Invalid Server Data Length.");
                    continue;
                }


                List<byte> loadedList = new List<byte>(loaded);

                // Example: a 48-byte file gives bytes 0-15 as createdSalt and bytes 16-47 as a
                // 32-byte cryptedBody.
                byte[] createdSalt = loadedList.GetRange(0, 16).ToArray();
                byte[] cryptedBody = loadedList.GetRange(16, loadedList.Count - 16).ToArray();



                // AESのKeyとIvを指定する


                byte[] aesKeyBytes = GetAesIV(aesKey);

                string targetInputTextRaw = pInputStrArr[i];

                byte[] targetInputBytes = System.Text.Encoding.ASCII.GetBytes(targetInputTextRaw);


                // Encrypting the expected text with the same key and prefix gives a reference
                // ciphertext to compare with cryptedBody in the log.
                byte[] encryptedTemp = AesUtil.AesEncrypt(targetInputBytes, aesKeyBytes, createdSalt);

                byte[] test = AesUtil.AesDecrypt(encryptedTemp, aesKeyBytes, createdSalt);
                byte[] test2 = AesUtil.AesDecrypt(cryptedBody, aesKeyBytes, createdSalt);

                Debug.Log(string.Format("テキスト文字列　元々：{0}\n", targetInputTextRaw));
                Debug.Log(string.Format("テキストバイト配列：{0}\n", FormatBytes(targetInputBytes)));
                Debug.Log(string.Format("暗号化バイト配列：{0}\n", FormatBytes(encryptedTemp)));
                Debug.Log(string.Format("暗号化バイト配列  サーバ側：{0}\n", FormatBytes(cryptedBody)));
                Debug.Log(string.Format("複合化バイト配列：{0}\n", FormatBytes(test)));
                Debug.Log(string.Format("複合化バイト配列： サーバ側 {0}\n", FormatBytes(test2)));
                Debug.Log(string.Format("テキスト文字列　復元：{0}\n", Encoding.UTF8.GetString(test)));
                Debug.Log(string.Format("テキスト文字列　復元：{0}\n", Encoding.UTF8.GetString(test2)));
            }
        }


    }
}
