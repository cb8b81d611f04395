/*
 * Runs the editor game and keeps the running Game1 in ActiveGame. Without a debugger, an exception
 * escaping the game is shown in a MyErrorHandler window, with the namespace prefix removed from
 * its stack trace. With a debugger attached, the exception is left uncaught so the debugger stops
 * at it.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
	public static class Program
	{
		public static Game1 ActiveGame;

		/// <summary>
		/// The build version, as the saves record it.
		/// </summary>
		public static string GetGameVersionInfo()
		{
			return UI_ScreenBase.VERSION_NUMBER;
		}

		[STAThread]
		private static void Main()
		{
			bool attached = System.Diagnostics.Debugger.IsAttached;
			if (attached)
			{
				using (var _Game = new Game1())
				{
					ActiveGame = _Game;
					_Game.Run();
				}
			}
			else
			{
				try
				{
					using (var game = new Game1())
					{
						ActiveGame = game;
						game.Run();
					}
				}
				catch (Exception _Exception)
				{
					using (var _ErrorHandler = new MyErrorHandler())
					{
						_ErrorHandler.ErrorText = _Exception.Message;
						_ErrorHandler.StackTrace = _Exception.StackTrace.Replace("TopDownEditor.", "");
						_ErrorHandler.Run();
					}
				}
			}
		}
	}
}
