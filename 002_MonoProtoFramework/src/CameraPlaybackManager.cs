/*
 * Runs an in-game tool for creating, naming, saving and playing back scripted camera movements.
 * CameraPlaybackManager is a mode-driven state machine: Update reads input and advances the
 * current mode, while DrawOverlay draws that mode's interface and also handles list clicks and the
 * playback pause key, so both take part in input handling. Cameras are either recorded tracks of
 * one camera midpoint per frame or paths of timed points that playback interpolates between; both
 * derive from CameraPlaybackBase and are saved together as one XML list. HasControlOfCamera is
 * true whenever the manager is in any mode other than the list view.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
	public class CameraPlaybackManager
	{
		public static bool HasControlOfCamera = false;
		/// <summary>
		/// One serializer serves both load and save; the XmlInclude attributes on
		/// CameraPlaybackBase let it handle the path and record subclasses within the same list.
		/// </summary>
		private static XmlSerializer deserializer = new XmlSerializer(typeof(List<CameraPlaybackBase>));

		List<CameraPlaybackBase> CamerasToPlayback = new List<CameraPlaybackBase>();
		/// <summary>
		/// Starts at -1, meaning no selection; Enter and F2 check the range before using it.
		/// </summary>
		int SelectedCameraPlayback = -1;

		CameraManagerMode managerMode;
		CameraPlaybackMode playbackMode;

		bool Recording = false;
		bool ShowHelp = false;

		CameraPlaybackRecord inprogressRecordCamera;
		CameraPlaybackPath inprogressPathCamera;

		/// <summary>
		/// Resolved against the process working directory, one folder up, and shared by LoadData
		/// and SaveData.
		/// </summary>
		const string Filename = "..\\PlaybackCameras.xml";

		GUIControlCheckbox checkboxLooping = new GUIControlCheckbox(new Rectangle(150, 40, 200, 25), "Loop Camera", true, false);
		GUIControlCheckbox checkboxReverse = new GUIControlCheckbox(new Rectangle(450, 40, 200, 25), "Reverse Camera", false, false);

		GameStateEnterName enterName = new GameStateEnterName();

		int BoxMargin = 4;

		public CameraPlaybackManager()
		{
			// Without a saved file two sample cameras are seeded: a short recorded track and a
			// two-point path.
			if (!File.Exists(Filename))
			{
				CamerasToPlayback.Add(new CameraPlaybackRecord() { Name = "Recorded", recordedPoints = new List<Point> { new Point(4000, 4000), new Point(4000, 4001), new Point(4000, 4002), new Point(4001, 4003), new Point(4002, 4003), new Point(4004, 4004), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000), new Point(4000, 4000) } });
				CamerasToPlayback.Add(new CameraPlaybackPath() { Name = "Path1", path = new List<PathPoint> { new PathPoint { CameraPos = new Vector2(4000, 4000), Duration = 2}, new PathPoint { CameraPos = new Vector2(4040, 4040), Duration = 2 }} });
			}
			else
			{
				LoadData();
			}
		}


		public void LoadData()
		{
			XmlReaderSettings schemaSettings = new XmlReaderSettings();
			// Replaces the whole list with the file's contents; the selected index is left as it
			// was.
			using (XmlReader schemaReader = XmlReader.Create(Filename, schemaSettings))
			{
				CamerasToPlayback = (List<CameraPlaybackBase>)deserializer.Deserialize(schemaReader, null);
			}
		}

		public void SaveData()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// Overwrites the file with the current list, indented for readability.
			using (XmlWriter write = XmlWriter.Create(Filename, settings))
			{
				deserializer.Serialize(write, CamerasToPlayback);
			}
			BaseGame.AddBanner("Saving Cameras!");
		}

		internal void Update()
		{
			if (BaseGame.WasKeyPressed(Keys.F1))
			{
				ShowHelp = !ShowHelp;
			}


			// Recomputed on every Update from the mode alone.
			HasControlOfCamera = managerMode != CameraManagerMode.SHOW_CAMERAS;

			if (managerMode == CameraManagerMode.SHOW_CAMERAS)
			{
				checkboxLooping.Update();
				checkboxReverse.Update();

				// Up wraps to the last entry; starting from -1 it also lands on the last entry,
				// since -2 is below 0.
				if (BaseGame.WasKeyPressed(Keys.Up))
				{
					SelectedCameraPlayback--;
					if (SelectedCameraPlayback < 0)
					{
						SelectedCameraPlayback = CamerasToPlayback.Count - 1;
					}
				}

				// Down from -1 goes to 0, and stepping past the last entry wraps back to 0.
				if (BaseGame.WasKeyPressed(Keys.Down))
				{
					SelectedCameraPlayback++;
					if (SelectedCameraPlayback > CamerasToPlayback.Count - 1)
					{
						SelectedCameraPlayback = 0;
					}
				}

				// PrepForPlayback resets the camera's timer first, and the direction and looping
				// are fixed from the checkboxes at this moment.
				if (BaseGame.WasKeyPressed(Keys.Enter) && SelectedCameraPlayback >= 0 && SelectedCameraPlayback < CamerasToPlayback.Count)
				{
					CamerasToPlayback[SelectedCameraPlayback].PrepForPlayback();
					SetPlayMode();
					managerMode = CameraManagerMode.PLAYBACK;
				}

				if (BaseGame.mouseInput.mouseLeftClicked)
				{
					// These rectangles repeat the ones drawn in DrawOverlay so the click test
					// matches the screen; a label or position change has to be made in both
					// places.
					Rectangle recordedBox = BaseGame.MakeBoxBasedOnString("Recorded Cam", new Vector2(300, BaseGame.GameWindowHeight - 100), BoxMargin);
					Rectangle pathBox = BaseGame.MakeBoxBasedOnString("Path Cam", new Vector2(500, BaseGame.GameWindowHeight - 100), BoxMargin);
					Rectangle saveDataBox = BaseGame.MakeBoxBasedOnString("Save Data", new Vector2(300, 40), BoxMargin);

					if (BaseGame.mouseInput.MousePosition.Intersects(recordedBox))
					{
						managerMode = CameraManagerMode.RECORD;
					}
					if (BaseGame.mouseInput.MousePosition.Intersects(pathBox))
					{
						managerMode = CameraManagerMode.EDIT_PATH;
					}
					if (BaseGame.mouseInput.MousePosition.Intersects(saveDataBox))
					{
						SaveData();
					}
				}

				// F2 opens the name editor preloaded with the selected camera's current name.
				if (BaseGame.WasKeyPressed(Keys.F2) && SelectedCameraPlayback >= 0 && SelectedCameraPlayback < CamerasToPlayback.Count)
				{
					managerMode = CameraManagerMode.EDIT_NAME;
					enterName.Reset(CamerasToPlayback[SelectedCameraPlayback].Name);
				}
			}
			else if (managerMode == CameraManagerMode.EDIT_NAME)
			{
				enterName.Update(100);
				// Once name entry reports it is done, its text replaces the selected camera's name
				// and the list view returns.
				if (enterName.ReadyToGo)
				{
					CamerasToPlayback[SelectedCameraPlayback].Name = enterName.currentName;
					managerMode = CameraManagerMode.SHOW_CAMERAS;
				}
			}
			else
			{
				if (managerMode == CameraManagerMode.PLAYBACK)
				{
					CamerasToPlayback[SelectedCameraPlayback].Update(playbackMode);
				}
				else if (managerMode == CameraManagerMode.RECORD)
				{
					// The usual mouse, keyboard and controller camera controls stay active here so
					// the user can steer while recording.
					BaseGame.CheckRightMouseCameraMove();
					BaseGame.CheckKeyCameraMove();
					BaseGame.CheckControllerCameraMove();

					// After Space, one point per Update is appended, so the count tracks frames
					// rather than seconds; the camera object is created on the first recorded
					// frame.
					if (Recording)
					{
						if (inprogressRecordCamera == null)
						{
							inprogressRecordCamera = new CameraPlaybackRecord();
							inprogressRecordCamera.Name = "Recording";
							inprogressRecordCamera.recordedPoints = new List<Point>();
						}
						inprogressRecordCamera.recordedPoints.Add(BaseGame.camera.MidPoint.ToPoint());
					}
					else
					{
						if (BaseGame.WasKeyPressed(Keys.Space))
						{
							Recording = true;
						}
					}
				}
				else if (managerMode == CameraManagerMode.EDIT_PATH)
				{
					BaseGame.CheckRightMouseCameraMove();
					BaseGame.CheckKeyCameraMove();
					BaseGame.CheckControllerCameraMove();

					// A new path is created only when no path was handed over by a right-click in
					// the list.
					if (inprogressPathCamera == null)
					{
						inprogressPathCamera = new CameraPlaybackPath();
						inprogressPathCamera.Name = "Path";
						inprogressPathCamera.path = new List<PathPoint>();
					}

					inprogressPathCamera.EditUpdate();
				}


				// Escape leaves any of the three active modes for the list. A recording is kept
				// only if recording had started and at least one frame was captured.
				if (BaseGame.WasKeyPressed(Keys.Escape))
				{
					if (Recording && managerMode == CameraManagerMode.RECORD)
					{
						if (inprogressRecordCamera != null)
						{
							CamerasToPlayback.Add(inprogressRecordCamera);
							SelectedCameraPlayback = CamerasToPlayback.Count - 1;
							inprogressRecordCamera = null;
						}
					}
					if (managerMode == CameraManagerMode.EDIT_PATH)
					{
						// A path opened from the list is already stored, so the check keeps it
						// from being added twice; new paths are appended and selected.
						if (!CamerasToPlayback.Contains(inprogressPathCamera))
						{
							CamerasToPlayback.Add(inprogressPathCamera);
							SelectedCameraPlayback = CamerasToPlayback.Count - 1;
						}
						inprogressPathCamera = null;
					}

					managerMode = CameraManagerMode.SHOW_CAMERAS;
				}
			}
		}

		internal void DrawOverlay(BaseGame game)
		{
			if (managerMode == CameraManagerMode.SHOW_CAMERAS)
			{

				checkboxLooping.Draw(game, null);
				checkboxReverse.Draw(game, null);


				{
					// Rows are 40 pixels apart from y 100, so the third camera (i = 2) sits at y
					// 180. Hover tints a row purple, the selected row is drawn gold over it, and
					// clicks are handled here in the draw pass.
					for (int i = 0; i < CamerasToPlayback.Count; i++)
					{
						Rectangle hoverBox = new Rectangle(80, 100+i * 40, 600, 25);
						if (hoverBox.Intersects(BaseGame.mouseInput.MousePosition))
						{
							game.DrawColoredRectangle(hoverBox, Color.Purple);
							if (BaseGame.mouseInput.mouseLeftClicked)
							{
								SelectedCameraPlayback = i;
							}

							if (BaseGame.mouseInput.mouseRightClicked)
							{
								// Right-clicking a path camera opens it for editing in place and
								// moves the camera to its first point if it has one; recorded
								// cameras ignore right-click.
								if (CamerasToPlayback[i] is CameraPlaybackPath)
								{
									SelectedCameraPlayback = i;
									inprogressPathCamera = CamerasToPlayback[SelectedCameraPlayback] as CameraPlaybackPath;
									if (inprogressPathCamera.path.Count > 0)
									{
										BaseGame.camera.SetNewMidPoint((int)inprogressPathCamera.path[0].CameraPos.X, (int)inprogressPathCamera.path[0].CameraPos.Y);
									}
									managerMode = CameraManagerMode.EDIT_PATH;
								}
							}
						}

						if (SelectedCameraPlayback == i)
						{
							game.DrawColoredRectangle(hoverBox, Color.Gold);
						}

						game.DrawStringInBox(CamerasToPlayback[i].Name, new Vector2(100, 100 + i * 40), Color.Black, Color.White, BoxMargin);
					}
					// The three buttons use the same rectangles that Update hit-tests, two of them
					// drawn as a filled rectangle plus text.
					game.DrawStringInBox("Create new ", new Vector2(100, BaseGame.GameWindowHeight - 100), Color.Black, Color.White, BoxMargin);

					Rectangle recordedBox = BaseGame.MakeBoxBasedOnString("Recorded Cam", new Vector2(300, BaseGame.GameWindowHeight - 100), BoxMargin);
					game.DrawStringInBox("Recorded Cam", new Vector2(300, BaseGame.GameWindowHeight - 100), Color.Black, recordedBox.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.White, BoxMargin);


					Rectangle pathBox = BaseGame.MakeBoxBasedOnString("Path Cam", new Vector2(500, BaseGame.GameWindowHeight - 100), BoxMargin);
					game.DrawColoredRectangle(pathBox, pathBox.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.White);
					game.DrawString("Path Cam", new Vector2(500, BaseGame.GameWindowHeight - 100), Color.Black);

					Rectangle saveDataBox = BaseGame.MakeBoxBasedOnString("Save Data", new Vector2(300, 40), BoxMargin);
					game.DrawColoredRectangle(saveDataBox, saveDataBox.Intersects(BaseGame.mouseInput.MousePosition) ? Color.Gold : Color.White);
					game.DrawString("Save Data", new Vector2(300, 40), Color.Black);

					DrawCloseButton(game);
				}
			}
			else if (managerMode == CameraManagerMode.PLAYBACK)
			{
				if (ShowHelp)
				{
					CamerasToPlayback[SelectedCameraPlayback].ShowHelp(game);
				}

				// Space toggles pause here in the draw pass; resuming re-reads the checkboxes
				// through SetPlayMode.
				if (BaseGame.WasKeyPressed(Keys.Space))
				{
					if (playbackMode != CameraPlaybackMode.PAUSE)
					{
						playbackMode = CameraPlaybackMode.PAUSE;
					}
					else
					{
						SetPlayMode();
					}
				}
			}
			else if (managerMode == CameraManagerMode.RECORD)
			{
				if (!Recording)
				{
					game.DrawStringInBox("Press Space to start recording", new Vector2(100, 100), Color.Black, Color.White, 5);
				}
				else
				{
					game.DrawStringInBox("Press Esc to stop recording", new Vector2(100, 100), Color.Black, Color.White, 5);
					if (inprogressRecordCamera != null)
					{
						game.DrawString(inprogressRecordCamera.recordedPoints.Count + " recorded points", new Vector2(100, 150), Color.Black);
					}
				}
				DrawCloseButton(game);
			}
			else if (managerMode == CameraManagerMode.EDIT_PATH)
			{
				if (inprogressPathCamera != null)
				{
					inprogressPathCamera.ShowHelp(game);
				}
				DrawCloseButton(game);
			}
			else if(managerMode == CameraManagerMode.EDIT_NAME)
			{
				enterName.Draw(game);
			}

			// A small square marks the mouse in every mode but playback.
			if (managerMode != CameraManagerMode.PLAYBACK)
			{
				game.DrawColoredRectangle(new Rectangle(BaseGame.mouseInput.MousePosition.Location, new Point(8)), Color.White);
			}
		}

		/// <summary>
		/// Maps the two checkboxes onto four modes: reverse picks REVERSE or REVERSE_LOOP,
		/// otherwise PLAY or PLAY_LOOP, with looping choosing the _LOOP form.
		/// </summary>
		private void SetPlayMode()
		{
			if (checkboxReverse.Checked)
			{
				playbackMode = CameraPlaybackMode.REVERSE;
				if (checkboxLooping.Checked)
				{
					playbackMode = CameraPlaybackMode.REVERSE_LOOP;
				}
			}
			else
			{
				playbackMode = CameraPlaybackMode.PLAY;
				if (checkboxLooping.Checked)
				{
					playbackMode = CameraPlaybackMode.PLAY_LOOP;
				}
			}
		}

		/// <summary>
		/// Places the close button at (30, 10) and, when it is clicked, asks BaseGame to leave
		/// camera playback mode.
		/// </summary>
		private static void DrawCloseButton(BaseGame game)
		{
			if (DrawCloseButton(game, new Point(30, 10)))
			{
				BaseGame.TurnOffCameraPlaybackMode();
			}
		}

		/// <summary>
		/// Draws a close button with its top-left at position and tells whether it was clicked.
		/// </summary>
		internal static bool DrawCloseButton(BaseGame game, Point position)
		{
			Rectangle closeButton = new Rectangle(position.X, position.Y, 25, 25);
			game.DrawColoredRectangle(closeButton, BaseGame.mouseInput.MousePosition.Intersects(closeButton) ? Color.Red : Color.DarkRed);
			game.DrawString("X", new Vector2(closeButton.X + 7, closeButton.Y + 3), Color.White);
			return BaseGame.mouseInput.mouseLeftClicked && closeButton.Intersects(BaseGame.mouseInput.MousePosition);
		}
	}

	[XmlInclude(typeof(CameraPlaybackPath))]
	[XmlInclude(typeof(CameraPlaybackRecord))]
	public abstract class CameraPlaybackBase
	{
		/// <summary>
		/// Total game seconds when the current segment began; -1 until PrepForPlayback runs.
		/// </summary>
		protected double StartPlaybackTime = -1;

		public string Name;

		/// <summary>
		/// Called on each manager Update during playback with the current mode; each subclass moves
		/// BaseGame.camera itself.
		/// </summary>
		internal abstract void Update(CameraPlaybackMode playback);



		internal virtual void PrepForPlayback()
		{
			StartPlaybackTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
		}

		internal virtual void ShowHelp(BaseGame game)
		{

		}
	}

	/// <summary>
	/// Duration is the seconds spent on this point before playback moves on to the next.
	/// </summary>
	public class PathPoint
	{
		public Vector2 CameraPos;
		public double Duration;
	}

	public class CameraPlaybackPath : CameraPlaybackBase
	{

		public List<PathPoint> path;
		int currentPoint = 0;
		/// <summary>
		/// Set by PrepForPlayback so the first reverse update can jump to the last point; forward
		/// playback just clears it.
		/// </summary>
		bool startPending = false;

		public CameraPlaybackPath() : base()
		{

		}

		internal override void PrepForPlayback()
		{
			base.PrepForPlayback();
			currentPoint = 0;
			startPending = true;
		}
		internal override void Update(CameraPlaybackMode playback)
		{
			if (playback == CameraPlaybackMode.PLAY || playback == CameraPlaybackMode.PLAY_LOOP)
			{
				startPending = false;
				if (currentPoint < path.Count)
				{
					// The last point has no successor, so the camera stays put while that point's
					// Duration runs out.
					if (currentPoint != path.Count - 1)
					{
						// Linear move toward the next point. Example: from (4000, 4000) to (4040,
						// 4040) with Duration 2, after 1 s the fraction is 0.5, the delta (40, 40)
						// halves to (20, 20), and the midpoint becomes (4020, 4020).
						Vector2 cameraDelta = new Vector2(path[currentPoint + 1].CameraPos.X - path[currentPoint].CameraPos.X, path[currentPoint + 1].CameraPos.Y - path[currentPoint].CameraPos.Y);
						double percentThroughCurrentPoint = (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime) / path[currentPoint].Duration;
						cameraDelta = cameraDelta * (float)percentThroughCurrentPoint;

						BaseGame.camera.SetNewMidPoint((int)(path[currentPoint].CameraPos.X + cameraDelta.X), (int)(path[currentPoint].CameraPos.Y + cameraDelta.Y));
					}



					// Advancing resets the timer to now, so each segment measures its own elapsed
					// time from zero.
					if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime > path[currentPoint].Duration)
					{
						StartPlaybackTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
						currentPoint++;
					}
				}
				else if (playback == CameraPlaybackMode.PLAY_LOOP)
				{
					// Past the last point, looping play restarts from the first; non-looping play
					// leaves the index past the end and the camera stops moving.
					currentPoint = 0;
				}
			}
			else if (playback == CameraPlaybackMode.REVERSE || playback == CameraPlaybackMode.REVERSE_LOOP)
			{
				if (startPending)
				{
					// Reverse playback starts from the last point on its first update after
					// PrepForPlayback.
					currentPoint = path.Count - 1;
					startPending = false;
				}
				if (currentPoint >= 0 && currentPoint < path.Count)
				{
					// Mirrors forward play, moving toward the previous point but timed by this
					// point's own Duration.
					if (currentPoint != 0)
					{
						//adjust for reversing

						Vector2 cameraDelta = new Vector2(path[currentPoint - 1].CameraPos.X - path[currentPoint].CameraPos.X, path[currentPoint - 1].CameraPos.Y - path[currentPoint].CameraPos.Y);
						double percentThroughCurrentPoint = (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime) / path[currentPoint].Duration;
						cameraDelta = cameraDelta * (float)percentThroughCurrentPoint;

						BaseGame.camera.SetNewMidPoint((int)(path[currentPoint].CameraPos.X + cameraDelta.X), (int)(path[currentPoint].CameraPos.Y + cameraDelta.Y));
					}



					if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartPlaybackTime > path[currentPoint].Duration)
					{
						StartPlaybackTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
						currentPoint--;
					}
				}
				else if (playback == CameraPlaybackMode.REVERSE_LOOP)
				{
					// Past the first point (index -1) a reverse loop restarts from the last; an
					// empty path yields -1 again, so nothing moves.
					currentPoint = path.Count - 1;
				}
			}
		}

		internal override void ShowHelp(BaseGame game)
		{
			game.DrawString(currentPoint + " / " + path.Count + " path points", new Vector2(100, 100), Color.White);
			for (int i = 0; i < path.Count; i++)
			{
				// Points are in world coordinates; subtracting the PixelWindowRect origin converts
				// them to screen space, and the 4-pixel offset centres the 8 by 8 marker on the
				// point.
				game.DrawColoredRectangle(new Rectangle((int)(path[i].CameraPos.X - 4 - BaseGame.PixelWindowRect.X), (int)(path[i].CameraPos.Y - 4 - BaseGame.PixelWindowRect.Y), 8, 8), selectedPathPointToMove == i ? Color.Gold : Color.White);
				game.DrawString(path[i].Duration + "s", new Vector2(path[i].CameraPos.X - 4 - BaseGame.PixelWindowRect.X, path[i].CameraPos.Y - 4 - BaseGame.PixelWindowRect.Y + 10), Color.White);
				if (i < path.Count - 1)
				{
					game.DrawLine(Color.White, new Vector2(path[i].CameraPos.X - BaseGame.PixelWindowRect.X, path[i].CameraPos.Y - BaseGame.PixelWindowRect.Y), new Vector2(path[i + 1].CameraPos.X - BaseGame.PixelWindowRect.X, path[i + 1].CameraPos.Y - BaseGame.PixelWindowRect.Y), 2);
				}
			}
		}

		/// <summary>
		/// Index of the point being dragged or retimed, or -1; ShowHelp also draws that marker
		/// gold.
		/// </summary>
		int selectedPathPointToMove = -1;
		internal void EditUpdate()
		{
			if (BaseGame.WasKeyPressed(Keys.Enter))
			{
				// Enter appends the current camera midpoint with a default Duration of 2 seconds.
				path.Add(new PathPoint { CameraPos = BaseGame.camera.MidPoint, Duration = 2 });
			}

			// A fresh left or middle press clears the selection, then picks the first marker under
			// the mouse, using the same screen rectangle ShowHelp draws.
			if (BaseGame.mouseInput.MouseLeftButtonJustPressed || BaseGame.mouseInput.MouseMiddleButtonJustPressed)
			{
				selectedPathPointToMove = -1;
				for (int i = 0; i < path.Count; i++)
				{
					Rectangle hoverLine = new Rectangle((int)(path[i].CameraPos.X - 4 - BaseGame.PixelWindowRect.X), (int)(path[i].CameraPos.Y - 4 - BaseGame.PixelWindowRect.Y), 8, 8);
					if (hoverLine.Intersects(BaseGame.mouseInput.MousePosition))
					{
						selectedPathPointToMove = i;
						break;
					}
				}
			}

			// While the left button is held, the selected point follows the mouse, offset by 4 on
			// each axis.
			if (BaseGame.mouseInput.mouseLeftPressed)
			{
				if (selectedPathPointToMove != -1)
				{
					path[selectedPathPointToMove].CameraPos.X = BaseGame.MouseRelativePosition.X - 4;
					path[selectedPathPointToMove].CameraPos.Y = BaseGame.MouseRelativePosition.Y - 4;
				}
			}

			if (selectedPathPointToMove != -1)
			{
				// Comma and period change the selected Duration by 0.1 s with a floor of 0.1: for
				// example 0.15 minus 0.1 gives 0.05, which is raised back to 0.1.
				if (BaseGame.WasKeyPressed(Keys.OemComma))
				{
					path[selectedPathPointToMove].Duration -= 0.1;
					if (path[selectedPathPointToMove].Duration < 0.1)
					{
						path[selectedPathPointToMove].Duration = 0.1;
					}
				}
				if (BaseGame.WasKeyPressed(Keys.OemPeriod))
				{
					path[selectedPathPointToMove].Duration += 0.1;
				}
			}
		}
	}
}
