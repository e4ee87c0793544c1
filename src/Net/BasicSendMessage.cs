/*
 * Request body carrying a single string field, set through its only constructor.
 */
using UnityEngine;

namespace Lambda.Net
{
	[System.Serializable]
	public class BasicSendMessage : BaseMessageDto
	{
		public string Value;	//Value名が統一されているため、送信用として利用。

		public BasicSendMessage( string _value )
		{
			this.Value = _value;
		}
	}
}
