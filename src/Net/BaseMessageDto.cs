/*
 * Common base for every request and reply body; prints as an empty string unless overridden.
 */
using UnityEngine;
using System;

namespace Lambda.Net
{
	[Serializable]
	public class BaseMessageDto
	{
		public BaseMessageDto()
		{
		}

		public override string ToString ()
		{
			return string.Empty;
		}
	}
}
