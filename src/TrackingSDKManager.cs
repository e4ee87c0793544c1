/*
 * Starts the Repro and Adjust SDKs and sends named game events to both. Initialize must run first;
 * until it has finished, every send method except setTrackPointWithInterval returns without doing
 * anything. Each send is posted through UniRx's MainThreadDispatcher, so the SDK calls run on
 * Unity's main thread. The event names come from the TRACKTAG names, and DicAdjustTag supplies
 * Adjust tokens where one is mapped.
 */
using System;
using UniRx;
using UnityEngine;
using com.adjust.sdk;
using System.Collections.Generic;

public class TrackingSDKManager
{
	/// <summary>
	/// Each name is sent to Repro as the event name, and to Adjust as the token when DicAdjustTag
	/// has no entry for it.
	/// </summary>
	public enum TRACKTAG
	{
		None,
		OnAppStart,
		Prologue_関ヶ原_Finish,
		Prologue_長篠_Finish,
		Prologue_Finished,
		Tutorial_Finished,
		Purchase,
		Reach_Lv10,
		Reach_Lv20,
		Reach_Lv30,
		Reach_Lv40,
		Reach_Lv50,
		Start_PVP,
		Win_PVP,
		Lose_PVP,
		Exec_Gacha,
		Exec_Search,
		Story_Chapter_1_Clear,
		Story_Chapter_2_Clear,
		Story_Chapter_3_Clear,
		Story_Chapter_4_Clear,
		Story_Chapter_5_Clear,
		Story_Chapter_6_Clear,
		Tap_MyPage,
		Tap_HeroMenu,
		Tap_PvP,
		Tap_Story,
		Tap_ToMap,
		Tap_Shop,
		Tap_Blacksmith,
		Tap_Facility,
		Tap_Menu,
		Tap_News,
		Tap_Gift,
		Story_Clear,
		Start_PVE,
		Win_PVE,
		Lose_PVE
	}

	public static readonly Dictionary<TRACKTAG, int> DicFOXTag = new Dictionary<TRACKTAG, int>
	{
		{
			TRACKTAG.Tutorial_Finished,
			11925
		},
		{
			TRACKTAG.Purchase,
			11926
		},
		{
			TRACKTAG.Reach_Lv10,
			11927
		},
		{
			TRACKTAG.Reach_Lv30,
			11932
		},
		{
			TRACKTAG.Reach_Lv50,
			11928
		},
		{
			TRACKTAG.Start_PVP,
			11933
		},
		{
			TRACKTAG.Story_Chapter_1_Clear,
			11929
		}
	};

	/// <summary>
	/// Maps tags to Adjust event tokens; tags without an entry fall back to their enum name in
	/// setTrackPoint.
	/// </summary>
	public static readonly Dictionary<TRACKTAG, string> DicAdjustTag = new Dictionary<TRACKTAG, string>
	{
		{
			TRACKTAG.OnAppStart,
			"prqah6"
		},
		{
			TRACKTAG.Prologue_関ヶ原_Finish,
			"y2yb39"
		},
		{
			TRACKTAG.Prologue_長篠_Finish,
			"cpunhy"
		},
		{
			TRACKTAG.Prologue_Finished,
			"niuskq"
		},
		{
			TRACKTAG.Tutorial_Finished,
			"yecnyy"
		},
		{
			TRACKTAG.Purchase,
			"ldft38"
		},
		{
			TRACKTAG.Reach_Lv10,
			"yyzwgh"
		},
		{
			TRACKTAG.Reach_Lv30,
			"egdexx"
		},
		{
			TRACKTAG.Reach_Lv50,
			"dugjp0"
		},
		{
			TRACKTAG.Start_PVP,
			"aqznd5"
		},
		{
			TRACKTAG.Win_PVP,
			"vlp969"
		},
		{
			TRACKTAG.Lose_PVP,
			"rzuhmk"
		},
		{
			TRACKTAG.Story_Clear,
			"dqe8r8"
		},
		{
			TRACKTAG.Story_Chapter_1_Clear,
			"q5cjk9"
		},
		{
			TRACKTAG.Exec_Gacha,
			"gz406i"
		},
		{
			TRACKTAG.Exec_Search,
			"xeqsrm"
		},
		{
			TRACKTAG.Tap_MyPage,
			"demoeb"
		},
		{
			TRACKTAG.Tap_HeroMenu,
			"s4rpt9"
		},
		{
			TRACKTAG.Tap_PvP,
			"ne9a8h"
		},
		{
			TRACKTAG.Tap_Story,
			"fqu7k1"
		},
		{
			TRACKTAG.Tap_ToMap,
			"kqpc4v"
		},
		{
			TRACKTAG.Tap_Shop,
			"y5krul"
		},
		{
			TRACKTAG.Tap_Blacksmith,
			"ik5ih2"
		},
		{
			TRACKTAG.Tap_Facility,
			"1a7vnd"
		},
		{
			TRACKTAG.Tap_Menu,
			"sh6es2"
		},
		{
			TRACKTAG.Tap_News,
			"c0j6ne"
		},
		{
			TRACKTAG.Tap_Gift,
			"w0s6se"
		}
	};

	private static bool sdk_initialized = false;

