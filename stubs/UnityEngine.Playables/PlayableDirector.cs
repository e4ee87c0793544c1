// Stand-in for Unity's UnityEngine.Playables: PlayableAsset, PlayableDirector, PlayableGraph, Playable, PlayState.
// A playing director advances its time with the frame loop and stops at the asset's duration. No timeline clips are
// modelled: the ITimeControl components in the director's hierarchy stand for control clips spanning the whole timeline.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
	public enum PlayState
	{
		Paused,
		Playing
	}

	public abstract class PlayableAsset : ScriptableObject
	{
		public virtual double duration
		{
			// A plain asset lasts 0 seconds here, so a director playing it stops on its next
			// Update, while Unity's base class gives an infinite duration.
			get { return 0; }
		}
	}

	public struct Playable
	{
		private readonly PlayableDirector m_Director;

		internal Playable(PlayableDirector director)
		{
			m_Director = director;
		}

		public void SetSpeed(double value)
		{
			if (m_Director != null)
			{
				m_Director.graphSpeed = value;
			}
		}
	}

	public struct PlayableGraph
	{
		private readonly PlayableDirector m_Director;

		internal PlayableGraph(PlayableDirector director)
		{
			m_Director = director;
		}

		public bool IsValid()
		{
			return m_Director != null && m_Director.graphBuilt;
		}

		public Playable GetRootPlayable(int index)
		{
			// index is ignored, so every index gives a handle on the director itself, while Unity
			// returns the graph's root playable at that index.
			return new Playable(IsValid() ? m_Director : null);
		}
	}

	public sealed class PlayableDirector : MonoBehaviour
	{
		[NonSerialized] private List<ITimeControl> m_Controls;
		[NonSerialized] private bool m_GraphBuilt;
		[NonSerialized] private double m_GraphSpeed = 1;
		[NonSerialized] private PlayState m_State;

		internal bool graphBuilt
		{
			get { return m_GraphBuilt; }
		}

		internal double graphSpeed
		{
			get { return m_GraphSpeed; }
			set { m_GraphSpeed = value; }
		}

		public PlayableAsset playableAsset { get; set; }

		public double time { get; set; }

		public double duration
		{
			get { return playableAsset != null ? playableAsset.duration : 0; }
		}

		public PlayState state
		{
			get { return m_State; }
		}

		public PlayableGraph playableGraph
		{
			get { return new PlayableGraph(this); }
		}

		public event Action<PlayableDirector> played;
		public event Action<PlayableDirector> paused;
		public event Action<PlayableDirector> stopped;

		public void Play()
		{
			if (state == PlayState.Playing)
			{
				return;
			}
			if (time >= duration)
			{
				time = 0;
			}
			BuildGraph();
			m_State = PlayState.Playing;
			played?.Invoke(this);
		}

		public void Pause()
		{
			if (state != PlayState.Playing)
			{
				return;
			}
			m_State = PlayState.Paused;
			paused?.Invoke(this);
		}

		public void Resume()
		{
			if (graphBuilt && state == PlayState.Paused)
			{
				m_State = PlayState.Playing;
			}
		}

		public void Stop()
		{
			time = 0;
			DestroyGraph();
		}

		public void Evaluate()
		{
			BuildGraph();
			SetControlsTime();
		}

		private void Awake()
		{
			if (playableAsset == null && gameObject.m_placeholder)
			{
				playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
			}
		}

		private void Update()
		{
			if (state != PlayState.Playing)
			{
				return;
			}
			time += Time.deltaTime * m_GraphSpeed;
			if (time >= duration)
			{
				time = duration;
				SetControlsTime();
				DestroyGraph();
				return;
			}
			SetControlsTime();
		}

		private void BuildGraph()
		{
			if (graphBuilt)
			{
				return;
			}
			m_GraphBuilt = true;
			m_GraphSpeed = 1;
			m_Controls = new List<ITimeControl>();
			m_Controls.AddRange(transform.root.GetComponentsInChildren<ITimeControl>(true));
			foreach (var control in m_Controls)
			{
				control.OnControlTimeStart();
			}
		}

		private void DestroyGraph()
		{
			if (!graphBuilt)
			{
				return;
			}
			m_GraphBuilt = false;
			m_State = PlayState.Paused;
			var controls = m_Controls;
			m_Controls = null;
			foreach (var control in controls)
			{
				if (IsAlive(control))
				{
					control.OnControlTimeStop();
				}
			}
			stopped?.Invoke(this);
		}

		private void SetControlsTime()
		{
			if (m_Controls == null)
			{
				return;
			}
			foreach (var control in m_Controls.ToArray())
			{
				if (IsAlive(control))
				{
					control.SetTime(time);
				}
			}
		}

		private static bool IsAlive(ITimeControl control)
		{
			return !(control is Object unityObject) || unityObject;
		}
	}
}
