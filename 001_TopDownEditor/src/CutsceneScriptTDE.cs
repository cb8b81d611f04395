/*
 * Builds a CutsceneScript from a ".script" text file in the data folder, choosing one command per
 * line by its leading keyword. It also defines a camera pan command. After loading, only the first
 * command's Init is called here. PanCameraCommand moves the player's camera Y offset from 0 toward
 * a set amount over three seconds, and its Update returns true while the pan is still running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.IO;

namespace TopDownEditor
{
    public class CutsceneScriptTDE
    {
        internal static CutsceneScript Load(string name)
        {
            CutsceneScript created = new CutsceneScript();

            // If the file is missing, an empty script is returned and no command is initialised.
            string filePath = Path.Combine(BaseGame.DataPath, name+".script");
            if (File.Exists(filePath))
            {
                using (StreamReader file = new StreamReader(filePath))
                {
                    string l;
                    while ((l = file.ReadLine()) != null)
                    {
                        if (l.StartsWith("WAIT"))
                        {
                            created.Commands.Add(new WaitScriptCommand(l));
                        }
                        else if (l.StartsWith("FADEWHITE"))
                        {
                            created.Commands.Add(new FadeWhiteScriptCommand(l));
                        }
                        else if (l.StartsWith("FADE"))
                        {
                            created.Commands.Add(new FadeScriptCommand(l));
                        }
                        else if (l.StartsWith("IMAGE"))
                        {
                            created.Commands.Add(new DisplayImageCommand(l));
                        }
                        else if (l.StartsWith("CLEARIMG"))
                        {
                            created.Commands.Add(new ClearImageCommand(l));
                        }
                        else if (l.StartsWith("TEXT"))
                        {
                            created.Commands.Add(new TextScriptCommand(l));
                        }
                        else if (l.StartsWith("FILLCOLOR"))
                        {
                            // FILLCOLOR adds no command. It only acts when the line mentions
                            // White, and then sets a fully transparent white fill. Lines with no
                            // known keyword are ignored.
                            if (l.Contains("White"))
                            {
                                created.currentFillColor = Color.White * 0.0f;
                            }
                        }
                        else if (l.StartsWith("PANCAMERA"))
                        {
                            created.Commands.Add(new PanCameraCommand(l));
                        }
                    }
                }
            }

            if (created.Commands.Count > 0)
                created.Commands[0].Init();

            return created;
        }
    }

    class PanCameraCommand : GameScriptCommandBase
    {
        double Duration;
        double StartTime;
        int YPanAmount = 0;
        public override string ToString()
        {
            return "Wait " + Duration;
        }

        public PanCameraCommand(string line)
        {
            // Expects "PANCAMERA|<amount>", where the second field is the Y pan amount. The
            // duration is fixed at three seconds.
            string[] stringsplit = line.Split('|');

            Duration = 3;
            YPanAmount = UtilityFunctions.ParseInt(stringsplit[1]);
        }

        public override void Init()
        {
            // Must run before Update; otherwise the start time stays zero and the elapsed time is
            // measured from game start.
            StartTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
        }

        public override bool Update(CutsceneScript script)
        {
            // Returns false once the elapsed time passes Duration, which ends the command.
            if (StartTime + Duration < BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                return false;
            }

            // Linear easing goes from 0 to YPanAmount over Duration. For example, with an amount
            // of 90, the offset is 45 at 1.5 s. The value is truncated to an int.
            GameStatePlayGame.player.MovementComp.CameraOffset.Y = (int)PennerDoubleAnimation.Linear(BaseGame.gametime.TotalGameTime.TotalSeconds - StartTime, 0,YPanAmount, Duration);
            return true;
        }
    }
}
