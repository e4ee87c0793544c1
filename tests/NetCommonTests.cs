/*
 * Round-trips the dictionary wrappers through JsonUtility. Each one serializes as a Dict array of
 * K/V objects in insertion order and reads back by key. A received list that repeats a key throws
 * ArgumentException.
 */
using System.Collections.Generic;
using Lambda.Net;
using UnityEngine;
using Xunit;

public class NetCommonTests
{
	[Fact]
	public void DictionaryWrapperCrossesJsonAsKeyValueList()
	{
		var died = new sDicLongInt(new Dictionary<long, int> { { 1000000001L, 3 }, { 7L, 0 } });

		string json = JsonUtility.ToJson(died);
		var back = JsonUtility.FromJson<sDicLongInt>(json);

		Assert.Equal("{\"Dict\":[{\"K\":1000000001,\"V\":3},{\"K\":7,\"V\":0}]}", json);
		Assert.Equal(3, back[1000000001L]);
		Assert.Equal(0, back[7L]);
	}

	[Fact]
	public void DuplicateKeyInReceivedListThrows()
	{
		Assert.Throws<System.ArgumentException>(() =>
			JsonUtility.FromJson<sDicStringInt>("{\"Dict\":[{\"K\":\"a\",\"V\":1},{\"K\":\"a\",\"V\":2}]}"));
	}
}
