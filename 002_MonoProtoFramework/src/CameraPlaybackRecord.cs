using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework
{
    /// <summary>
    /// How to record a camera playback path.
    ///  1. Open the Camera Validation Mode panel and start recording.
    ///  2. As the game is played, the camera will record the general position of the camera. When you are done press the stop button to stop recording
    ///  3. Pressing Name will change the mode to Naming mode and allow you to input the name.
    ///  4. Once named the Export button will be available and the recording save
    /// 
    /// To Use:
    ///  1. Open the Camera Playback Controls and select the cameras to play back. (Provide their names to the "Finished Naming".)
    ///  2. Repeat to load more playback cameras.
    ///  3. Pressing Preview will play back in the game world
    /// </summary>
    public class CameraPlaybackRecord : CameraPlaybackBase
    {
        /// <summary>
        /// One camera midpoint per frame of playback; the index into this list is the frame number
        /// shown by ShowHelp.
        /// </summary>
        public List<Point> recordedPoints;

        /// <summary>
        /// Next index to play. PLAY moves it up and REVERSE moves it down, one step per Update
        /// call.
        /// </summary>
        private int currentPoint;
        private bool startPending = false;
        public CameraPlaybackRecord() : base()
        {

        }
        /// <summary>
        /// Playback restarts from the first recorded point, or from the last when it starts in
        /// reverse.
        /// </summary>
        internal override void PrepForPlayback()
        {
            base.PrepForPlayback();
            currentPoint = 0;
            startPending = true;
        }

        /// <summary>
        /// Called once per frame. PAUSE matches no case, so the camera and index stay where they
        /// are.
        /// </summary>
        internal override void Update(CameraPlaybackMode playback)
        {
            switch (playback)
            {
                case CameraPlaybackMode.PLAY:
                case CameraPlaybackMode.PLAY_LOOP:
                    startPending = false;
                    // After the last point, PLAY holds the camera on it. PLAY_LOOP spends one
                    // frame resetting, then shows point 0 on the next call.
                    if (currentPoint < recordedPoints.Count)
                    {
                        BaseGame.camera.SetNewMidPoint(recordedPoints[currentPoint].X, recordedPoints[currentPoint].Y);
                        currentPoint += 1;
                    }
                    else if (playback == CameraPlaybackMode.PLAY_LOOP)
                    {
                        currentPoint = 0;
                    }
                    break;
                case CameraPlaybackMode.REVERSE:
                case CameraPlaybackMode.REVERSE_LOOP:
                    // Index 0 is the stop point. Non-looping reverse stops there without drawing
                    // it, and looping reverse jumps back to the last point.
                    if (startPending)
                    {
                        currentPoint = recordedPoints.Count - 1;
                        startPending = false;
                    }
                    if (currentPoint >= recordedPoints.Count && currentPoint > 0) currentPoint = recordedPoints.Count - 1;
                    if (currentPoint > 0)
                    {
                        BaseGame.camera.SetNewMidPoint(recordedPoints[currentPoint].X, recordedPoints[currentPoint].Y);
                        currentPoint -= 1;
                    }
                    else if (playback == CameraPlaybackMode.REVERSE_LOOP)
                    {
                        currentPoint = recordedPoints.Count - 1;
                    }
                    break;
            }
        }

        internal override void ShowHelp(BaseGame game)
        {
            // Shows playback progress, for example "12 / 300 frames".
            game.DrawString(currentPoint + " / " + recordedPoints.Count + " frames", new Vector2(100, 100), Color.White);
        }
    }
}
