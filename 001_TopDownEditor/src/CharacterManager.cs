using System;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using System.IO;

namespace TopDownEditor
{
	public class CharacterManager
	{
		public static List<CharacterInfo> Characters = new List<CharacterInfo>();
		internal static void LoadCharacterAnims()
		{
			// Cleared first so a reload replaces the list instead of appending duplicate
			// characters.
			Characters.Clear();
			
			string path = Path.Combine(BaseGame.DataPath, "AllCharacters.txt");
			if (File.Exists(path))
			{
				using (StreamReader file = new StreamReader(path))
				{
					string line;
					while ((line = file.ReadLine()) != null)
					{
						if (line.StartsWith("Title:"))
						{
							Characters.Add(new CharacterInfo(line.Replace("Title:", "")));
						}
						else
						{
							// A state line before any Title line has no character to attach to and
							// throws.
							Characters[Characters.Count-1].AddAnimationState(line);
                        }
					}
				}

			}
		}

		/// <summary>
		/// Rewrites the whole file in list order, one Title line followed by its state lines.
		/// </summary>
		internal static void SaveCharacterAnims()
		{
			using (StreamWriter file = new StreamWriter(Path.Combine(BaseGame.DataPath, "AllCharacters.txt")))
			{
				foreach (CharacterInfo chara in Characters)
				{
					chara.WriteToFile(file);
                }
			}

		}

		internal static CharacterInfo GetCharacter(string name)
		{
			foreach (CharacterInfo info in Characters)
			{
				if (info.CharacterName == name)
					return info;
			}
			// Callers get an exception, never null, for an unknown name.
			throw new Exception("Not found character "+name);
		}
	}
	public class CharacterInfo
	{
		public Dictionary<AnimationState, AnimationInfo> animationStates;
		public string CharacterName;
		public CharacterInfo(string name)
		{
			CharacterName = name;
			animationStates = new Dictionary<AnimationState, AnimationInfo>();
		}

		internal void AddAnimationState(string line)
		{
			string[] split = line.Split(',');
			// Animation, startframe, framecount, speed, flip
			animationStates.Add((AnimationState)int.Parse(split[0]), new AnimationInfo(int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]), split[4] == "H"));
		}

		internal void AddNewState(AnimationState state)
		{
            if (!animationStates.ContainsKey(state))
			{
				int startFrame = 0;
				// A new state starts on the same frame as UP_IDLE when that state exists, else on
				// frame 0.
				if (animationStates.ContainsKey(AnimationState.UP_IDLE))
					startFrame = animationStates[AnimationState.UP_IDLE].StartFrame;
                animationStates.Add(state, new AnimationInfo(startFrame, 0, 10, false));
            }
		}

		internal void DeleteAnimationState(AnimationState animationState)
		{
			if (animationStates.ContainsKey(animationState))
				animationStates.Remove(animationState);
		}

		/// <summary>
		/// Adds the lowest unused state number below 24; if all 24 exist nothing is added and 24 is
		/// returned.
		/// </summary>
		internal AnimationState TryAddingNewState()
		{
			int i = 0;
			for (; i < 24; i++)
			{
				bool found = false;
				foreach (KeyValuePair<AnimationState, AnimationInfo> kvp in animationStates)
					if ((int)kvp.Key == i)
					{
						found = true;
						break;
					}
				if (!found)
				{
					animationStates.Add((AnimationState)i, new AnimationInfo(0, 0, 10, false));
					break;
				}
			}
			return (AnimationState)i;

        }

		internal void TryAssignInitialFrame(int newIdx)
		{
			// Only states still on frame 0 are moved, so states already given a start frame keep
			// it.
			foreach (var kvp in animationStates)
			{
				if (kvp.Value.StartFrame == 0)
					kvp.Value.StartFrame = newIdx;
			}
		}

		internal void WriteToFile(StreamWriter file)
		{
			file.WriteLine("Title:" + CharacterName);
			foreach (KeyValuePair < AnimationState, AnimationInfo > kvp in animationStates)
			{
				file.WriteLine(	((int)kvp.Key)+","+
								kvp.Value.StartFrame + "," +
								kvp.Value.TotalFrameCount + "," +
								kvp.Value.AnimationSpeed + "," +
								(kvp.Value.HorizontalFlip? "H" : "N"));
			}
		}

		internal AnimationInfo TryGettingState(AnimationState stateToUse)
		{
			// Unknown states fall back to DOWN_IDLE, which throws if that state is missing too.
			return animationStates.ContainsKey(stateToUse) ? animationStates[stateToUse] : animationStates[AnimationState.DOWN_IDLE];
		}

		internal bool HasState(AnimationState inState)
		{
			return animationStates.ContainsKey(inState);
		}
	}

	public class AnimationInfo
	{
		public int StartFrame;
		public int TotalFrameCount;
		public int AnimationSpeed;
		public bool HorizontalFlip;
		public Dictionary<int, List<Point>> AnchorPoints; // points on a frame things attach to, by frame; null until one is added
		public Point DrawOffset; // added to where the frames are drawn

		/// <summary>
		/// Left null until the first keyframe is added; WriteToFile never saves it.
		/// </summary>
		public Dictionary<int, string> AudioKeyFrames;

		public AnimationInfo(int start, int totalFrames, int speed, bool hori)
		{
			StartFrame = start;
			TotalFrameCount = totalFrames;
			AnimationSpeed = speed;
			HorizontalFlip = hori;
		}

		public void AddKeyframe(int frame, string SoundName)
		{
			if (AudioKeyFrames == null)
				AudioKeyFrames = new Dictionary<int, string>();

			if (!AudioKeyFrames.ContainsKey(frame))
				AudioKeyFrames.Add(frame, SoundName);
			else
				AudioKeyFrames[frame] = SoundName;
		}
	}
}
