/*
 * Gives dictionaries a shape Unity's serializer can write. A generic wrapper keeps the live
 * Dictionary, and each concrete subclass mirrors it into a public list of key/value pairs. Before
 * serialization the list is rebuilt from the dictionary, and after deserialization the dictionary
 * is rebuilt from the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Lambda.Net
{
	[Serializable]
	public class sDictionary <K,V>
	{
		/// <summary>
		/// Live storage used by all lookups; Unity does not serialize a Dictionary, so the
		/// subclasses' Dict lists are the persisted copy.
		/// </summary>
		protected Dictionary<K,V> dict;

		public sDictionary() 
		{
			dict = new Dictionary<K,V>();
		}

		/// <summary>
		/// Copies the entries one by one; a null source throws when it is enumerated.
		/// </summary>
		public sDictionary(Dictionary<K,V> dic): this()
		{
			foreach(var pair in dic)
			{
				dict.Add(pair.Key,pair.Value);
			}
		}

		/// <summary>
		/// Throws on a key that is already present, as Dictionary.Add does; the indexer setter
		/// below overwrites instead.
		/// </summary>
		public void Add(K key, V value) {
			dict.Add (key, value);
		}

		/// <summary>
		/// Reading a missing key throws KeyNotFoundException; writing adds the key or replaces its
		/// value.
		/// </summary>
		public V this[K index] {
			get {
				return dict [index];
			}
			set
			{
				dict[index] = value;
			}
		}
	}

	[Serializable]
	// long-Int
	public class sDicLongInt : sDictionary<long,Int32>,ISerializationCallbackReceiver {

		[Serializable]
		public class KV {
			public long K;
			public int V;

			public KV(long k, int v)
			{
				K = k;
				V = v;
			}
		}

		[SerializeField]
		public List<KV> Dict = new List<KV> ();

		public sDicLongInt() {}

		public sDicLongInt(Dictionary<long,int> dic) : base(dic) 
		{
		}

		/// <summary>
		/// Clearing first keeps repeated serializations from appending duplicates; a dictionary {5:
		/// 2} becomes Dict = [{K: 5, V: 2}].
		/// </summary>
		public void OnBeforeSerialize()
		{
			Dict.Clear ();

			foreach (var pair in dict) {
				Dict.Add (new KV(pair.Key,pair.Value));
			}
		}

		/// <summary>
		/// Rebuilds the lookup from Dict after clearing it; two pairs with the same K make Add
		/// throw.
		/// </summary>
		public void OnAfterDeserialize()
		{
			dict.Clear ();

			foreach (var pair in Dict) {
				dict.Add (pair.K,pair.V);
			}
		}
	}

	[Serializable]
	// string-Int
	public class sDicStringInt : sDictionary<string,Int32>,ISerializationCallbackReceiver {

		[Serializable]
		public class KV {
			public string K;
			public int V;

			public KV(string k, int v)
			{
				K = k;
				V = v;
			}
		}

		[SerializeField]
		public List<KV> Dict = new List<KV> ();

		public sDicStringInt():base(){}
		public sDicStringInt(Dictionary<string,int> dic):base(dic){}

		public void OnBeforeSerialize()
		{
			Dict.Clear ();

			foreach (var pair in dict) {
				Dict.Add (new KV(pair.Key,pair.Value));
			}
		}

		public void OnAfterDeserialize()
		{
			dict.Clear ();

			foreach (var pair in Dict) {
				dict.Add (pair.K,pair.V);
			}
		}
	}

	[Serializable]
	// string-String
	public class sDicStringString : sDictionary<string,string>,ISerializationCallbackReceiver {

		[Serializable]
		public class KV {
			public string K;
			public string V;

			public KV(string k, string v)
			{
				K = k;
				V = v;
			}
		}

		[SerializeField]
		public List<KV> Dict = new List<KV> ();

		public sDicStringString() : base() {}

		public sDicStringString(Dictionary<string,string> dic):base(dic){}

		public void OnBeforeSerialize()
		{
			Dict.Clear ();

			foreach (var pair in dict) {
				Dict.Add (new KV(pair.Key,pair.Value));
			}
		}

		public void OnAfterDeserialize()
		{
			dict.Clear ();

			foreach (var pair in Dict) {
				dict.Add (pair.K,pair.V);
			}
		}
	}
}
