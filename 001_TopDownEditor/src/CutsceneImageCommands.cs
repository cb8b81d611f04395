/*
 * Three cutscene script commands that each parse a pipe-separated line in their constructor and
 * act on the running CutsceneScript in Update, which returns true while the command still needs
 * frames and false once it is done. The fade animates script.currentFillColor over several frames,
 * while the image commands set or clear script.currentImage and finish in a single Update.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// FADEWHITE|start|end|seconds: as FADE, but fades a white fill, so a scene can flash out to
    /// white.
    /// </summary>
    class FadeWhiteScriptCommand : GameScriptCommandBase
    {
        private float startVal;
        private float endVal;
        private double Duration;
        private double StartTime;

        public override string ToString()
        {
            return "FadeWhite " + Duration;
        }

        public FadeWhiteScriptCommand(string line)
        {
            string[] split = line.Split('|');
            // Fields 1 to 3 are start opacity, end opacity and seconds, parsed with the game's
            // parsing culture; a line with fewer fields throws IndexOutOfRangeException.
            startVal = float.Parse(split[1], BaseGame.parsingCulture);
            endVal = float.Parse(split[2], BaseGame.parsingCulture);
            Duration = Double.Parse(split[3], BaseGame.parsingCulture);
        }

        public override void Init()
        {
            // Must run before the first Update; otherwise StartTime stays 0 and elapsed counts
            // from the start of the game.
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public override bool Update(CutsceneScript script)
        {
            double elapsed = BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime;
            if (elapsed > Duration)
            {
                // Once past Duration the fill is set to exactly endVal, so the final value does
                // not depend on frame timing.
                script.currentFillColor = Color.White * endVal;
                return false;
            }
            // For example, with start 0, end 1 and 2 seconds, the fill at 0.5 seconds is white at
            // 0.25.
            script.currentFillColor = Color.White * MathHelper.Lerp(startVal, endVal, (float)(elapsed / Duration));
            return true;
        }
    }

    /// <summary>
    /// IMAGE|name: shows the background texture of that name full screen, until CLEARIMG.
    /// </summary>
    class DisplayImageCommand : GameScriptCommandBase
    {
        private string imageName;

        public override string ToString()
        {
            return "Image " + imageName;
        }

        public DisplayImageCommand(string line)
        {
            imageName = line.Split('|')[1];
        }

        public override void Init()
        {
        }

        public override bool Update(CutsceneScript script)
        {
            script.currentImage = BaseGame.GetBackgroundTextureIndex(imageName);
            return false;
        }
    }

    /// <summary>
    /// CLEARIMG: takes away the image IMAGE put up.
    /// </summary>
    class ClearImageCommand : GameScriptCommandBase
    {
        public override string ToString()
        {
            return "ClearImage";
        }

        public ClearImageCommand(string line)
        {
        }

        public override void Init()
        {
        }

        public override bool Update(CutsceneScript script)
        {
            script.currentImage = -1;
            return false;
        }
    }
}
