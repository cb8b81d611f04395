using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MonoProtoFramework
{
	public static partial class SoundManager
	{
		/// <summary>
		/// The looping sounds PlayLoopingSound started, for StopLoopingSounds.
		/// </summary>
		private static readonly List<SoundEffectInstance> loopingSounds = new List<SoundEffectInstance>();

		private static SoundEffectInstance KeepLooping(SoundEffectInstance sound)
		{
			if (sound != null)
			{
				loopingSounds.RemoveAll(s => s.IsDisposed || s.State == SoundState.Stopped);
				loopingSounds.Add(sound);
			}
			return sound;
		}

		public static void StopLoopingSound(SoundEffectInstance sound)
		{
			if (sound == null)
				return;
			RemoveExistingControlledSound(sound);
			sound.Stop();
			loopingSounds.Remove(sound);
		}

		public static void StopLoopingSounds()
		{
			foreach (SoundEffectInstance sound in loopingSounds.ToArray())
				StopLoopingSound(sound);
		}

		/// <summary>
		/// Plays an event's sound once at volume (0 to 1), pitch and pan (each -1 to 1);
		/// randpitch is added to pitch, for a caller's random variation. The type names the kind
		/// of sound; a sound played this way is heard everywhere, so nothing modulates it.
		/// </summary>
		public static SoundEffectInstance Play(string EventName, float volume = 1f, float pitch = 0f, float pan = 0f, Types type = Types.Default, float randpitch = 0f)
		{
			SoundEffectInstance sound = PlaySound(EventName, volume, MathHelper.Clamp(pitch + randpitch, -1f, 1f));
			if (sound != null)
				sound.Pan = MathHelper.Clamp(pan, -1f, 1f);
			return sound;
		}

		public static SoundEffectInstance PlaySoundAtVolume(string EventName, float volume)
		{
			return PlaySound(EventName, volume);
		}

		/// <summary>
		/// Plays an event's sound as a TrackedSound: heard from position (everywhere when null),
		/// within maxDistPct of the hearing distance, faded by mode as the
		/// player goes in or out of doors. A sound given as replace is stopped first, so the new one
		/// takes its place. A pan given fixes the pan in place of the position's.
		/// </summary>
		public static TrackedSound PlayTracked(string EventName, Vector2? position = null, float volume = 1f, float pitch = 0f, bool loop = false, TrackedSound replace = null, Modes mode = Modes.Both, Types type = Types.Default, float maxDistPct = 1f, float? pan = null)
		{
			if (replace != null && replace.Instance != null && !replace.Instance.IsDisposed)
				replace.Instance.Stop();
			SoundEffectInstance sound = loop ? PlayLoopingSound(EventName, volume) : PlaySound(EventName, volume);
			if (sound == null)
				return null;
			sound.Pitch = MathHelper.Clamp(pitch, -1f, 1f);
			TrackedSound tracked = new TrackedSound(sound, position, volume, maxDistPct, mode, type) { Pan = pan };
			tracked.Update();
			return tracked;
		}

		/// <summary>
		/// How far indoors the player is, 0 outdoors to 1 indoors, for the tracked sounds.
		/// </summary>
		public static void SetInteriorLerp(float lerp)
		{
			TrackedSound.InteriorLerp = MathHelper.Clamp(lerp, 0f, 1f);
		}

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
			/// <summary>
			/// A fixed pan (-1 left to 1 right) in place of the one the position gives; null for none.
			/// </summary>
			public float? Pan;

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
				if (Pan.HasValue)
				{
					Instance.Pan = MathHelper.Clamp(Pan.Value, -1f, 1f);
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
