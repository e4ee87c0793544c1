// Stand-in for Unity's UnityEngine.ParticleSystem and the modules the game sets (settings holders that write through to
// the system; a played system counts as alive for a 5 s duration + start lifetime, scaled by simulation speed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant = 0
	}

	public enum ParticleSystemGradientMode
	{
		Color = 0,
		Gradient = 1
	}

	public class ParticleSystem : Component
	{
		private const float Duration = 5f;

		private MinMaxGradient m_startColor = new MinMaxGradient(Color.white);
		private MinMaxCurve m_startLifetime = new MinMaxCurve(5f);
		private MinMaxCurve m_startSpeed = new MinMaxCurve(5f);
		private float m_simulationSpeed = 1f;
		private MinMaxGradient m_colorOverLifetime = new MinMaxGradient(new Gradient());
		private MinMaxCurve m_velocityX;
		private MinMaxCurve m_velocityY;
		private MinMaxCurve m_velocityZ;
		private List<Sprite> m_sprites = new List<Sprite>();

		private bool m_playing;
		private float m_playStartTime;

		public MainModule main => new MainModule(this);
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
		public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

		public bool isPlaying
		{
			get
			{
				if (!m_playing)
				{
					return false;
				}
				float speed = Math.Max(m_simulationSpeed, 1e-6f);
				// Only the constant value of startLifetime is read, whatever its mode. With the
				// defaults of 5 s lifetime and a simulation speed of 2, that gives (5 + 5) / 2 = 5
				// s after Play. A speed of zero or below is held at 1e-6, so the system then stays
				// playing for an enormous time.
				float aliveFor = (Duration + m_startLifetime.constant) / speed;
				if (Time.time - m_playStartTime >= aliveFor)
				{
					m_playing = false;
				}
				return m_playing;
			}
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				system.m_playing = true;
				system.m_playStartTime = Time.time;
			}
		}

		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				if (system.isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		private IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			if (!withChildren)
			{
				return new[] { this };
			}
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				this.constant = constant;
			}

			public ParticleSystemCurveMode mode { get; set; }
			public float constant { get; set; }

			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				this.color = color;
				gradient = null;
			}

			public MinMaxGradient(Gradient gradient)
			{
				mode = ParticleSystemGradientMode.Gradient;
				color = Color.white;
				this.gradient = gradient;
			}

			public ParticleSystemGradientMode mode { get; set; }
			public Color color { get; set; }
			public Gradient gradient { get; set; }

			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system)
			{
				m_system = system;
			}

			public MinMaxGradient startColor
			{
				get => m_system.m_startColor;
				set => m_system.m_startColor = value;
			}

			public MinMaxCurve startLifetime
			{
				get => m_system.m_startLifetime;
				set => m_system.m_startLifetime = value;
			}

			public MinMaxCurve startSpeed
			{
				get => m_system.m_startSpeed;
				set => m_system.m_startSpeed = value;
			}

			public float simulationSpeed
			{
				get => m_system.m_simulationSpeed;
				set => m_system.m_simulationSpeed = value;
			}
		}

		public struct ColorOverLifetimeModule
		{
			private readonly ParticleSystem m_system;

			internal ColorOverLifetimeModule(ParticleSystem system)
			{
				m_system = system;
			}

			public MinMaxGradient color
			{
				get => m_system.m_colorOverLifetime;
				set => m_system.m_colorOverLifetime = value;
			}
		}

		public struct VelocityOverLifetimeModule
		{
			private readonly ParticleSystem m_system;

			internal VelocityOverLifetimeModule(ParticleSystem system)
			{
				m_system = system;
			}

			public MinMaxCurve x
			{
				get => m_system.m_velocityX;
				set => m_system.m_velocityX = value;
			}

			public MinMaxCurve y
			{
				get => m_system.m_velocityY;
				set => m_system.m_velocityY = value;
			}

			public MinMaxCurve z
			{
				get => m_system.m_velocityZ;
				set => m_system.m_velocityZ = value;
			}
		}

		public struct TextureSheetAnimationModule
		{
			private readonly ParticleSystem m_system;

			internal TextureSheetAnimationModule(ParticleSystem system)
			{
				m_system = system;
			}

			public void SetSprite(int index, Sprite sprite)
			{
				while (m_system.m_sprites.Count <= index)
				{
					m_system.m_sprites.Add(null);
				}
				m_system.m_sprites[index] = sprite;
			}
		}
	}
}
