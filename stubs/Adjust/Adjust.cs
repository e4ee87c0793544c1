// Stand-in for the Adjust attribution SDK (com.adjust.sdk): Adjust, AdjustConfig, AdjustEvent; accepts the calls and logs them.
// The enums AdjustEnvironment and AdjustLogLevel live in src, which this assembly cannot see, so they are taken as System.Enum.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
	public static class Adjust
	{
		public static void start(AdjustConfig adjustConfig)
		{
			Debug.Log("[Adjust] start " + adjustConfig.Environment);
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("[Adjust] trackEvent " + adjustEvent.EventToken);
		}
	}

	public class AdjustConfig
	{
		public AdjustConfig(string appToken, Enum environment)
		{
			AppToken = appToken;
			Environment = environment;
		}

		internal string AppToken { get; }
		internal Enum Environment { get; }
		internal string ProcessName { get; private set; }
		internal Enum LogLevel { get; private set; }

		public void setProcessName(string processName) { ProcessName = processName; }
		public void setLogLevel(Enum logLevel) { LogLevel = logLevel; }
		public void setAppSecret(long secretId, long info1, long info2, long info3, long info4) { }
	}

	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { EventToken = eventToken; }

		internal string EventToken { get; }
		internal double? Revenue { get; private set; }
		internal string Currency { get; private set; }
		internal string TransactionId { get; private set; }

		public void setRevenue(double amount, string currency)
		{
			Revenue = amount;
			Currency = currency;
		}

		public void setTransactionId(string transactionId) { TransactionId = transactionId; }
	}
}
