/*
 * Reply body listing the base address for each kind of server, with a check on the socket base and
 * a readable dump of all six fields.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

namespace Lambda.Net
{
	[Serializable]
	public class GetURLMessage : BaseMessageDto
	{
		public string APIURLBase;
		public string CriticalURLBase;
		public string AssetURLBase;
		public string WebURLBase;
		public string MapURLBase;
		public string WSURLBase;

		public bool IsValidWSURLBase()
		{
			if( string.IsNullOrEmpty( this.WSURLBase ) ) {
				return false;
			}
			
			if( Regex.IsMatch( this.WSURLBase , "^[a-z]{2,5}://") ) {
				// ws://が含まれている場合
				return false;
			}
			
			return true;
		}

		public override string ToString ()
		{
			return string.Format("APIURLBase::{0},CriticalURLBase::{1},AssetURLBase::{2},WebURLBase::{3},MapURLBase::{4},WSURLBase::{5}",
				this.APIURLBase,
				this.CriticalURLBase,
				this.AssetURLBase,
				this.WebURLBase,
				this.MapURLBase,
				this.WSURLBase);
		}
	}
}
