/*
 * Carries the outcome of one server call: an error code, maintenance and version-update flags with
 * their related strings, and the decoded reply body. The other constructors chain to the
 * parameterless one, so every flag starts false and the reply body starts as an empty
 * BaseMessageDto rather than null.
 */
using UnityEngine;

namespace Lambda.Net
{
	public class APIResult
	{
		public APIResult()
		{
			this.inMaintenance = false;
			this.needUpdate = false;
			this.canUpdate = false;
			this.switched = false;
			this.errorCode = null;
			this.ResultMessage = new BaseMessageDto(); 
		}

		public APIResult(string _errorCode) : this()
		{
			this.errorCode = _errorCode;
		}

		public APIResult(BaseMessageDto _result) : this()
		{
			this.ResultMessage = _result;
		}

		public string errorCode
		{
			get;
			set;
		}

		/// <summary>
		/// Null and the empty string both count as success; any other code, such as "1", marks an
		/// error.
		/// </summary>
		public bool isError
		{
			get
			{
				return !string.IsNullOrEmpty( this.errorCode );
			}
		}

		public bool inMaintenance
		{
			get;
			set;
		}

		public string MaintenanceMessage
		{
			get;
			set;
		}

		public bool needUpdate
		{
			get;
			set;
		}

		public bool canUpdate
		{
			get;
			set;
		}

		public bool switched
		{
			get;
			set;
		}

		public string upVersion
		{
			get;
			set;
		}

		public string storeURL
		{
			get;
			set;
		}

		public BaseMessageDto ResultMessage
		{
			get;
			set;
		}
	}
}
