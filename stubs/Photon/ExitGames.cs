// Stand-in for Exit Games' Photon3Unity3D client library (ExitGames.Client.Photon): Hashtable, PhotonPeer.RegisterType
// and its serializer delegates.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public delegate byte[] SerializeMethod(object customObject);

	public delegate object DeserializeMethod(byte[] serializedCustomObject);

	// Reading a missing key gives null instead of throwing.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { return TryGetValue(key, out object value) ? value : null; }
			set { base[key] = value; }
		}
	}

	public class PhotonPeer
	{
		internal sealed class CustomType
		{
			public Type Type;
			public byte Code;
			public SerializeMethod Serialize;
			public DeserializeMethod Deserialize;
		}

		internal static readonly Dictionary<Type, CustomType> RegisteredTypes = new Dictionary<Type, CustomType>();

		public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
		{
			if (RegisteredTypes.ContainsKey(customType)) return false;
			foreach (CustomType t in RegisteredTypes.Values)
				if (t.Code == code) return false;
			RegisteredTypes[customType] = new CustomType { Type = customType, Code = code, Serialize = serializeMethod, Deserialize = constructor };
			return true;
		}
	}
}
