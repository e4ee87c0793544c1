using UnityEngine.Networking;

namespace Lambda
{
	/// <summary>
	/// A UnityWebRequest on its way (the asset bundle manifest download), with the number of times
	/// it has been sent again after a failure.
	/// </summary>
	public class CygnusWebRequestAsyncOperation
	{
		public UnityWebRequestAsyncOperation webRequest;

		public int retryCount;

		public CygnusWebRequestAsyncOperation(UnityWebRequestAsyncOperation _webRequest)
		{
			webRequest = _webRequest;
			retryCount = 0;
		}

		public bool isDone
		{
			get
			{
				return webRequest.isDone;
			}
		}
	}
}
