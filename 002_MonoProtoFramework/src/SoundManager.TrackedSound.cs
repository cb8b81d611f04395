using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MonoProtoFramework
{
	public static partial class SoundManager
	{
		/// <summary>
		/// Where a sound is heard: outside sounds fade as the player goes indoors, inside sounds
		/// fade as they go out.
		/// </summary>
		public enum Modes
		{
			Both,
			Exterior,
			Interior
		}

		/// <summary>
		/// The kind of a sound, for the volume setting it follows. DoNotModulate sounds are not
		/// changed by position or by being indoors.
		/// </summary>
		public enum Types
		{
			Default,
			SFX,
			UI,
			MENU,
			Gameplay,
			Ambience,
			DoNotModulate,
			Normal = Default
		}

		/// <summary>
		/// A playing sound that is kept and adjusted while it plays: its volume and pan follow its
		/// Position relative to the camera (none means heard everywhere, centred), its Volume, and
		/// how far indoors the player is for its Mode. Live tracked sounds are updated each frame
		/// by SoundManager.Update; a caller may also call Update after changing them.
		/// </summary>
		public class TrackedSound
		{
			/// <summary>
			/// 0 outdoors to 1 indoors; set by SoundManager.SetInteriorLerp.
			/// </summary>
			internal static float InteriorLerp;

			/// <summary>
			/// A positioned sound is silent this many pixels from the camera centre when
			/// MaxDistPct is 1.
			/// </summary>
			private const float MAX_HEARING_DISTANCE = 2000f;

			private static readonly List<TrackedSound> live = new List<TrackedSound>();

			public SoundEffectInstance Instance;
			public Vector2? Position;
			public float Volume;
			/// <summary>
			/// The share of the full hearing distance at which this sound dies away.
			/// </summary>
			public float MaxDistPct;
			public Modes Mode;
			public Types Type;

			public TrackedSound(SoundEffectInstance instance, Vector2? position, float volume, float maxDistPct = 1f, Modes mode = Modes.Both, Types type = Types.Default)
			{
				Instance = instance;
				Position = position;
				Volume = volume;
				MaxDistPct = maxDistPct;
				Mode = mode;
				Type = type;
				Update();
				live.Add(this);
			}

			public void Update()
			{
				if (Instance == null || Instance.IsDisposed)
				{
					return;
				}
				float volume = Volume;
				if (Type != Types.DoNotModulate)
				{
					if (Mode == Modes.Exterior)
					{
						volume *= 1f - InteriorLerp;
					}
					else if (Mode == Modes.Interior)
					{
						volume *= InteriorLerp;
					}
					if (Position.HasValue)
					{
						Vector2 centre = BaseGame.PixelWindowRect.Center.ToVector2();
						float hearing = MAX_HEARING_DISTANCE * Math.Max(MaxDistPct, 0.01f);
						volume *= MathHelper.Clamp(1f - Vector2.Distance(Position.Value, centre) / hearing, 0f, 1f);
						Instance.Pan = MathHelper.Clamp((Position.Value.X - centre.X) / hearing, -1f, 1f);
					}
				}
				Instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
			}

			/// <summary>
			/// Updates the live sounds and lets go of those that have finished.
			/// </summary>
			internal static void UpdateAll()
			{
				for (int i = live.Count - 1; i >= 0; i--)
				{
					if (live[i].Instance == null || live[i].Instance.IsDisposed || live[i].Instance.State == SoundState.Stopped)
					{
						live.RemoveAt(i);
					}
					else
					{
						live[i].Update();
					}
				}
			}
		}
	}
}
