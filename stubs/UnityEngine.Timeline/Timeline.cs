// Stand-in for Unity's Timeline package (UnityEngine.Timeline): TimelineAsset, TrackAsset, ITimeControl. No tracks or clips are modelled, so an asset is empty.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
	public interface ITimeControl
	{
		void SetTime(double time);
		void OnControlTimeStart();
		void OnControlTimeStop();
	}

	public class TrackAsset : PlayableAsset
	{
		public bool muted { get; set; }

		public IEnumerable<TrackAsset> GetChildTracks()
		{
			return Array.Empty<TrackAsset>();
		}
	}

	public class TimelineAsset : PlayableAsset
	{
		private readonly List<TrackAsset> m_Tracks = new List<TrackAsset>();

		public int rootTrackCount
		{
			get { return m_Tracks.Count; }
		}

		public TrackAsset GetRootTrack(int index)
		{
			return m_Tracks[index];
		}

		public IEnumerable<TrackAsset> GetOutputTracks()
		{
			return m_Tracks.ToArray();
		}
	}
}
