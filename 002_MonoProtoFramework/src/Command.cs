/*
 * Implements a drop-down text console that the game drives once per frame through Update and Draw,
 * after Initialise has registered the built-in commands. Update compares the new keyboard state
 * with the one kept from the previous frame so each key acts once per press. The activation key,
 * F1 and Escape toggle or hide the console. While it is shown, ProcessInput edits the command
 * line, walks the history with Up and Down, cycles Tab completion and runs the line on Enter.
 * Commands live in one shared case-insensitive table of delegates and help texts; a run line is
 * split on whitespace and the whole array goes to the matching delegate, while Print feeds the
 * output list that Draw renders from the newest line upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
	public static class Command
	{
		/// <summary>
		/// Receives the split command line; element 0 is the command name as typed, so the first
		/// real argument is at index 1.
		/// </summary>
		public delegate void CommandFunction(string[] arguments);

		/// <summary>
		/// Pairs a command's delegate with the text that "help &lt;command&gt;" prints.
		/// </summary>
		private struct CommandEntry
		{
			internal readonly CommandFunction
				m_function;
			internal readonly string
				m_help;

			internal CommandEntry(CommandFunction commandFunction, string help)
			{
				m_function = commandFunction;
				m_help = help;
			}
		}

		/// <summary>
		/// Makes command lookup ignore case, so "CLS" finds "cls"; hashing lowercases with the
		/// invariant culture so that strings Equals treats as equal land in the same bucket.
		/// </summary>
		private class InsensitiveComparer : IEqualityComparer<string>
		{
			public int
				GetHashCode(string str)
			{
				return str.ToLowerInvariant().GetHashCode();
			}

			public bool
				Equals(string lhs, string rhs)
			{
				return comparer.Compare(lhs, rhs) == 0;
			}

			System.Collections.CaseInsensitiveComparer
				comparer = new System.Collections.CaseInsensitiveComparer();
		}

		/// <summary>
		/// Registered commands keyed by name under the case-insensitive comparer, so AddCommand
		/// refuses a name that differs from an existing one only in case.
		/// </summary>
		private static Dictionary<string, CommandEntry>
			s_commands = new Dictionary<string, CommandEntry>(new InsensitiveComparer());
		private static bool
			s_active = false;
		private static Microsoft.Xna.Framework.Input.Keys
			s_activateKey = Microsoft.Xna.Framework.Input.Keys.OemTilde;
		/// <summary>
		/// Keyboard state from the previous Update, used by every just-pressed test; Update stores
		/// it even while the console is hidden, so keys already held are not replayed when it
		/// opens.
		/// </summary>
		private static Microsoft.Xna.Framework.Input.KeyboardState
			s_lastKeyboard = new Microsoft.Xna.Framework.Input.KeyboardState();

		/// <summary>
		/// Lines to be drawn on the console.
		/// </summary>
		private static List<string>
			s_output = new List<string>();
		/// <summary>
		/// Commands run, oldest first; ProcessCommand skips an entry equal to the last one, so
		/// repeating a command does not add it twice.
		/// </summary>
		private static List<string>
			s_commandHistory = new List<string>();
		/// <summary>
		/// Index into s_commandHistory of the entry shown while browsing with Up and Down; -1 means
		/// not browsing, and Up then starts from the newest entry.
		/// </summary>
		private static int
			s_doskey = -1;
		private static string
			s_currentCommandLine = "";
		private static Microsoft.Xna.Framework.Color
			s_backgroundColour = new Microsoft.Xna.Framework.Color(0f, 0f, 0f, 0.7f);
		private static Microsoft.Xna.Framework.Color
			s_activeTextColour = Microsoft.Xna.Framework.Color.White;
		private static Microsoft.Xna.Framework.Color
			s_inactiveTextColour = Microsoft.Xna.Framework.Color.Green;
		/// <summary>
		/// Fraction of the window height the console covers; the ScreenProportion setter keeps it
		/// within 0 to 1.
		/// </summary>
		private static float
			s_screenProportion = 0.3f;

		/// <summary>
		/// Called when the framework initialises.
		/// </summary>
		internal static void Initialise()
		{
			// A later AddCommand with any of these names, in any case, fails and prints an error.
			AddCommand("help", HelpDelegate, "\"help\" to see a list of commands, or \"help <command>\" to see help for that command.");
			AddCommand("cls", ClsDelegate, "Clears the console output.");
			AddCommand("clearHistory", ClearDoskeyDelegate, "Clears the command history.");
			AddCommand("forceCrash", ForceCrash, "Forces a crash for testing.");
			AddCommand("exit", ExitDelegate, "Closes the command console and returns to game (can also press Esc).");
			AddCommand("collectGarbage", CollectGarbageDelegate, "Forcibly collects garbage.");
		}
		static void ForceCrash(string[] arguments)
		{
			// The exception is not caught by the console and passes out through ProcessCommand,
			// ProcessInput and Update.
			throw new Exception();
		}
		/// <summary>
		/// Called when the framework updates.
		/// </summary>
		/// <param name="keyboard">Keyboard state.</param>
		internal static void Update(Microsoft.Xna.Framework.Input.KeyboardState keyboard)
		{
			// Acts only on the frame the key goes down: down now and up in s_lastKeyboard.
			if(keyboard.IsKeyDown(s_activateKey) && !s_lastKeyboard.IsKeyDown(s_activateKey))
			{
				//Toggle console display.
				Active = !Active;
			}
			//Also press F1 to toggle console; read past the hold-back of the open console, to close it.
			if(BaseGame.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.F1, Active))
			{
				Active = !Active;
			}
			if(Active)
			{
				//Escape key to remove the console.
				if(keyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape) && !s_lastKeyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
				{
					// ProcessInput still runs below in this frame, and its Escape branch then
					// empties the command line, so closing with Escape also discards the typed
					// text.
					Active = false;
				}
				ProcessInput(keyboard);
			}
			// Stored last so the tests above and in ProcessInput compare against the previous
			// frame.
			s_lastKeyboard = keyboard;
		}

		internal static void Draw(BaseGame game)
		{
			if(Active)
			{
				// Example: a 720-pixel window at proportion 0.3 gives a 216-pixel background.
				int backHeight = (int)(BaseGame.GameWindowHeight * ScreenProportion);
				game.DrawColoredRectangle(new Microsoft.Xna.Framework.Rectangle(0, 0, BaseGame.GameWindowWidth, backHeight), s_backgroundColour);

				//Work out how many lines we can draw.
				Microsoft.Xna.Framework.Rectangle drawArea = new Microsoft.Xna.Framework.Rectangle(0, 0, BaseGame.GameWindowWidth, (int)(BaseGame.GameWindowHeight * ScreenProportion));
				// Starts with the prompt's height, since the prompt is always drawn below the
				// output.
				float pixelSum = GlobalFonts.GUIFont.MeasureString("> " + s_currentCommandLine).Y;
				int i = s_output.Count - 1;
				for(; i >= 0; i--)
				{
					pixelSum += GlobalFonts.GUIFont.MeasureString(s_output[i]).Y;
					// Example with 20-pixel lines in 216 pixels: the prompt is 20, the ninth line
					// back reaches 200, the tenth reaches 220 and trips this test; i++ drops that
					// tenth line, so nine lines and the prompt are drawn.
					if(pixelSum >= drawArea.Height)
					{
						//Oops, that was too much! Remove the last added line.
						i++;
						break;
					}
				}
				//We know where to begin drawing. Now go from there.
				Microsoft.Xna.Framework.Vector2 position = new Microsoft.Xna.Framework.Vector2(drawArea.Left, drawArea.Top);
				// If every line fits, the loop ends with i at -1; this raises it to 0 so drawing
				// starts from the oldest line.
				i = (int)Microsoft.Xna.Framework.MathHelper.Max(i, 0);
				// Draws forward from the first line that fits, oldest at the top, advancing by
				// each line's measured height so multi-line messages take their full space.
				for(; i >= 0 && i < s_output.Count; i++)
				{
					game.DrawString(s_output[i], position, InactiveTextColour, GlobalFonts.GUIFont);
					position.Y += GlobalFonts.GUIFont.MeasureString(s_output[i]).Y;
				}
				game.DrawString("> " + s_currentCommandLine, position, ActiveTextColour, GlobalFonts.GUIFont);
			}
		}

		public static void Print(string message)
		{
			// Lines are kept without limit; only Draw decides how many recent ones show, and cls
			// empties the list.
			s_output.Add(message);
		}
		public static bool AddCommand(string commandName, CommandFunction commandFunction, string helpText)
		{
			// A name with a space could never be matched, because ProcessCommand looks up only the
			// first whitespace-separated word.
			if(!commandName.Contains(" "))
			{
				if(!s_commands.ContainsKey(commandName))
				{
					try
					{
						s_commands.Add(commandName, new CommandEntry(commandFunction, helpText));
						return true;
					}
					catch(ArgumentException)
					{
						Print("Error: couldn't register command \"" + commandName + "\".");
					}
				}
				else
				{
					Print("Error: command \"" + commandName + "\" already registered.");
				}
			}
			else
			{
				Print("Error: command \"" + commandName + "\" contains spaces.");
			}
			// Reached for every rejected name, after the reason has been printed to the console.
			return false;
		}

		/// <summary>
		/// Hides the console, as Escape does.
		/// </summary>
		public static void Close()
		{
			Active = false;
		}

		/// <summary>
		/// With the setter private, outside code can read whether the console is shown but hides it
		/// only through Close.
		/// </summary>
		public static bool Active
		{
			get
			{
				return s_active;
			}
			private set
			{
				s_active = value;
			}
		}
		/// <summary>
		/// The same key toggles the console in Update and is never typed in ProcessInput; after a
		/// change, the old key types its character like any other.
		/// </summary>
		public static Microsoft.Xna.Framework.Input.Keys ActivationKey
		{
			get
			{
				return s_activateKey;
			}
			set
			{
				s_activateKey = value;
			}
		}
		public static Microsoft.Xna.Framework.Color BackgroundColour
		{
			get
			{
				return s_backgroundColour;
			}
			set
			{
				s_backgroundColour = value;
			}
		}
		public static Microsoft.Xna.Framework.Color ActiveTextColour
		{
			get
			{
				return s_activeTextColour;
			}
			set
			{
				s_activeTextColour = value;
			}
		}
		public static Microsoft.Xna.Framework.Color InactiveTextColour
		{
			get
			{
				return s_inactiveTextColour;
			}
			set
			{
				s_inactiveTextColour = value;
			}
		}
		public static float ScreenProportion
		{
			get
			{
				return s_screenProportion;
			}
			set
			{
				// Clamped so Draw never sizes the background beyond the window or below zero.
				s_screenProportion = Microsoft.Xna.Framework.MathHelper.Clamp(value, 0f, 1f);
			}
		}

		/// <summary>
		/// GetPressedKeys can return several newly pressed keys in one frame; each is handled in
		/// the order returned.
		/// </summary>
		private static void ProcessInput(Microsoft.Xna.Framework.Input.KeyboardState keyboard)
		{
			foreach(var key in keyboard.GetPressedKeys())
			{
				//Only process stuff that just went down; the activation key only toggles the console.
				if(!s_lastKeyboard.IsKeyDown(key) && key != s_activateKey)
				{
					// Keys that IsSpecialKey reports as special but that no branch below names,
					// such as Shift or the function keys, are ignored.
					if(IsSpecialKey(key))
					{
						//Special keys: these get...special treatment.
						//backspace removes last char
						//enter processes command line.
						if(key == Microsoft.Xna.Framework.Input.Keys.Escape)
						{
							//Clear the current line.
							s_currentCommandLine = "";
						}
						else if(key == Microsoft.Xna.Framework.Input.Keys.Enter)
						{
							ProcessCurrentCommand();
							// Every edit other than Tab clears the saved prefix, so the next Tab
							// starts completion afresh from the new line.
							BeforeAutocomplete = "";
						}
						else if(key == Microsoft.Xna.Framework.Input.Keys.Up)
						{
							DoskeyDecrement();
							BeforeAutocomplete = "";
						}
						else if(key == Microsoft.Xna.Framework.Input.Keys.Down)
						{
							DoskeyIncrement();
							BeforeAutocomplete = "";
						}
						else if(key == Microsoft.Xna.Framework.Input.Keys.Back)
						{
							if(s_currentCommandLine.Length > 0)
							{
								s_currentCommandLine = s_currentCommandLine.Remove(s_currentCommandLine.Length - 1, 1);
								BeforeAutocomplete = "";
							}
						}
						//Numpad digits are special keys, but are just added as normal.
						else if(key >= Microsoft.Xna.Framework.Input.Keys.NumPad0 && key <= Microsoft.Xna.Framework.Input.Keys.NumPad9)
						{
							// Numpad digits need this branch because IsSpecialKey counts them as
							// special; KeyToChar maps them to '0' to '9' regardless of Shift.
							s_currentCommandLine += KeyToChar(key, keyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftShift)
								|| keyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightShift)).ToString();
							BeforeAutocomplete = "";
						}
						else if(key == Microsoft.Xna.Framework.Input.Keys.Tab)
						{
							// The first Tab saves the typed text as the completion prefix; later
							// Tabs reuse it while the line changes to each match in turn.
							if(BeforeAutocomplete == "")
							{
								BeforeAutocomplete = s_currentCommandLine;
							}
							s_currentCommandLine = FindNextCommandBasedOnLine(BeforeAutocomplete, s_currentCommandLine);
						}
					}
					else
					{
						//Not a special key! Convert to string.
						s_currentCommandLine += KeyToChar(key, keyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftShift)
														|| keyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.RightShift)).ToString();
						BeforeAutocomplete = "";
					}
				}
			}
		}

		/// <summary>
		/// Text typed before the current run of Tab presses; empty when no run is in progress.
		/// </summary>
		private static string BeforeAutocomplete = "";
		/// <summary>
		/// The parameter shadows the static field of the same name, so inside this method that name
		/// means the passed line.
		/// </summary>
		private static string FindNextCommandBasedOnLine(string beforeAutocomplete, string s_currentCommandLine)
		{
			List<string> autoCompleteStrings = new List<string>();
			foreach(KeyValuePair<string, CommandEntry> entry in s_commands)
			{
				// This prefix match is case-sensitive, unlike command lookup: "C" does not
				// complete to "cls".
				if(entry.Key.StartsWith(beforeAutocomplete))
				{
					// On the first Tab the line still equals the prefix, so the first match in
					// dictionary enumeration order is returned at once.
					if(beforeAutocomplete == s_currentCommandLine)
					{
						return entry.Key;
					}
					else
					{
						autoCompleteStrings.Add(entry.Key);
					}
				}
			}
			// On later Tabs, finds the current line among the matches and returns the next one,
			// wrapping: with prefix "c" and matches cls, clearHistory, collectGarbage, the line
			// goes cls, clearHistory, collectGarbage, then cls again.
			for(int i = 0; i < autoCompleteStrings.Count; i++)
			{
				if(s_currentCommandLine == autoCompleteStrings[i] && autoCompleteStrings.Count > 0)
				{
					if(i < autoCompleteStrings.Count - 1)
					{
						return autoCompleteStrings[i + 1];
					}
					else
					{
						return autoCompleteStrings[0];
					}
				}
			}
			// With no match, or the line not among the matches, the line is left as it is.
			return s_currentCommandLine;
		}
		private static void ProcessCurrentCommand()
		{
			ProcessCommand(s_currentCommandLine);
			s_currentCommandLine = "";
		}
		private static void ProcessCommand(string command)
		{
			command = command.Trim();
			// Split() with no separators breaks on whitespace, so runs of spaces yield empty
			// arguments; the array always has at least one element.
			string[] commandArgs = command.Split();
			// The length check on the trimmed line is what skips blank lines; they add no history
			// and print nothing.
			if(commandArgs.Length > 0 && command.Length > 0)
			{
				//Check if command is not already in history, or isn't the same as the one before it.
				if(s_commandHistory.Count == 0 || command != s_commandHistory[s_commandHistory.Count - 1])
				{
					s_commandHistory.Add(command);
				}
				//Reset doskey function when processing a command.
				s_doskey = -1;
				// Echoed before running, so the command's own output appears under it.
				Print("> " + command);
				CommandEntry commandEntry;
				if(s_commands.TryGetValue(commandArgs[0], out commandEntry))
				{
					// Any exception from the delegate propagates out of the console.
					commandEntry.m_function(commandArgs);
					return;
				}
				Print("Error: unknown command \"" + commandArgs[0] + "\".");
			}
		}
		private static void DoskeyIncrement()
		{
			// Down does nothing until Up has started browsing.
			if(s_doskey != -1)
			{
				s_doskey++;
				// Stops at the newest entry rather than returning to an empty line: with history
				// a, b, c at index 2, Down keeps showing c.
				s_doskey = (int)Microsoft.Xna.Framework.MathHelper.Min(s_commandHistory.Count - 1, s_doskey);
			}
			if(s_doskey >= 0 && s_doskey < s_commandHistory.Count)
			{
				s_currentCommandLine = s_commandHistory[s_doskey];
			}
		}
		private static void DoskeyDecrement()
		{
			if(s_doskey == -1)
			{
				// With an empty history this gives -1, and the range check below leaves the line
				// unchanged.
				s_doskey = s_commandHistory.Count - 1;
			}
			else
			{
				// Stops at the oldest entry: with history a, b, c, Up shows c, then b, then a, and
				// stays on a.
				s_doskey = (int)Microsoft.Xna.Framework.MathHelper.Max(s_doskey - 1, 0);
			}
			if(s_doskey >= 0 && s_doskey < s_commandHistory.Count)
			{
				s_currentCommandLine = s_commandHistory[s_doskey];
			}
		}

		public static char KeyToChar(Microsoft.Xna.Framework.Input.Keys key, bool shiftPressed)
		{
			// Default for every key not mapped below, which is also how Space yields a space.
			char outchar = ' ';
			// The Keys values for A–Z, D0–D9 and NumPad0–NumPad9 are 65–90, 48–57 and 96–105, the
			// ranges tested below.
			int ki = (int)key;
			//Quickly convert keypresses into ASCII code.
			if(ki >= 65 && ki <= 90)
			{
				//Upper case letter.
				if(shiftPressed)
				{
					// A letter key's enum name is its upper-case letter, so the first character is
					// the result.
					outchar = key.ToString()[0];
				}
				else
				{
					outchar = key.ToString().ToLower()[0];
				}
			}
			else if(ki >= 48 && ki <= 57 && !shiftPressed)
			{
				//Numeric (no shift).
				outchar = (char)(48 + ki - 48);
			}
			else if(ki >= 96 && ki <= 105)
			{
				//Numpad (also no shift).
				outchar = (char)(48 + ki - 96);
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D1 && shiftPressed)
			{
				// Shifted digits reach these branches because the digit range above requires Shift
				// to be up; the mapping is fixed and ignores the system keyboard layout.
				outchar = '!';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D2 && shiftPressed)
			{
				outchar = '@';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D3 && shiftPressed)
			{
				outchar = '#';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D4 && shiftPressed)
			{
				outchar = '$';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D5 && shiftPressed)
			{
				outchar = '%';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D6 && shiftPressed)
			{
				outchar = '^';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D7 && shiftPressed)
			{
				outchar = '&';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D8 && shiftPressed)
			{
				outchar = '*';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D9 && shiftPressed)
			{
				outchar = '(';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.D0 && shiftPressed)
			{
				outchar = ')';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemTilde)
			{
				//this is the one next to 1.
				outchar = (shiftPressed) ? '~' : '`';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemMinus)
			{
				outchar = (shiftPressed) ? '_' : '-';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemPipe)
			{
				//this one is the index finger's button above enter.
				outchar = (shiftPressed) ? '|' : '\\';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets)
			{
				outchar = (shiftPressed) ? '{' : '[';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets)
			{
				outchar = (shiftPressed) ? '}' : ']';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemSemicolon)
			{
				outchar = (shiftPressed) ? ':' : ';';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemQuotes)
			{
				outchar = (shiftPressed) ? '\"' : '\'';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemComma)
			{
				outchar = (shiftPressed) ? '<' : ',';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemPeriod)
			{
				outchar = (shiftPressed) ? '>' : '.';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemQuestion)
			{
				outchar = (shiftPressed) ? '?' : '/';
			}
			else if(key == Microsoft.Xna.Framework.Input.Keys.OemPlus)
			{
				outchar = (shiftPressed) ? '+' : '=';
			}
			//everything else could possibly be a non-printable key, so it can stay as ' '.
			return outchar;
		}
		/// <summary>
		/// Determines whether the key should cause command processing to go differently to just adding a character.
		/// </summary>
		public static bool IsSpecialKey(Microsoft.Xna.Framework.Input.Keys key)
		{
			// Returns false only for main-keyboard keys that KeyToChar turns into a printable
			// character; all others, numpad digits included, go to the special branch of
			// ProcessInput.
			int ki = (int)key;
			//A-Z
			if((ki >= 65 && ki <= 90)
			//0-9
			|| (ki >= 48 && ki <= 57)
			//space, ~, -, \, [, ], ;, ', <, >, ?, =
			|| key == Microsoft.Xna.Framework.Input.Keys.Space || key == Microsoft.Xna.Framework.Input.Keys.OemTilde || key == Microsoft.Xna.Framework.Input.Keys.OemMinus || key == Microsoft.Xna.Framework.Input.Keys.OemPipe
			|| key == Microsoft.Xna.Framework.Input.Keys.OemOpenBrackets || key == Microsoft.Xna.Framework.Input.Keys.OemCloseBrackets || key == Microsoft.Xna.Framework.Input.Keys.OemSemicolon
			|| key == Microsoft.Xna.Framework.Input.Keys.OemQuotes || key == Microsoft.Xna.Framework.Input.Keys.OemComma || key == Microsoft.Xna.Framework.Input.Keys.OemPeriod
			|| key == Microsoft.Xna.Framework.Input.Keys.OemQuestion || key == Microsoft.Xna.Framework.Input.Keys.OemPlus)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Help command.
		/// </summary>
		/// <param name="commandArguments">Command argument array: help command (and help for help if needed).</param>
		private static void HelpDelegate(string[] commandArguments)
		{
			//Couple things this can do.
			if(commandArguments.Length > 1)
			{
				//Get specific help.
				CommandEntry commandEntry;
				// The lookup ignores case, and the name is echoed as the user typed it.
				if(s_commands.TryGetValue(commandArguments[1], out commandEntry))
				{
					Print(commandArguments[1] + ": " + commandEntry.m_help);
					return;
				}
				Print("Error: unknown command \"" + commandArguments[1] + "\".");
			}
			else
			{
				// The embedded newlines make this one output entry hold three lines.
				Print("Type a command, then press Enter, or press Esc to exit.\nUse \"help <command>\" to get help for a specific command.\nCommands available:");
				List<string> list = new List<string>();
				foreach(string key in s_commands.Keys)
				{
					list.Add(key);
				}
				// Sorted so the listing does not depend on the dictionary's enumeration order.
				list.Sort();
				foreach(string element in list)
				{
					Print("    " + element);
				}
			}
		}
		/// <summary>
		/// Clears the console.
		/// </summary>
		/// <param name="commandArguments">doesn't matter.</param>
		private static void ClsDelegate(string[] commandArguments)
		{
			// Only output is cleared; history and the current line stay.
			s_output.Clear();
		}
		/// <summary>
		/// Clears the doskey console history.
		/// </summary>
		/// <param name="commandArguments">doesn't matter.</param>
		private static void ClearDoskeyDelegate(string[] commandArguments)
		{
			s_commandHistory.Clear();
			// Resets browsing too, so Up and Down start afresh on the now empty history.
			s_doskey = -1;
		}
		/// <summary>
		/// Exits the console and returns to the game.
		/// </summary>
		/// <param name="commandArguments">doesn't matter.</param>
		private static void ExitDelegate(string[] commandArguments)
		{
			// Sets the field directly, with the same effect as Close.
			s_active = false;
		}
		private static void CollectGarbageDelegate(string[] commandArguments)
		{
			System.GC.Collect();
		}
	}

	
}
