/*
 * Runs at most one cutscene script at a time. It updates the script each frame and drops it once
 * the script's `Update` returns false. It draws the script's overlay only while a script is
 * loaded.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    public class ScriptManager
    {
        public CutsceneScript currentScript;

        public bool NoScriptRunning
        {
            get
            {
                return currentScript == null;
            }
        }

        public void LoadScriptToCurrent(string name)
        {
            // Replaces any script already running, without ending it first.
            currentScript = CutsceneScript.Load(name);
        }

        /// <summary>
        /// Stops the running script at once, as if it had finished.
        /// </summary>
        public void EndScript()
        {
            currentScript = null;
        }

        public void Update()
        {
            if (currentScript != null)
            {
                var res = currentScript.Update();
                // A false result means the script has ended, so the slot is freed.
                if (!res)
                    currentScript = null;
            }
        }

        public void DrawOverlay(BaseGame game)
        {
            if (currentScript != null)
                currentScript.DrawOverlay(game);
        }
    }
}
