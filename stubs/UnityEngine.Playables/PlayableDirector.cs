// Stand-in for Unity's UnityEngine.Playables: PlayableAsset, PlayableDirector, PlayableGraph, Playable, PlayState.
// A playing director advances its time with the frame loop and stops at the asset's duration. With no timeline
// clips modelled, ITimeControl components under the director stand for the clips of a control track spanning the whole timeline.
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

        public double GetSpeed()
        {
            return m_Director != null ? m_Director.graphSpeed : 0;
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
            return new Playable(IsValid() ? m_Director : null);
        }
    }

    public sealed class PlayableDirector : MonoBehaviour
    {
        private List<ITimeControl> m_Controls;

        internal bool graphBuilt { get; private set; }
        internal double graphSpeed { get; set; } = 1;

        public PlayableAsset playableAsset { get; set; }

        public double time { get; set; }

        public double duration
        {
            get { return playableAsset != null ? playableAsset.duration : 0; }
        }

        public PlayState state { get; private set; }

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
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Play(PlayableAsset asset)
        {
            if (asset != playableAsset)
            {
                Stop();
                playableAsset = asset;
            }
            Play();
        }

        public void Pause()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            state = PlayState.Paused;
            paused?.Invoke(this);
        }

        public void Resume()
        {
            if (graphBuilt && state == PlayState.Paused)
            {
                state = PlayState.Playing;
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

        private void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            time += Time.deltaTime * graphSpeed;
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
            graphBuilt = true;
            graphSpeed = 1;
            m_Controls = new List<ITimeControl>();
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour is ITimeControl control)
                {
                    m_Controls.Add(control);
                }
            }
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
            graphBuilt = false;
            state = PlayState.Paused;
            var controls = m_Controls;
            m_Controls = null;
            foreach (var control in controls)
            {
                control.OnControlTimeStop();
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
                control.SetTime(time);
            }
        }
    }
}