	/// <summary>
	/// Holds the last send time of each tag for setTrackPointWithInterval; it is created on first
	/// use.
	/// </summary>
	private static Dictionary<TRACKTAG, DateTime> trackPointSendTime;

	static TrackingSDKManager()
	{
		sdk_initialized = false;
		trackPointSendTime = null;
	}

	/// <summary>
	/// Starts Repro recording and records an OnAppStart event as soon as setup runs.
	/// </summary>
	private static void setupReproSDK()
	{
		string appKey = "REPRO_APP_KEY_PLACEHOLDER".xorFrom("XOR_KEY_PLACEHOLDER");
		Repro.Setup(appKey);
		Repro.StartRecording();
		Repro.Track("OnAppStart");
	}

	private static void setupAdjustSDK()
	{
		AdjustEnvironment environment = AdjustEnvironment.Production;
		string appToken = "ADJUST_APP_TOKEN_PLACEHOLDER".xorFrom("XOR_KEY_PLACEHOLDER");
		AdjustConfig config = new AdjustConfig(appToken, environment);
		config.setProcessName("SCHRO");
		config.setLogLevel(AdjustLogLevel.Error);
		config.setAppSecret(0L, 0L, 0L, 0L, 0L);
		Adjust.start(config);
	}

	private static void setupFabricSDK()
	{
	}

	/// <summary>
	/// sdk_initialized is set only after all three setups return, so an exception in any of them
	/// keeps every later tracking call disabled.
	/// </summary>
	public static void Initialize()
	{
		setupFabricSDK();
		setupReproSDK();
		setupAdjustSDK();
		sdk_initialized = true;
	}

	public static void setSessionEvent()
	{
		if (!sdk_initialized)
		{
			return;
		}
		MainThreadDispatcher.Post(delegate
		{
		}, null);
	}

	public static void setInstalled()
	{
		if (!sdk_initialized)
		{
			return;
		}
		MainThreadDispatcher.Post(delegate
		{
		}, null);
	}

	public static void setUserID(string uid)
	{
		if (!sdk_initialized)
		{
			return;
		}
		// The uid is passed as the dispatcher's state object and cast back inside the delegate.
		MainThreadDispatcher.Post(delegate(object _uid)
		{
			Repro.SetUserID((string)_uid);
		}, uid);
	}

	/// <summary>
	/// A tag seen for the first time starts at DateTime.MinValue, so its first call always sends.
	/// Later calls send only when the minutes since the last send exceed a threshold drawn each
	/// call from 15 to 59; for example, 30 minutes sends only if the draw is below 30. The
	/// timestamp is updated even when setTrackPoint drops the event because the SDKs are not
	/// started.
	/// </summary>
	public static void setTrackPointWithInterval(TRACKTAG point, string param = null)
	{
		if (trackPointSendTime == null)
		{
			trackPointSendTime = new Dictionary<TRACKTAG, DateTime>();
		}
		if (!trackPointSendTime.ContainsKey(point))
		{
			trackPointSendTime.Add(point, DateTime.MinValue);
		}
		DateTime now = DateTime.Now;
		double totalMinutes = (now - trackPointSendTime[point]).TotalMinutes;
		if ((double)UnityEngine.Random.Range(15, 60) < totalMinutes)
		{
			trackPointSendTime[point] = now;
			setTrackPoint(point, param);
		}
	}

	public static void setTrackPoint(TRACKTAG point, string param = null)
	{
		if (!sdk_initialized)
		{
			return;
		}
		MainThreadDispatcher.Post(delegate(object _point)
		{
			TRACKTAG trackTag = (TRACKTAG)_point;
			Repro.Track(trackTag.ToString());
			// For example, Tap_Shop sends its mapped token, while Story_Chapter_2_Clear sends its
			// own name.
			string eventToken = (!DicAdjustTag.ContainsKey(trackTag)) ? trackTag.ToString() : DicAdjustTag[trackTag];
			AdjustEvent adjustEvent = new AdjustEvent(eventToken);
			Adjust.trackEvent(adjustEvent);
		}, point);
	}

	public static void setTrackPoint(string point)
	{
		if (!sdk_initialized)
		{
			return;
		}
		// Sends the string unchanged as both the Repro event name and the Adjust token.
		MainThreadDispatcher.Post(delegate(object _point)
		{
			string text = (string)_point;
			Repro.Track(text);
			AdjustEvent adjustEvent = new AdjustEvent(text);
			Adjust.trackEvent(adjustEvent);
		}, point);
	}

	public static void setRevenueTracking(IAPManager.PurchaseProduct product, string transactionID)
	{
		if (!sdk_initialized)
		{
			return;
		}
		MainThreadDispatcher.Post(delegate
		{
			TRACKTAG purchase = TRACKTAG.Purchase;
			// Any exception, such as one from a missing Purchase entry or from the SDK, is
			// swallowed, so a failed revenue event does not escape the dispatched delegate.
			try
			{
				AdjustEvent adjustEvent = new AdjustEvent(DicAdjustTag[purchase]);
				adjustEvent.setRevenue(product.cost, "JPY");
				adjustEvent.setTransactionId(transactionID);
				Adjust.trackEvent(adjustEvent);
			}
			catch
			{
			}
		}, null);
	}
}
