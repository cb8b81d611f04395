/*
 * Maps named sound events to loaded sound effects, plays them, and lists the events in a simple
 * on-screen viewer. SoundManager.LoadEvents fills eventsAndSounds from a '|' separated file. Each
 * EventSoundDefinition resolves its wav names, through SoundDefinition, to indexes in
 * BaseGame.soundeffects. Every play call creates a fresh SoundEffectInstance. Volume fades are
 * queued as SoundsToControl entries in ControlledSounds, and SoundManager.Update must be called
 * each frame to advance them and retire the finished ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;



namespace MonoProtoFramework
{
	public class SoundEditor
	{
		public void Setup()
		{
			BaseGame.mouseInput.ResetMouseCursorState();
		}
		public void Update()
		{

		}

		public void Draw(BaseGame game)
		{
			game.DrawString("Sound Viewer (eventually editor)", new Vector2(10, 5), Color.White);


			// Buttons are 165 by 25 on a 30 pixel pitch. They fill a column downward and wrap to a
			// new column 180 pixels to the right once Y passes the window height. White means the
			// event has at least one sound, red means none.
			Rectangle rect = new Rectangle(0, 30, 165, 25);
			foreach (KeyValuePair<string, EventSoundDefinition> kvp in SoundManager.eventsAndSounds)
			{
				game.DrawColoredRectangle(rect, kvp.Value.HasSounds ? Color.White : Color.Red);

				game.DrawString(kvp.Key, new Vector2(rect.X + 5, rect.Y), Color.Black);

				// Clicks are tested while drawing, so each button's hit area is the rectangle just
				// drawn.
				if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
				{
					if (BaseGame.mouseInput.MousePosition.Intersects(rect)) {
						SoundManager.PlaySound(kvp.Key);
					}
				}

				rect.Y += 30;
				if (rect.Y > BaseGame.GameWindowHeight)
				{
					rect.Y = 30;
					rect.X += 180;
				}
			}
		}
	}


	public static partial class SoundManager
	{
		static string SoundFileName = "AllSounds.txt";

		public static Dictionary<string, EventSoundDefinition> eventsAndSounds = new Dictionary<string, EventSoundDefinition>();

		// only load the ones in the text file
		public static void LoadEvents()
		{
			// Clearing first makes a reload replace the table rather than add to it. A duplicated
			// event name in the file makes Dictionary.Add throw.
			eventsAndSounds.Clear();
			string filepath = Path.Combine(BaseGame.DataPath, SoundFileName);
			if (File.Exists(filepath)) {
				using (StreamReader sr = new StreamReader(filepath)) {
					string line;
					while ((line = sr.ReadLine()) != null) {
						// Each line is event|wav|wav... A line with an empty first field, such as
						// a blank line, is skipped.
						string[] split = line.Split('|');
						if(split[0].Length != 0) {
							eventsAndSounds.Add(split[0], new EventSoundDefinition(split));
						}
					}
				}
			}
		}

		public static void SaveEvents()
		{
			using (StreamWriter sw = new StreamWriter(Path.Combine(BaseGame.DataPath, SoundFileName))) {
				foreach (KeyValuePair<string, EventSoundDefinition> kvp in eventsAndSounds) {
					// Writes the same event|wav|wav layout that LoadEvents reads.
					sw.WriteLine(kvp.Key + "|" + kvp.Value.ToString());

				}
			}
		}


		/// <summary>
		/// The sound each event last started, for stopPrevious.
		/// </summary>
		private static Dictionary<string, SoundEffectInstance> lastPlayed = new Dictionary<string, SoundEffectInstance>();

		/// <summary>
		/// A volume of -1 means play at the instance's default volume. Pitch runs from -1 (an
		/// octave down) to 1 (an octave up) and is held within that. stopPrevious stops the sound this event last started,
		/// so a sound played again and again restarts rather than piling up. delay is in frames;
		/// every caller starts its sound at once (0).
		/// </summary>
		public static SoundEffectInstance PlaySound(String EventName, float volume = -1, float pitch = 0, bool stopPrevious = false, int delay = 0)
		{
			if (SoundManager.eventsAndSounds.ContainsKey(EventName))
			{
				// lastPlayed is only written when an instance was actually created, so
				// stopPrevious reaches the latest play of this event that produced a sound.
				if (stopPrevious && lastPlayed.TryGetValue(EventName, out SoundEffectInstance previous))
				{
					previous.Stop();
				}
				SoundEffectInstance sound = SoundManager.eventsAndSounds[EventName].PlaySound(volume);
				if (sound != null)
				{
					// Pitch is set after the instance has already started playing.
					sound.Pitch = MathHelper.Clamp(pitch, -1f, 1f);
					lastPlayed[EventName] = sound;
				}
				return sound;
			}
			else
			{
				BaseGame.AddBanner("Sound Event not found " + EventName,Color.Red);
				return null;
			}
		}


		public static SoundEffectInstance PlayLoopingSound(String EventName, float volume = -1)
		{
			if (SoundManager.eventsAndSounds.ContainsKey(EventName))
			{
				// An event with no sounds makes PlayLoopingSound return null, and that null is
				// what KeepLooping receives.
				return KeepLooping(SoundManager.eventsAndSounds[EventName].PlayLoopingSound(volume));
			}
			else
			{
				BaseGame.AddBanner("Sound Event not found " + EventName, Color.Red);
				return null;
			}

		}

		public static void FadeOutSound(SoundEffectInstance sound, double duration)
		{
			// Dropping any ramp already queued for this instance keeps two fades from fighting
			// over its volume.
			RemoveExistingControlledSound(sound);
			SoundsToControl control = new SoundsToControl()
			{
				Duration = duration,
				StartVolume = sound.Volume,
				EndVolume = 0,
				Sound = sound,
				StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds
			};
			ControlledSounds.Add(control);
		}

		private static void RemoveExistingControlledSound(SoundEffectInstance sound)
		{
			for (int i=0;i<ControlledSounds.Count; i++)
			{
				if (ControlledSounds[i].Sound == sound)
				{
					ControlledSounds.RemoveAt(i);
				}
			}
		}

		public static void FadeInSound(SoundEffectInstance sound, double duration, float endvolume)
		{
			RemoveExistingControlledSound(sound);

			// Volume is forced to 0 before playing, so the sound cannot be heard at full volume
			// before the first ramp step.
			sound.Volume = 0;
			if (sound.State == SoundState.Stopped || sound.State == SoundState.Paused)
			{
				sound.Play();
			}
			SoundsToControl control = new SoundsToControl()
			{
				Duration = duration,
				StartVolume = 0,
				EndVolume = endvolume,
				Sound = sound,
				StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds
			};
			ControlledSounds.Add(control);
		}

		public static SoundEffectInstance PlayLoopingSoundWithFadeIn(String EventName, double duration, float volume = -1)
		{
			if (SoundManager.eventsAndSounds.ContainsKey(EventName))
			{
				// PlayLoopingSound(0) starts the loop at volume 0, so StartVolume below is 0. A
				// requested volume of -1 ramps up to 1.
				SoundEffectInstance sound = SoundManager.eventsAndSounds[EventName].PlayLoopingSound(0);
				if (sound == null)
				{
					return null;
				}

				SoundsToControl control = new SoundsToControl()
				{
					Duration = duration,
					StartVolume = sound.Volume,
					EndVolume = volume != -1f ? volume : 1f,
					Sound = sound,
					StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds
				};
				ControlledSounds.Add(control);

				return sound;
			}
			else
			{
				BaseGame.AddBanner("Sound Event not found " + EventName, Color.Red);
				return null;
			}
		}

		private static List<SoundsToControl> ControlledSounds = new List<SoundsToControl>();

		public static void Update()
		{
			// Walking backwards lets finished entries be removed without skipping the entry after
			// them.
			for(int i=ControlledSounds.Count-1; i>=0; i--)
			{
				if (ControlledSounds[i].Update() == false)
				{
					ControlledSounds.RemoveAt(i);
				}
			}
			TrackedSound.UpdateAll();
		}

		/// <summary>
		/// Only fade-outs count here, meaning ramps ending at volume 0, which stop the sound when
		/// they finish.
		/// </summary>
		public static bool IsSoundFading(SoundEffectInstance inSound)
		{
			foreach(SoundsToControl control in ControlledSounds)
			{
				if (control.Sound == inSound && control.EndVolume == 0)
				{
					return true;
				}
			}
			return false;
		}
	}

	public class SoundsToControl
	{
		public float StartVolume;
		public float EndVolume;
		public double Duration;
		public double StartTime;
		public SoundEffectInstance Sound;

		// returns false when its completed the transition
		internal bool Update()
		{
			// Once the duration has passed, the target volume is applied exactly. A target of 0
			// stops the sound and drops the reference.
			if (this.StartTime + this.Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
			{
				if (this.EndVolume == 0)
				{
					this.Sound.Stop();
					this.Sound = null;
				}
				else
				{
					this.Sound.Volume = this.EndVolume;
				}
				return false;
			}
			// Linear ramp: StartVolume 0, EndVolume 0.8 and Duration 2 give 0 + 0.25 * 0.8 = 0.2
			// half a second in.
			this.Sound.Volume = this.StartVolume + (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - this.StartTime) / this.Duration) * (this.EndVolume - this.StartVolume);
			return true;
		}
	}

	public class EventSoundDefinition
	{
		private List<SoundDefinition> sounds = new List<SoundDefinition>();

		public bool HasSounds { get { return sounds.Count > 0; } }

		public EventSoundDefinition(string[] split)
		{
			// split[0] is the event name, so the wav names start at index 1.
			for( int i= 1; i< split.Length; i++ )
			{
				this.sounds.Add(new SoundDefinition(split[i]));
			}
		}

		internal SoundEffectInstance PlaySound(float volume)
		{
			if (this.sounds.Count > 0)
			{
				// Only the first listed sound is played. The others are kept for saving and for
				// HasSounds.
				return this.sounds[0].PlaySound(volume, false);
			}
			return null;
		}
		internal SoundEffectInstance  PlayLoopingSound(float volume)
		{
			if (this.sounds.Count > 0)
			{
				return this.sounds[0].PlaySound(volume, true);
			}
			return null;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < this.sounds.Count; i++)
			{
				if (i == this.sounds.Count - 1)
				{
					sb.Append(this.sounds[i].WavName);
				}
				else
				{
					sb.Append(this.sounds[i].WavName + "|");
				}
			}
			return sb.ToString();
		}
	}

	public class SoundDefinition
	{
		public string WavName;
		private int SoundID;

		public SoundDefinition(string wavName) 
		{
			this.WavName = wavName;

			for (int i = 0; i < BaseGame.soundeffects.Count; i++)
			{
				// Requiring the directory separator before the name and a dot after it makes
				// "Jump" match ".../Jump.wav" but not ".../BigJump.wav" or ".../Jump2.wav". The
				// first match in list order wins.
				if (BaseGame.soundeffects[i].FilePath.Contains(System.IO.Path.DirectorySeparatorChar + wavName + "."))
				{
					this.SoundID = i;
					return;
				}
			}
		}


		internal  SoundEffectInstance PlaySound(float volume, bool looping)
		{
			// Creating a new instance on every call lets the same effect overlap itself. IsLooped
			// is set before Play.
			SoundEffectInstance sfi = BaseGame.soundeffects[this.SoundID].SFX.CreateInstance();
			if (looping) { sfi.IsLooped = true; }

			// A volume of -1 leaves the instance at its default volume.
			if (volume == -1) { sfi.Play(); }
			else
			{
				sfi.Volume = volume;
				sfi.Play();
			}
			return sfi;
		}
	}
}
