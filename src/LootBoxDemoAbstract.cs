/*
 * Base for the loot box demo stages. It holds the touch and skip streams that LootBoxDemo injects,
 * two playback speed constants, and two generic helpers. Preload loads a prefab from a bundle and
 * returns its demo component through a callback. Create instantiates a prefab and wires its end
 * callback.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using System.Collections.Generic;
using UniRx;

namespace Lambda
{
    public abstract class LootBoxDemoAbstract : TimeLineDemoController
	{
        protected const float DefaultSpeed = 1f;
		protected const float FastForwardSpeed = 4f;

		/// <summary>
		/// The setter is public so the owner can inject the stream; the getter is protected so only
		/// derived demos read it.
		/// </summary>
		public IObservable<TouchUtility.TouchState> TouchStateObservable
		{
			protected get;
			set;
		}

		public IObservable<Unit> SkipObservable
		{
			protected get;
			set;
		}

		protected static IEnumerator Preload<TDemo>( string bundle, string resource, Action<TDemo> completedCallback = null, Action failedCallback = null ) where TDemo : LootBoxDemoAbstract
		{
			// The coroutine polls the load each frame until it is done.
			var ro = ResourceManager.load<GameObject>( bundle, resource );
			while( !ro.isDone )
			{
				yield return null;
			}

			var pref = ro.asset<GameObject>();
			// On an error or a missing asset, failedCallback replaces the default error dialog,
			// and completedCallback is not called.
			if( ro.isError || ro.asset<GameObject>() == null )
			{
				if( failedCallback != null )
				{
					failedCallback();
				}
				else
				{
					DialogUtility.ShowErrorDialogBackTitle();
				}
				yield break;
			}

			// If the prefab lacks a TDemo component, demo is null and is still passed to the
			// callback.
			var demo = pref.GetComponent<TDemo>();
			if( completedCallback != null )
			{
				completedCallback( demo );
			}
		}

		protected static TDemo Create<TDemo>( TDemo prefab, Action<TDemo> createdCallback = null, Action finishCallback = null ) where TDemo : LootBoxDemoAbstract
		{
			var obj = UnityEngine.Object.Instantiate( prefab );
			Util.findAndSetMaterial( obj.gameObject );
			// The stored create callback is cleared; createdCallback is instead called directly
			// with the new instance before it is returned.
			obj.m_createCallback = null;
			obj.m_endCallback = finishCallback;

			if( createdCallback != null )
			{
				createdCallback( obj );
			}

			return obj;
		}
	}
}
