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
		/// <summary>
		/// The characters by name; UpdateLookup rebuilds it after the list changes.
		/// </summary>
		public static Dictionary<string, CharacterInfo> CharacterLookup = new Dictionary<string, CharacterInfo>();
		/// <summary>
		/// The baby, child, adult and elder characters of each aging line, from the "Aging:" lines
		/// of AllCharacters.txt.
		/// </summary>
		public static List<AgingSetup> AgingCharacters = new List<AgingSetup>();
		/// <summary>
		/// Where the head goes on each body frame, by the frame's sprite index.
		/// </summary>
		public static Dictionary<int, HeadPositionSetup> HeadPositionFrames = new Dictionary<int, HeadPositionSetup>();

		internal static void LoadCharacterAnims()
		{
			// Cleared first so a reload replaces the list instead of appending duplicate
			// characters.
			Characters.Clear();
			AgingCharacters.Clear();
			List<string> agingLines = new List<string>();
			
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
						else if (line.StartsWith("Aging:"))
						{
							// Aging lines name characters by index, so they are read once all are loaded.
							agingLines.Add(line);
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
			foreach (string line in agingLines)
			{
				AgingCharacters.Add(new AgingSetup(line));
			}
			UpdateLookup();
			LoadHeadPositionSetup();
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
				foreach (AgingSetup aging in AgingCharacters)
				{
					aging.WriteToFile(file);
				}
			}

		}

		internal static CharacterInfo GetCharacter(string name)
		{
			foreach (CharacterInfo info in Characters)
			{
				if (info.Name == name)
					return info;
			}
			// Callers get an exception, never null, for an unknown name.
			throw new Exception("Not found character "+name);
		}

		internal static void UpdateLookup()
		{
			CharacterLookup.Clear();
			foreach (CharacterInfo info in Characters)
			{
				CharacterLookup[info.Name] = info;
			}
		}

		internal static void AddNewCharacter(CharacterInfo info)
		{
			Characters.Add(info);
			UpdateLookup();
		}

		/// <summary>
		/// The character's index in Characters, or -1.
		/// </summary>
		internal static int GetCharacterID(string name)
		{
			return Characters.FindIndex(info => info.Name == name);
		}

		/// <summary>
		/// The names in alphabetical order, after an empty choice when withNone is set.
		/// </summary>
		internal static string[] GetSortedCharacterNameArray(bool withNone)
		{
			List<string> names = new List<string>();
			foreach (CharacterInfo info in Characters)
			{
				names.Add(info.Name);
			}
			names.Sort(StringComparer.Ordinal);
			if (withNone)
			{
				names.Insert(0, "");
			}
			return names.ToArray();
		}

		/// <summary>
		/// The names of the animation states.
		/// </summary>
		internal static string[] GetTypes()
		{
			return Enum.GetNames(typeof(AnimationState));
		}

		/// <summary>
		/// The aging line the character is a stage of, or null.
		/// </summary>
		internal static AgingSetup GetAgingCharacter(CharacterInfo info)
		{
			return AgingCharacters.Find(aging => aging.Contains(info));
		}

		internal static AgingSetup GetAgingSetupByAdultID(int adultID)
		{
			return AgingCharacters.Find(aging => aging.AdultID == adultID);
		}

		internal static List<AgingSetup> GetAgingSetupsByGender(Gender gender)
		{
			return AgingCharacters.FindAll(aging => aging.Gender == (int)gender);
		}

		/// <summary>
		/// The player's own aging line, whose adult is PlayerAdultM or PlayerAdultF.
		/// </summary>
		internal static AgingSetup GetPlayerCharacter(Gender gender)
		{
			return GetAgingSetupByAdultID(GetCharacterID(gender == Gender.Female ? "PlayerAdultF" : "PlayerAdultM"));
		}

		/// <summary>
		/// The body of the first character an animation of which shows sprites of the image.
		/// </summary>
		internal static BodyVariant FindBodyForCharacterUsingImage(int imageIndex)
		{
			foreach (CharacterInfo info in Characters)
			{
				foreach (AnimationInfo anim in info.animationStates.Values)
				{
					for (int frame = anim.StartFrame; frame < anim.StartFrame + anim.TotalFrameCount && frame < BaseGame.allSprites.expandedSprites.Count; frame++)
					{
						if (frame >= 0 && BaseGame.allSprites.expandedSprites[frame].OverallImageIndex == imageIndex)
						{
							return info.body;
						}
					}
				}
			}
			return BodyVariant.AM;
		}

		private static string GetHeadPositionFilename()
		{
			return Path.Combine(BaseGame.DataPath, "HeadPositions.txt");
		}

		/// <summary>
		/// One line a body frame: frame|head frame|flip|x|y|draw last.
		/// </summary>
		internal static void SaveHeadPositionSetup()
		{
			using (StreamWriter file = new StreamWriter(GetHeadPositionFilename()))
			{
				foreach (KeyValuePair<int, HeadPositionSetup> pair in HeadPositionFrames)
				{
					HeadPositionSetup head = pair.Value;
					file.WriteLine(string.Join("|", pair.Key, head.headFrame, head.HorizontalFlip, head.headoffset.X, head.headoffset.Y, head.DrawLast));
				}
			}
		}

		private static void LoadHeadPositionSetup()
		{
			HeadPositionFrames.Clear();
			if (!File.Exists(GetHeadPositionFilename()))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(GetHeadPositionFilename()))
			{
				string[] split = line.Split('|');
				if (split.Length == 6)
				{
					HeadPositionFrames[int.Parse(split[0])] = new HeadPositionSetup() { headFrame = int.Parse(split[1]), HorizontalFlip = bool.Parse(split[2]), headoffset = new Point(int.Parse(split[3]), int.Parse(split[4])), DrawLast = bool.Parse(split[5]) };
				}
			}
		}
	}
	public class CharacterInfo
	{
		public Dictionary<AnimationState, AnimationInfo> animationStates;
		public string Name;
		public BodyVariant body;
		public Point Offset; // where this layer is drawn from the sim's location
		public CharacterInfo(string name)
		{
			Name = name;
			animationStates = new Dictionary<AnimationState, AnimationInfo>();
		}

		/// <summary>
		/// A copy of another character under a new name, each state with its own AnimationInfo.
		/// </summary>
		private static Rectangle ParseRectangle(string text)
		{
			string[] parts = text.Split(',');
			return new Rectangle(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
		}

		public CharacterInfo(string name, CharacterInfo copyFrom) : this(name)
		{
			body = copyFrom.body;
			CollisionRectangle = copyFrom.CollisionRectangle;
			ShadowRect = copyFrom.ShadowRect;

			foreach (KeyValuePair<AnimationState, AnimationInfo> kvp in copyFrom.animationStates)
				animationStates.Add(kvp.Key, new AnimationInfo(kvp.Value.StartFrame, kvp.Value.TotalFrameCount, kvp.Value.AnimationSpeed, kvp.Value.HorizontalFlip));
		}

		/// <summary>
		/// Sprite size of the state's first frame, unscaled (sims draw it at twice this).
		/// </summary>
		internal Point GetSizeForState(AnimationState state)
		{
			if (animationStates.Count == 0)
				return new Point(32);
			Sprite sprite = BaseGame.allSprites.GetExpandedSprite(TryGettingState(state).StartFrame);
			return sprite != null ? sprite.sourcerect.Size : new Point(32);
		}

		internal Point GetSize()
		{
			return GetSizeForState(AnimationState.DOWN_IDLE);
		}

		/// <summary>
		/// Collision footprint and shadow relative to the drawn frame's top left, set in the
		/// character editor; the defaults suit a 64 by 64 character.
		/// </summary>
		public Rectangle CollisionRectangle = new Rectangle(16, 32, 32, 32);
		public Rectangle ShadowRect = new Rectangle(12, 5, 40, 64);

		internal void Draw(BaseGame game, Rectangle location)
		{
			if (animationStates.Count > 0)
				new ActiveAnimation(TryGettingState(AnimationState.DOWN_IDLE)).Draw(game, location, Color.White);
		}

		/// <summary>
		/// Draws the idle frame with mistHeight pixels cut from its bottom.
		/// </summary>
		internal void DrawPartial(BaseGame game, Point location, int mistHeight)
		{
			if (animationStates.Count > 0)
				new ActiveAnimation(TryGettingState(AnimationState.DOWN_IDLE)).DrawPartial(game, new Rectangle(location, GetSize() * new Point(2)), Color.White, mistHeight);
		}

		/// <summary>
		/// Moves every state whose first frame comes from image oldImageIndex by shift frames.
		/// </summary>
		internal void ConvertAllStartFramesForImageByOffset(int oldImageIndex, int shift)
		{
			foreach (AnimationInfo info in animationStates.Values)
			{
				Sprite sprite = BaseGame.allSprites.GetExpandedSprite(info.StartFrame);
				if (sprite != null && sprite.OverallImageIndex == oldImageIndex)
					info.StartFrame += shift;
			}
		}

		private static readonly AnimationState[] WalkStates = { AnimationState.UP_WALK, AnimationState.DOWN_WALK, AnimationState.LEFT_WALK, AnimationState.RIGHT_WALK };
		private static readonly AnimationState[] RunStates = { AnimationState.UP_RUN, AnimationState.DOWN_RUN, AnimationState.LEFT_RUN, AnimationState.RIGHT_RUN };

		internal bool HasWalkButNoRunAnims()
		{
			for (int i = 0; i < WalkStates.Length; i++)
				if (animationStates.ContainsKey(WalkStates[i]) && !animationStates.ContainsKey(RunStates[i]))
					return true;
			return false;
		}

		/// <summary>
		/// A missing run state becomes a copy of its walk state.
		/// </summary>
		internal void FixNoRunAnims()
		{
			for (int i = 0; i < WalkStates.Length; i++)
			{
				if (animationStates.TryGetValue(WalkStates[i], out AnimationInfo walk) && !animationStates.ContainsKey(RunStates[i]))
				{
					AnimationInfo run = new AnimationInfo(walk.StartFrame, walk.TotalFrameCount, walk.AnimationSpeed, walk.HorizontalFlip);
					if (walk.AudioKeyFrames != null)
						foreach (KeyValuePair<int, string> key in walk.AudioKeyFrames)
							run.AddKeyframe(key.Key, key.Value);
					animationStates.Add(RunStates[i], run);
				}
			}
		}

		internal bool DoesAnimHaveNoFootsteps(AnimationState state)
		{
			return animationStates.ContainsKey(state) && (animationStates[state].AudioKeyFrames == null || !animationStates[state].AudioKeyFrames.ContainsValue("Footstep"));
		}

		internal bool HasAnimWithNoFootsteps()
		{
			for (int i = 0; i < WalkStates.Length; i++)
				if (DoesAnimHaveNoFootsteps(WalkStates[i]) || DoesAnimHaveNoFootsteps(RunStates[i]))
					return true;
			return false;
		}

		internal bool HasDeadSpritesInAnimation()
		{
			foreach (AnimationInfo info in animationStates.Values)
				if (info.HasDeadSprites())
					return true;
			return false;
		}

		/// <summary>
		/// Every texture the character's frames are cut from, each once, in the order first used.
		/// </summary>
		internal List<Microsoft.Xna.Framework.Graphics.Texture2D> GetSourceTexturesForCharacter()
		{
			List<Microsoft.Xna.Framework.Graphics.Texture2D> textures = new List<Microsoft.Xna.Framework.Graphics.Texture2D>();
			foreach (AnimationInfo info in animationStates.Values)
			{
				for (int frame = 0; frame < Math.Max(1, info.TotalFrameCount); frame++)
				{
					Sprite sprite = BaseGame.allSprites.GetExpandedSprite(info.StartFrame + frame);
					if (sprite == null)
						continue;
					int textureIndex = sprite.OverallImageIndex == -1 ? sprite.SourceImageIndex : sprite.OverallImageIndex;
					if (textureIndex < 0 || textureIndex >= BaseGame.BackgroundTextureCount)
						continue;
					Microsoft.Xna.Framework.Graphics.Texture2D texture = BaseGame.GetBackgroundTexture(textureIndex);
					if (!textures.Contains(texture))
						textures.Add(texture);
				}
			}
			return textures;
		}

		/// <summary>
		/// Frame 0 is where new states start until art is chosen for them.
		/// </summary>

		internal bool HasPlaceholderSpritesInAnimation()
		{
			foreach (AnimationInfo info in animationStates.Values)
				if (info.StartFrame == 0)
					return true;
			return false;
		}

		internal void AddAnimationState(string line)
		{
			// Collision and shadow lines hold a rectangle as "x,y,width,height".
			if (line.StartsWith("Collision:"))
			{
				CollisionRectangle = ParseRectangle(line.Substring("Collision:".Length));
				return;
			}
			if (line.StartsWith("Shadow:"))
			{
				ShadowRect = ParseRectangle(line.Substring("Shadow:".Length));
				return;
			}
			string[] split = line.Split(',');
			// Animation, startframe, framecount, speed, flip
			animationStates.Add((AnimationState)int.Parse(split[0]), new AnimationInfo(int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]), split[4] == "H"));
		}

		internal void AddNewState(AnimationState state, int startFrame = -1)
		{
            if (!animationStates.ContainsKey(state))
			{
				// A new state starts on the frame given, else on the same frame as UP_IDLE when
				// that state exists, else on frame 0.
				if (startFrame == -1)
				{
					startFrame = 0;
					if (animationStates.ContainsKey(AnimationState.UP_IDLE))
						startFrame = animationStates[AnimationState.UP_IDLE].StartFrame;
				}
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
			file.WriteLine("Title:" + Name);
			file.WriteLine("Collision:" + CollisionRectangle.X + "," + CollisionRectangle.Y + "," + CollisionRectangle.Width + "," + CollisionRectangle.Height);
			file.WriteLine("Shadow:" + ShadowRect.X + "," + ShadowRect.Y + "," + ShadowRect.Width + "," + ShadowRect.Height);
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

		/// <summary>
		/// The frames where the action lands (a hit), as absolute frame numbers. AllCharacters.txt
		/// keeps none in this version, so the list stays empty.
		/// </summary>
		public List<CriticalFrame> CriticalData = new List<CriticalFrame>();

		public class CriticalFrame
		{
			public int Frame;
		}

		public AnimationInfo(int start, int totalFrames, int speed, bool hori)
		{
			StartFrame = start;
			TotalFrameCount = totalFrames;
			AnimationSpeed = speed;
			HorizontalFlip = hori;
		}

		/// <summary>
		/// True when a frame of the animation has no sprite or one marked dead in the sprite list.
		/// </summary>
		internal bool HasDeadSprites()
		{
			for (int frame = 0; frame < TotalFrameCount; frame++)
			{
				Sprite sprite = BaseGame.allSprites.GetExpandedSprite(StartFrame + frame);
				if (sprite == null || sprite.Dead)
					return true;
			}
			return false;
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
