/*
 * Runs a cutscene as a queue of timed commands read from a text script in the data folder, one
 * command per line. CutsceneScript.Load builds the queue and starts the first command. Each frame,
 * Update runs only the head command; once that command reports it is done, Update drops it and
 * calls Init on the next. Commands act on the script through its shared fill colour, which
 * DrawOverlay paints over the optional background image.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace MonoProtoFramework
{
	public class CutsceneScript
	{
		public List<GameScriptCommandBase> Commands = new List<GameScriptCommandBase>();




		/// <summary>
		/// Opaque black by default, so the screen starts covered until a FADE lowers the alpha.
		/// </summary>
		public Color currentFillColor = Color.Black;


		internal static CutsceneScript Load(string name)
		{
			CutsceneScript retval = new CutsceneScript();

			// A name of "intro" reads intro.script from BaseGame.DataPath. A missing file gives an
			// empty script, whose Update returns false at once.
			string filepath = Path.Combine(BaseGame.DataPath, name + ".script");
			if (File.Exists(filepath))
			{
				using (StreamReader sr = new StreamReader(filepath))
				{
					string line;
					while ((line = sr.ReadLine()) != null)
					{

						// Matching is case-sensitive, and lines that match none of the three
						// keywords, blank lines included, are skipped.
						if (line.StartsWith("WAIT"))
						{
							retval.Commands.Add(new WaitScriptCommand(line));
						}
						else if (line.StartsWith("FADE"))
						{
							retval.Commands.Add(new FadeScriptCommand(line));
						}
						else if (line.StartsWith("TEXT"))
						{
							retval.Commands.Add(new TextScriptCommand(line));
						}
					}
				}
			}

			if (retval.Commands.Count > 0)
			{
				// Init here starts the first command's clock at load time, so a WAIT at the top
				// counts from loading, not from the first Update.
				retval.Commands[0].Init();
			}
			return retval;
		}

		/// <summary>
		/// The background texture shown full screen under the fill, or -1 for none.
		/// </summary>
		public int currentImage = -1;

		internal void DrawOverlay(BaseGame game)
		{
			if (this.currentImage != -1)
			{
				game.DrawBackgroundTexture(this.currentImage, BaseGame.GameWindowRect, Color.White);
			}
			game.DrawColoredRectangle(BaseGame.GameWindowRect, this.currentFillColor);
		}

		/// <summary>
		/// Returns true while commands remain, including the frame that finishes the last one, and
		/// false only once the queue is empty. The next command is initialised on the same frame
		/// but first updated on the following one.
		/// </summary>
		internal bool Update()
		{
			if (this.Commands.Count > 0)
			{
				if (this.Commands[0].Update(this) == false)
				{
					this.Commands.RemoveAt(0);
					if (this.Commands.Count > 0)
					{
						this.Commands[0].Init();
					}
				}
				return true;
			}
			return false;
		}
	}

	public abstract class GameScriptCommandBase
	{
		public abstract void Init();

		// returns false if command is completed
		public abstract bool Update(CutsceneScript script);
	}


	public class WaitScriptCommand : GameScriptCommandBase
	{
		private double Duration;
		private double StartTime;

		public override string ToString() { return "Wait " + this.Duration; }

		public WaitScriptCommand(string line)
		{
			// Substring(5) skips "WAIT" and one separator, so "WAIT 1.5" waits 1.5 seconds.
			this.Duration = Double.Parse(line.Substring(5), BaseGame.parsingCulture);
		}

		public override void Init()
		{
			this.StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
		}

		public override bool Update(CutsceneScript script)
		{
			if (this.StartTime + this.Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
			{
				return false; //means its completed the command
			}
			return true;
		}
	}

	public class FadeScriptCommand : GameScriptCommandBase
	{
		private float startVal;
		private float endVal;
		private double Duration;
		private double StartTime;

		public override string ToString() { return "Fade " + this.Duration; }

		public FadeScriptCommand(string line)
		{
			string[] split = line.Split('|');
			this.startVal = float.Parse(split[1], BaseGame.parsingCulture);
			this.endVal = float.Parse(split[2], BaseGame.parsingCulture);
			this.Duration = Double.Parse(split[3], BaseGame.parsingCulture);
		}

		public override void Init()
		{
			this.StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
		}

		public override bool Update(CutsceneScript script)
		{
			if (this.StartTime + this.Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
			{
				// On finishing, the colour is set to exactly endVal, so the fade never stops short
				// of its target.
				script.currentFillColor = Color.Black * this.endVal;
				return false; //means its completed the command
			}

			float val = this.startVal;

			if (this.startVal > this.endVal)
			{
				// Both branches give the same linear ramp from startVal to endVal. With
				// FADE|1|0|2, half a second in gives 1 - 0.25 * 1 = 0.75 as the alpha multiplier
				// for black.
				val = this.startVal - (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - this.StartTime) / this.Duration * (this.startVal - this.endVal));
			}
			else
			{
				val = this.startVal + (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - this.StartTime) / this.Duration * (this.endVal - this.startVal));
			}

			script.currentFillColor = Color.Black * val;

			return true;
		}
	}

	public class TextScriptCommand : GameScriptCommandBase
	{
		private string textToDisplay;
		private string Font;
		private Point Position;
		private double Duration;

		public override string ToString() { return "Text " + this.Duration; }

		public TextScriptCommand(string line)
		{
			// Expects TEXT|text|font|point|seconds, with the point in whatever form
			// UtilityFunctions.ParsePoint reads.
			string[] split = line.Split('|');
			this.textToDisplay = split[1];
			this.Font = split[2];
			this.Position = UtilityFunctions.ParsePoint(split[3]);
			this.Duration = Double.Parse(split[4], BaseGame.parsingCulture);
		}

		public override void Init()
		{
		}

		public override bool Update(CutsceneScript script)
		{
			// Only the font name "Large" changes anything: it gives scale 1, red, the headings
			// font and a true last flag. Any other name gives scale 0.2, white and a null font.
			// The text outlives this command, because MovingText gets its own duration.
			BaseGame.AddTempText(new MovingText(this.textToDisplay, this.Position.ToVector2(), this.Font == "Large" ? new Vector2(1, 1) : new Vector2(0.2f, 0.2f), this.Duration, true, this.Font == "Large" ? Color.Red : Color.White, this.Font == "Large" ? GlobalFonts.HeadingsFont : null, this.Font == "Large"));

			return false; //early exiting of this script object so it will kill it
		}
	}
}
