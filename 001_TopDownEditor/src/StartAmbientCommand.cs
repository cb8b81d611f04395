/*
 * A cutscene command that sets up ambient play through GameStatePlayGame when updated and then
 * returns false; the text line it is built from is ignored.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    class StartAmbientCommand : GameScriptCommandBase
    {

        public override string ToString()
        {
            return "StartAmbient";
        }

        public StartAmbientCommand(string line) 
        {

        }

        public override void Init()
        {
        }

        public override bool Update(CutsceneScript script)
        {
            GameStatePlayGame.SetupAmbient();
            return false;
        }
    }

}
