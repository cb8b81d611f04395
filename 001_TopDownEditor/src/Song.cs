/*
 * Plays a scripted song: a timed list of actions that start and stop a music track and put lyric
 * lines into a sim's dialogue. Load reads the actions from a text file in the default language
 * folder. Update is called each frame with the singing sim and fires the actions in list order,
 * and those actions call back into Song to set or stop the active track. Update also fades the
 * track in while the sim is on screen and the player is in the tavern area, and fades it out
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.Audio;

namespace TopDownEditor {
	public class Song {
		static char SongLineSplitCharacter = ';';
		/// <summary>
		/// -1 means not started; the first Update stores the game time here.
		/// </summary>
		double StartTime = -1;
		/// <summary>
		/// Lyric offsets in seconds from a track's MusicStart, keyed by track name; Load gives the
		/// n-th lyric after that start the n-th entry.
		/// </summary>
		static Dictionary<string, List<double>> trackLyricTimings = new Dictionary<string, List<double>>() {
			{ "Bard draft 3", new List<double>() { 0.1, 4.7, 9.3 ,12, 14.5f} },
			{ "Bard draft 2", new List<double>() {1,5,8,12,16,20,24,28} },
			{ "Bard music", new List<double>() {1,5,8,12,16,20,24,28} }
		};
		public List<SongAction> Actions;

		public string ActiveMusicName;
		public bool Finished;
		NAudioContainer currentMusic;
		int actionIdx;
		double Duration;
		static Rectangle CandlewychTavern = new Rectangle(5981, 2975, 868, 625);
		static Rectangle HomesteadTavern = new Rectangle(3439, 6998, 868, 625);
		internal void Update(ScriptSimBase sim) {
			if(StartTime == -1) {
				StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
			} else {
				// The song ends once elapsed time passes Duration; the track is faded only if the
				// temp music is this song's own track.
				if(StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds) {
					if(ActiveMusicName != "" && GameStatePlayGame.tempMusic != null && GameStatePlayGame.tempMusic.FileName.Replace(".ogg", "") == ActiveMusicName) {
						GameStatePlayGame.tempMusic.actionOnZeroVolume = OnEndVolumeZero.StopActive;
						GameStatePlayGame.FadeTempMusicAndResumeLevelMusic();
					}
					Finished = true;
					return;
				}
			}
			// At most one action advances per frame, and each action waits on all earlier ones.
			if(Actions.Count > actionIdx) {
				if(Actions[actionIdx].IsActionComplete(StartTime, sim, this)) {
					actionIdx++;
				}
			}
			if(!String.IsNullOrWhiteSpace(ActiveMusicName)) {
				if(sim.IsOnScreen() && IsPlayerInArea()) {
					if(currentMusic != null) {
						// The first frame in range only loads the track into the cache; a later
						// frame switches it in once a valid file is loaded.
						if(GameStatePlayGame.tempMusic != currentMusic && currentMusic.ValidAudioFileLoaded) {
							GameStatePlayGame.SwitchInTempMusic(currentMusic, false, true);
						}
					} else {
						NAudioMusicManager.SetupCachedMusic(ActiveMusicName, ConfigSetup.GetMusicVolume(), LoopingState.FullLoop, OnEndVolumeZero.StartQueued, false);
						currentMusic = NAudioMusicManager.CachedAudioMusic[ActiveMusicName];
					}
				}
				else {
					// ActiveMusicName stays set here, so coming back into range switches the
					// cached track in again.
					if(GameStatePlayGame.tempMusic != null && GameStatePlayGame.tempMusic == currentMusic) {
						GameStatePlayGame.tempMusic.actionOnZeroVolume = OnEndVolumeZero.ResumeCache;
						GameStatePlayGame.FadeTempMusicAndResumeLevelMusic();
					}
				}
			}
		}

		private static bool IsPlayerInArea() {
			// Map 2 checks the first tavern rectangle; every other map checks the second.
			if(GameStatePlayGame.GetCurrentMapID() == 2) {
				return CandlewychTavern.Intersects(GameStatePlayGame.player.MovementComp.Location);
			}
			return HomesteadTavern.Intersects(GameStatePlayGame.player.MovementComp.Location);
		}

		internal void StopMusic(string musicToStop) {
			if(currentMusic != null && musicToStop == currentMusic.FileName.Replace(".ogg", "")) {
				if(currentMusic != null && GameStatePlayGame.tempMusic == currentMusic) {
					GameStatePlayGame.tempMusic.actionOnZeroVolume = OnEndVolumeZero.StartQueued;
					GameStatePlayGame.FadeTempMusicAndResumeLevelMusic();
				} else {
					// The track is not the playing temp music, so its container is faded to zero
					// directly.
					GameStatePlayGame.FadeContainer(currentMusic, 0, OnEndVolumeZero.StartQueued);
				}
				// Clearing the name stops Update from bringing the track back.
				ActiveMusicName = "";
				currentMusic = null;
			}
		}

		/// <summary>
		/// Resets timing and action position only, so a finished song can play again; music fields
		/// are kept.
		/// </summary>
		internal void Cleanup() {
			StartTime = -1;
			actionIdx = 0;
			Finished = false;
		}

		internal static Song Load(string fileName) {
			Song song = new Song();
			string file = Path.Combine(BaseGame.TextPath, ConfigSetup.DefaultLanguage, fileName + ".txt");
			if(File.Exists(file)) {
				song.Actions = new List<SongAction>();
				using(StreamReader sr = new StreamReader(file)) {
					string line;
					SongMusicStart current = null;
					// MusicStart resets this to 0 so the next lyric takes the first table entry.
					int curr = 1;
					while((line = sr.ReadLine()) != null) {
						if(!String.IsNullOrWhiteSpace(line)) {
							if(line.StartsWith("MusicStart=")) {
								string[] parts = line.Replace("MusicStart=", "").Split(new char[] { SongLineSplitCharacter });
								current = new SongMusicStart(UtilityFunctions.ParseDouble(parts[0]), parts[1]);
								song.Actions.Add(current);
								curr = 0;
							} else if(line.StartsWith("MusicEnd=")) {
								string[] parts = line.Replace("MusicEnd=", "").Split(new char[] { SongLineSplitCharacter });
								song.Actions.Add(new SongMusicEnd(UtilityFunctions.ParseDouble(parts[0]), parts[1]));
							} else if(line.StartsWith("Lyric=")) {
								string[] parts = line.Replace("Lyric=", "").Split(new char[] { SongLineSplitCharacter });
								// With a table entry left, the line is duration;key: after
								// MusicStart=10;Bard music, the first Lyric=3;k starts at 1 + 10 =
								// 11 and the second at 5 + 10 = 15. Otherwise it must be
								// start;duration;key, or it is dropped.
								if(current != null && trackLyricTimings.ContainsKey(current.MusicName) && trackLyricTimings[current.MusicName].Count > curr) {
									song.Actions.Add(new SongLyric(trackLyricTimings[current.MusicName][curr] + current.TimeStamp, UtilityFunctions.ParseDouble(parts[0]), parts[1]));
								} else if(parts.Length > 2) {
									song.Actions.Add(new SongLyric(UtilityFunctions.ParseDouble(parts[0]), UtilityFunctions.ParseDouble(parts[1]), parts[2]));
								}
								// Counts every lyric line, dropped ones included.
								curr++;
							}
						}
					}
					if(song.Actions.Count > 0) {
						// Duration is the end of the last action in file order.
						song.Duration = song.Actions[song.Actions.Count - 1].GetEndTime();
					}
				}
			} else {
				// No file: a built-in test song of one track and three five-second lyrics.
				song.Actions = new List<SongAction>() { new SongMusicStart(0, "Bard Draft 3"),new SongLyric(2, 5, "Test lyric 1"),new SongLyric(8, 5, "Test lyric 2"), new SongLyric(14, 5, "Test lyric 3"), };
				song.Duration = 20;
			}
			return song;
		}
	}
	public abstract class SongAction {
		public double TimeStamp;

		public abstract bool IsActionComplete(double startTime, ScriptSimBase sim, Song song);

		internal virtual double GetEndTime() {
			return TimeStamp;
		}
	}

	public class SongMusicStart : SongAction {
		public string MusicName;
		public SongMusicStart(double start, string name) {
			TimeStamp = start;
			MusicName = name;
		}
		public override bool IsActionComplete(double startTime, ScriptSimBase sim, Song song) {
			// TimeStamp is relative to the song's StartTime; the action fires on the first frame
			// strictly past that moment.
			if(TimeStamp + startTime < BaseGame.gametime.TotalGameTime.TotalSeconds) {
				song.ActiveMusicName = MusicName;
				return true;
			}
			return false;
		}
	}
	public class SongMusicEnd : SongAction {
		public string MusicName;
		public SongMusicEnd(double start, string name) {
			TimeStamp = start;
			MusicName = name;
		}
		public override bool IsActionComplete(double startTime, ScriptSimBase sim, Song song) {
			if(TimeStamp + startTime < BaseGame.gametime.TotalGameTime.TotalSeconds) {
				// Stops the music only if this track is still the active one, but completes either
				// way.
				if(song.ActiveMusicName == MusicName) {
					song.StopMusic(MusicName);
				}
				return true;
			}
			return false;
		}
	}
	public class SongLyric : SongAction {
		public double Duration;
		public string TextKey;
		public SongLyric(double start, double dur, string key) {
			TimeStamp = start;
			Duration = dur;
			// Turns the two-character sequence backslash-n from the text file into a real line
			// break.
			TextKey = key.Replace("\\n", "\n");
		}

		internal override double GetEndTime() {
			return TimeStamp + Duration;
		}

		public override bool IsActionComplete(double startTime, ScriptSimBase sim, Song song) {
			if(TimeStamp + startTime < BaseGame.gametime.TotalGameTime.TotalSeconds) {
				sim.talkComponent.AddDialogue(TextKey, Duration);
				return true;
			}
			return false;
		}
	}
}
