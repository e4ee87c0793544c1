/*
 * Base type for battle commands sent through Photon. Each instance carries a fresh GUID, an owner
 * flag, and created/execute times kept as integer milliseconds. Serialize turns the whole object,
 * subclass fields included, into BinaryFormatter bytes and gzips them. Deserialize reverses this
 * with a binder that admits only listed types, and the string variants add Base64 on top.
 * AllBattleCommandsRegister must run before commands travel, because it gives Photon the header
 * type and every subclass, each with a byte code and these static methods. The nested Vector3 and
 * Quaternion classes carry Unity vectors and rotations in a form the binder accepts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;

namespace Lambda
{
    [Serializable]
	public class NetWorkCommandBase
	{
        /// <summary>
        /// Set to a new GUID string by the constructor. A deserialized copy keeps the sender's
        /// value, because BinaryFormatter restores fields without running the constructor.
        /// </summary>
        public string uuid;
        /// <summary>
        /// Zero means not host and any other value means host, as ownerIsHost reads it.
        /// SetOwnerHost only ever writes 0 or 1.
        /// </summary>
        public int owner;
        /// <summary>
        /// Whole milliseconds, written by SetCreatedAndExcuteTime and read back in seconds by
        /// GetCreateTime. executeTime below follows the same rule.
        /// </summary>
        public int createdTime;
        public int executeTime;

        static ExitGames.Client.Photon.SerializeMethod m_streamSerializeFunc;
        static ExitGames.Client.Photon.DeserializeMethod m_streamDeserializeFunc;

        static ExitGames.Client.Photon.SerializeMethod m_streamSerializeHeaderFunc;
        static ExitGames.Client.Photon.DeserializeMethod m_streamDeserializeHeaderFunc;

        public NetWorkCommandBase()
        {
            this.uuid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Serializable copy of UnityEngine.Vector3 declared in this assembly, so CommandTypeBinder
        /// accepts it. A field typed as the Unity struct would be rejected there.
        /// </summary>
        [Serializable]
        public class Vector3
        {
            public float x;
            public float y;
            public float z;

            public Vector3(float x, float y, float z)
            {
                this.x = x;
                this.y = y;
                this.z = z;
            }

            public static UnityEngine.Vector3 DeConvertData(Vector3 vec3)
            {
                return new UnityEngine.Vector3(vec3.x, vec3.y, vec3.z);
            }

            /// <summary>
            /// A null array gives null, otherwise an array of the same length in the same order.
            /// Each element must be non-null, since DeConvertData reads its fields.
            /// </summary>
            public static UnityEngine.Vector3[] DeConvertDatas(Vector3[] vec3)
            {
                if (vec3 == null)
                    return null;

                UnityEngine.Vector3[] val = new UnityEngine.Vector3[vec3.Length];
                for (int i = 0; i < vec3.Length; ++i)
                {
                    val[i] = DeConvertData(vec3[i]);
                }
                return val;
            }

            public static Vector3 ConvertData(UnityEngine.Vector3 vec3)
            {
                return new Vector3(vec3.x, vec3.y, vec3.z);
            }

            /// <summary>
            /// A null array gives null. UnityEngine.Vector3 is a struct, so no element here can be
            /// null.
            /// </summary>
            public static Vector3[] ConvertDatas(UnityEngine.Vector3[] vec3)
            {
                if (vec3 == null)
                    return null;

                Vector3[] val = new Vector3[vec3.Length];
                for (int i = 0; i < vec3.Length; ++i)
                {
                    val[i] = ConvertData(vec3[i]);
                }
                return val;
            }
        }

        /// <summary>
        /// Same role as the nested Vector3 but for rotations, keeping the four components in x, y,
        /// z, w order as the Unity constructor takes them.
        /// </summary>
        [Serializable]
        public class Quaternion
        {
            public float x;
            public float y;
            public float z;
            public float w;

            public Quaternion(float x, float y, float z, float w)
            {
                this.x = x;
                this.y = y;
                this.z = z;
                this.w = w;
            }

            public static Quaternion ConvertData(UnityEngine.Quaternion rotation)
            {
                return new Quaternion(rotation.x, rotation.y, rotation.z, rotation.w);
            }

            /// <summary>
            /// Requires a non-null array, since its Length is read directly. The result keeps the
            /// input's length and order.
            /// </summary>
            public static Quaternion[] ConvertDatas(UnityEngine.Quaternion[] rotation)
            {
                Quaternion[] refer = new Quaternion[rotation.Length];
                for (int i = 0; i < rotation.Length; ++i)
                {
                    refer[i] = ConvertData(rotation[i]);
                }

                return refer;
            }

            public static UnityEngine.Quaternion DeConvertData(Quaternion rotation)
            {
                return new UnityEngine.Quaternion(rotation.x, rotation.y, rotation.z, rotation.w);
            }

            /// <summary>
            /// Requires a non-null array whose elements are all non-null. Each element's four
            /// fields are copied into a Unity quaternion.
            /// </summary>
            public static UnityEngine.Quaternion[] DeConvertDatas(Quaternion[] rotation)
            {
                UnityEngine.Quaternion[] refer = new UnityEngine.Quaternion[rotation.Length];
                for (int i = 0; i < rotation.Length; ++i)
                {
                    refer[i] = DeConvertData(rotation[i]);
                }

                return refer;
            }
        }

        /// <summary>
        /// Any non-zero owner counts as host, so a value other than 0 or 1 set directly on the
        /// field still reads as host.
        /// </summary>
        public bool ownerIsHost()
        {
            if (owner == 0)return false;
            return true;
        }

        public void SetOwnerHost(bool isHost)
        {
            if (!isHost)
                owner = 0;
            else
                owner = 1;
        }

        /// <summary>
        /// Converts stored milliseconds to seconds, e.g. createdTime 2500 gives 2.5f.
        /// </summary>
        public float GetCreateTime()
        {
            return (float)createdTime * 0.001f;
        }
        
        public float GetExecuteTime()
        {
            return (float)executeTime * 0.001f;
        }

        /// <summary>
        /// With useMillSeconds the inputs are already milliseconds and are only floored. Otherwise
        /// seconds are scaled by 1000 first. Example: 2.5 and 0.25 with false gives createdTime
        /// 2500 and executeTime FloorToInt(2750) = 2750, so GetExecuteTime returns 2.75. The delay
        /// is added before flooring, so the gap between the two may differ by one from a separately
        /// floored delay.
        /// </summary>
        public void SetCreatedAndExcuteTime(float fromBattleStartTime,float delayTime,bool useMillSeconds)
        {
            if (useMillSeconds)
            {
                this.createdTime = Mathf.FloorToInt(fromBattleStartTime);
                this.executeTime = Mathf.FloorToInt(fromBattleStartTime + delayTime);
            }
            else
            {
                this.createdTime = Mathf.FloorToInt(fromBattleStartTime*1000.0f);
                this.executeTime = Mathf.FloorToInt((fromBattleStartTime + delayTime)* 1000.0f);
            }
        }

        /// <summary>
        /// BinaryFormatter records the runtime type and every serializable field, so a subclass
        /// instance round-trips as that subclass. The formatter output is then gzipped into a
        /// second stream.
        /// </summary>
        public byte[] Serialize()
        {
            using (MemoryStream encodeStream = new MemoryStream())
            {
                System.Runtime.Serialization.IFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                serializer.Serialize(encodeStream, this);
                byte[] encodeData = encodeStream.ToArray();
                encodeStream.Close();

                using (MemoryStream dest = new MemoryStream())
                {
                    // Compress finishes the gzip data by disposing its writer before ToArray reads
                    // dest. MemoryStream.ToArray still returns the bytes even if that disposal
                    // closed dest.
                    Compress(dest, encodeData);
                    return dest.ToArray();
                }
            }
        }

        private static void Compress(Stream stream, byte[] rawData)
        {
            using (var compressor = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(stream))
            {
                compressor.Write(rawData, 0, rawData.Length);
            }
        }

        /// <summary>
        /// Reads 4096-byte chunks until Read returns 0 and appends them to the caller's stream.
        /// size starts at -1, so the first pass writes nothing and only reads.
        /// </summary>
        private static void Decompress(Stream stream, byte[] compressedData)
        {
            byte[] buffer = new byte[4096];
            using (var memory = new MemoryStream(compressedData))
            {
                using (var decompressor = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(memory))
                {
                    int size = -1;
                    while (size != 0)
                    {
                        if (size > 0)
                        {
                            stream.Write(buffer, 0, size);
                        }
                        size = decompressor.Read(buffer, 0, buffer.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Base64 text of the gzipped bytes; DeserializeString is the inverse.
        /// </summary>
        public string SerializeString()
        {
            byte[] sdata = Serialize();
            return System.Convert.ToBase64String(sdata);
        }

        /// <summary>
        /// The base returns an empty string for every index. Subclasses such as SortieCommand
        /// override it to expose their own fields.
        /// </summary>
        public virtual string GetParam(int paramIndex)
        {
            return string.Empty;
        }

        /// <summary>
        /// Restricts which types BinaryFormatter may create in Deserialize. Every type name found
        /// in the stream passes through BindToType.
        /// </summary>
        private sealed class CommandTypeBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is false, so an unknown name yields null. That is then reported
                // with the same SerializationException as a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new System.Runtime.Serialization.SerializationException("Type not allowed: " + typeName);
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type. Examples: int[] and List&lt;int&gt; pass,
            /// and Dictionary&lt;string, SortieCommand&gt; passes. List&lt;UnityEngine.Vector3&gt;
            /// fails because its argument is neither primitive nor from this assembly.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    Type def = type.GetGenericTypeDefinition();
                    // The generic definition must be Nullable<> or come from
                    // System.Collections.Generic in the assembly that defines List<>. Any other
                    // generic definition fails even if all its arguments pass.
                    bool knownDef = def == typeof(Nullable<>) || (def.Assembly == typeof(List<>).Assembly && def.Namespace == "System.Collections.Generic");
                    return knownDef && type.GetGenericArguments().All(IsAllowed);
                }
                // Non-generic types pass only if primitive, enum, string, decimal, or declared in
                // this command assembly, which covers the subclasses and the nested Vector3 and
                // Quaternion.
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type.Assembly == typeof(NetWorkCommandBase).Assembly;
            }
        }

        /// <summary>
        /// Gunzips fully into memory, then deserializes with CommandTypeBinder attached. The cast
        /// to T throws if the stream holds an unrelated type. Corrupt data surfaces as exceptions
        /// from the gzip reader or the formatter.
        /// </summary>
        public static T Deserialize<T>(byte[] data) where T : NetWorkCommandBase
        {
            using (MemoryStream decoderStream = new MemoryStream())
            {
                Decompress(decoderStream, data);
                byte[] decoderData = decoderStream.ToArray();
                using (MemoryStream memorey = new MemoryStream(decoderData))
                {
                    System.Runtime.Serialization.IFormatter deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    deserializer.Binder = new CommandTypeBinder();
                    T returnObj = (T)deserializer.Deserialize(memorey);
                    return returnObj;
                }
            }
        }

        /// <summary>
        /// Takes object so it fits Photon's SerializeMethod delegate. Anything that is not a T
        /// gives null instead of throwing.
        /// </summary>
        public static byte[] Serialize<T>(object t) where T : NetWorkCommandBase
        {
            if (t is T)
            {
                return ((T)t).Serialize();
            }
            return null;
        }


        /// <summary>
        /// Photon serializer for the header type. It returns null for any other object.
        /// </summary>
        public static byte[] SerializeHeader(object i_customobject)
        {
            if (i_customobject is BattleSyncCommandSenderHeader)
            {
                BattleSyncCommandSenderHeader sender = i_customobject as BattleSyncCommandSenderHeader;
                return sender.GetHeaderBytes();
            }
            return null;
        }

        /// <summary>
        /// Always builds a new header and fills it from the received bytes.
        /// </summary>
        public static BattleSyncCommandSenderHeader DeserializeHeader(byte[] i_bytes)
        {
            BattleSyncCommandSenderHeader sender = new BattleSyncCommandSenderHeader();
            sender.DeSerializeData(i_bytes);
            return sender;
        }

        /// <summary>
        /// Malformed Base64 throws FormatException before any decompression starts.
        /// </summary>
        public static T DeserializeString<T>(string dataString) where T : NetWorkCommandBase
        {
            byte[] sdata = System.Convert.FromBase64String(dataString);

            return Deserialize<T>(sdata);
        }


        //regist message type for serialize
        public static void RegisterHeader(byte registCode)
        {
            // Binds the header type to registCode, so Photon routes it through SerializeHeader and
            // DeserializeHeader.
            ExitGames.Client.Photon.PhotonPeer.RegisterType(typeof(Lambda.BattleSyncCommandSenderHeader), registCode, Lambda.NetWorkCommandBase.SerializeHeader, Lambda.NetWorkCommandBase.DeserializeHeader);
        }

        /// <summary>
        /// The header takes code 65 and each subclass found in this assembly takes the next code,
        /// 66, 67 and so on, in enumeration order. Peers must register the same set in the same
        /// order for codes to match, and a new subclass can shift the codes after it. All
        /// subclasses share the base-typed methods, which still rebuild the concrete type.
        /// </summary>
        public static void AllBattleCommandsRegister()
        {
            byte regCode = 65;
            RegisterHeader(regCode);

            IEnumerable<Type> netWorkCommandTypes = typeof(NetWorkCommandBase).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(NetWorkCommandBase)));
            int incre = 1;
            foreach (Type type in netWorkCommandTypes)
            {
                if (type.IsSubclassOf(typeof(NetWorkCommandBase)))
                {
                    // The byte cast wraps past 255, so a 191st subclass would get code 0.
                    ExitGames.Client.Photon.PhotonPeer.RegisterType(type, (byte)(regCode + incre), Serialize<NetWorkCommandBase>, Deserialize<NetWorkCommandBase>);
                    incre += 1;
                }
            }
        }

    }
}
